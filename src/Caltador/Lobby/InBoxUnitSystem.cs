/*
 * Shows a system message row as one line with the payout and the content. For example, pay 5000
 * with content "Welcome" reads "5,000 coins. Welcome". The row has no photo, so download events
 * are ignored.
 */
using Caltador.Net;
using UnityEngine;
using UnityEngine.UI;

using Caltador.UI;

namespace Caltador.Lobby {
    public class InBoxUnitSystem : InBoxUnit {
        [SerializeField] private Text m_txtInfo;

        public override void UpdateContent(InBoxInfo itemData) {
            m_txtInfo.text = string.Format("{0} coins. {1}", itemData.pay.ToString("#,#0"), itemData.content);
        }

        public override void OnDownloadCompleteHandler(string id, Texture2D texture, bool success) {
        }
    }
}
