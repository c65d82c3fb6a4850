/*
 * Base for the inbox row variants that InBoxTableViewCell switches between. Both virtual methods
 * are empty, so a subclass shows nothing and ignores downloads unless it overrides them.
 */
using Caltador.Net;
using UnityEngine;
using UnityEngine.UI;

using Caltador.UI;

namespace Caltador.Lobby {
	public class InBoxUnit : MonoBehaviour {
        public virtual void UpdateContent(InBoxInfo itemData) {
        }

        public virtual void OnDownloadCompleteHandler(string id, Texture2D texture, bool success) {
        }
    }
}
