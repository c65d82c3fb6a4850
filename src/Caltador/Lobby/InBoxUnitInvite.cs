/*
 * Shows an invite row with the sender's name and a photo. UpdateContent resets the row to the
 * default picture. The download handler swaps in the texture only when the download id equals this
 * entry's photoUrl and the download succeeded with a texture, so a stale or failed download leaves
 * the default in place.
 */
using Caltador.Net;
using UnityEngine;
using UnityEngine.UI;

using Caltador.UI;

namespace Caltador.Lobby {
    public class InBoxUnitInvite : InBoxUnit {
        private InBoxInfo m_itemData;

        [SerializeField] private Image m_imgPhotoDefault;
        [SerializeField] private RawImage m_rawPhoto;
        [SerializeField] private Text m_txtInfo;

        public override void UpdateContent(InBoxInfo itemData) {
            m_itemData = itemData;

            m_imgPhotoDefault.gameObject.SetActive(true);
            m_rawPhoto.gameObject.SetActive(false);

            m_txtInfo.text = itemData.name;
        }

        public override void OnDownloadCompleteHandler(string id, Texture2D texture, bool success) {
            // UpdateContent must have set m_itemData before a download event reaches this row.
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
