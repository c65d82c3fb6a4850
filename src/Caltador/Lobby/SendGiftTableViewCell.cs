/*
 * Table cell showing one friend: name, selection toggle, alternating row background and profile
 * photo. It asks DownloadManager for the photo by URL and listens to the shared completion event,
 * which every cell receives, so the handler keeps only results whose id matches the current
 * friend's URL. Start subscribes and OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using Caltador.UI;
using Caltador.Net;
using Caltador.Platform;

namespace Caltador.Lobby
{
    public class SendGiftTableViewCell : TableViewCell<FBAppFriend>
    {
        FBAppFriend m_itemData = null;

        [SerializeField]
        private Toggle m_toggleSelect = null;
        [SerializeField]
        private Image m_imgPhotoDefault = null;
        [SerializeField]
        private RawImage m_rawPhoto = null;

        [SerializeField]
        private Text m_txtName = null;
        [SerializeField]
        private Button m_btnSendGift = null;
        [SerializeField]
        private Image m_cellBG = null;
        
        public Toggle ToggleSelect
        {
            get
            {
                return m_toggleSelect;
            }
        }

        void Start()
        {
            DownloadManager.Instance.OnTextureDownloadComplete += OnDownloadCompleteHandler;
        }

        void OnDestroy()
        {
            DownloadManager.Instance.OnTextureDownloadComplete -= OnDownloadCompleteHandler;
        }

        public override void UpdateContent(FBAppFriend itemData)
        {
            m_itemData = itemData;

            m_toggleSelect.isOn = itemData.selected;
            // The default image is restored before any download finishes, so a reused cell does
            // not keep the previous friend's photo.
            m_imgPhotoDefault.gameObject.SetActive(true);
            m_rawPhoto.gameObject.SetActive(false);

            m_txtName.text = itemData.name;

            // Even rows (0, 2, 4, ...) show the background image, giving striped rows.
            if (DataIndex % 2 == 0)
            {
                m_cellBG.gameObject.SetActive(true);
            }
            else
            {
                m_cellBG.gameObject.SetActive(false);
            }

            if (!string.IsNullOrEmpty(itemData.pictureUrl))
            {
                // The URL serves as both the download address and the id that the completion
                // handler matches on.
                DownloadManager.Instance.DownloadTexture(itemData.pictureUrl, itemData.pictureUrl);
            }
        }

        private void OnDownloadCompleteHandler(string id, Texture2D texture, bool success)
        {
            // Results are ignored after a failure or when the cell now shows a different friend.
            if (m_itemData == null || m_itemData.pictureUrl == null || !m_itemData.pictureUrl.Equals(id) || success == false) return;

            if (texture != null) {
                m_rawPhoto.texture = texture;
                m_imgPhotoDefault.gameObject.SetActive(false);
                m_rawPhoto.gameObject.SetActive(true);
            }
            
        }
    }
}
