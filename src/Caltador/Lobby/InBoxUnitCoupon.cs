/*
 * Shows a coupon row. UpdateContent keeps the entry and, for COUPON entries, picks the background
 * by subcategory: the first sprite for COUPON_20 and the second for any other subcategory. Other
 * categories leave the background unchanged, and download events are ignored.
 */
using Caltador.Net;
using UnityEngine;
using UnityEngine.UI;

using Caltador.UI;

namespace Caltador.Lobby {
    public class InBoxUnitCoupon : InBoxUnit {
        private InBoxInfo m_itemData;

        [SerializeField] private Sprite[] couponBGs;
        [SerializeField] private Image imgBG;

        public override void UpdateContent(InBoxInfo itemData) {
            m_itemData = itemData;

            if (itemData.category == InBoxCategory.COUPON) {
                if (itemData.subCategory == InBoxSubCategory.COUPON_20) {
                    imgBG.sprite = couponBGs[0];
                }
                else {
                    imgBG.sprite = couponBGs[1];
                }
            }
        }

        public override void OnDownloadCompleteHandler(string id, Texture2D texture, bool success) {
        }
    }
}
