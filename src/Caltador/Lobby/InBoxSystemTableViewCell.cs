/*
 * A table cell that subscribes to DownloadManager's texture-complete event from Start until
 * OnDestroy. On each event it returns early unless an entry is stored and that entry's photoUrl
 * equals the download id.
 */
using Caltador.Net;
using UnityEngine;
using UnityEngine.UI;
using Caltador.UI;

namespace Caltador.Lobby {
    public class InBoxSystemTableViewCell : TableViewCell<InBoxInfo> {
        private InBoxInfo m_itemData;

        private void Start() {
            DownloadManager.Instance.OnTextureDownloadComplete += OnDownloadCompleteHandler;
        }

        private void OnDestroy() {
            // Unsubscribing here keeps the manager's event from calling into a destroyed cell.
            DownloadManager.Instance.OnTextureDownloadComplete -= OnDownloadCompleteHandler;
        }

        private void OnDownloadCompleteHandler(string id, Texture2D texture, bool success) {
            if (m_itemData == null || !m_itemData.photoUrl.Equals(id)) {
                return;
            }
        }
    }
}
