/*
 * A table cell for a user-sent coin entry that handles its own photo instead of passing it to a
 * unit. It listens to DownloadManager's texture event from Start until OnDestroy and requests the
 * photo in UpdateContent, using the URL as the download id. The texture is shown only for a
 * successful download whose id matches the current entry, so a download for an entry the cell
 * showed earlier is ignored.
 */
using Caltador.Net;
using UnityEngine;
using UnityEngine.UI;
using Caltador.UI;

namespace Caltador.Lobby {
	public class InBoxUserTableViewCell : TableViewCell<InBoxInfo> {
        private InBoxInfo m_itemData;

        [SerializeField] private Image m_imgPhotoDefault;
        [SerializeField] private RawImage m_rawPhoto;
        [SerializeField] private Text m_txtUserName;
        [SerializeField] private Text m_txtInfo;

        private void Start() {
            DownloadManager.Instance.OnTextureDownloadComplete += OnDownloadCompleteHandler;
        }

        private void OnDestroy() {
            DownloadManager.Instance.OnTextureDownloadComplete -= OnDownloadCompleteHandler;
        }

        public override void UpdateContent(InBoxInfo itemData) {
            m_itemData = itemData;

            // The default photo is restored on every update, so the previous entry's picture is
            // not shown while the new one loads.
            m_imgPhotoDefault.gameObject.SetActive(true);
            m_rawPhoto.gameObject.SetActive(false);

            m_txtUserName.text = itemData.name;
            m_txtInfo.text = string.Format("Sent you {0} coins", itemData.pay.ToString("#,#0"));

            if (!string.IsNullOrEmpty(itemData.photoUrl)) {
                DownloadManager.Instance.DownloadTexture(itemData.photoUrl, itemData.photoUrl);
            }
        }

        private void OnDownloadCompleteHandler(string id, Texture2D texture, bool success) {
            // UpdateContent must have set m_itemData before download events arrive, since it is
            // read here directly.
            if (!m_itemData.photoUrl.Equals(id)) {
                return;
            }

            if (success && texture != null) {
                m_rawPhoto.texture = texture;

                m_imgPhotoDefault.gameObject.SetActive(false);
                m_rawPhoto.gameObject.SetActive(true);
            }
        }
    }
}
