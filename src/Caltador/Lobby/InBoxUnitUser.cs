/*
 * Shows coins that another user sent: the name, the amount and a photo, and chooses which claim
 * buttons appear. The photo follows the same rule as the invite row. The default picture shows
 * until a successful download whose id equals this entry's photoUrl.
 */
using Caltador.Net;
using UnityEngine;
using UnityEngine.UI;

using Caltador.UI;

namespace Caltador.Lobby {
    public class InBoxUnitUser : InBoxUnit {
        private InBoxInfo m_itemData;

        [SerializeField] private Image m_imgPhotoDefault;
        [SerializeField] private RawImage m_rawPhoto;
        [SerializeField] private Text m_txtUserName;
        [SerializeField] private Text m_txtInfo;
        [SerializeField] GameObject m_goCollectOnly;
        [SerializeField] GameObject m_goCollectNGift;
        [SerializeField] GameObject m_goCollect;

        public override void UpdateContent(InBoxInfo itemData) {
            m_itemData = itemData;

            m_imgPhotoDefault.gameObject.SetActive(true);
            m_rawPhoto.gameObject.SetActive(false);

            m_txtUserName.text = itemData.name;
            // Thousands are grouped, so pay 1500 reads "Sent you 1,500 coins".
            m_txtInfo.text = string.Format("Sent you {0} coins", itemData.pay.ToString("#,#0"));

            // A resendFlag of 1 shows the separate collect-only and collect-and-gift buttons; any
            // other value shows only the single collect button.
            if (itemData.resendFlag == 1) {
                m_goCollectOnly.SetActive(true);
                m_goCollectNGift.SetActive(true);
                m_goCollect.SetActive(false);
            }
            else {
                m_goCollectOnly.SetActive(false);
                m_goCollectNGift.SetActive(false);
                m_goCollect.SetActive(true);
            }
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
