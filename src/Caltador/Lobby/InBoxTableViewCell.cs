/*
 * Displays one inbox entry by holding four unit objects (user, system, coupon and invite) and
 * showing one of them at a time. UpdateContent hides all four, picks one from the entry's category
 * and subcategory, passes it the entry and requests the entry's photo, using the URL as the
 * download id. Every texture-complete event is forwarded to the active unit. Units that show
 * photos compare the id with their own entry's URL, so a download for an earlier entry does not
 * replace the current picture.
 */
using Caltador.Net;
using UnityEngine;
using UnityEngine.UI;
using Caltador.UI;

namespace Caltador.Lobby {
	public class InBoxTableViewCell : TableViewCell<InBoxInfo> {
        private InBoxInfo m_itemData;

        [SerializeField] private InBoxUnit inboxUser;
        [SerializeField] private InBoxUnit inboxSystem;
        [SerializeField] private InBoxUnit inboxCoupon;
        [SerializeField] private InBoxUnit inboxInvite;

        /// <summary>
        /// Set to the unit picked by the last UpdateContent; the download handler forwards events
        /// to it.
        /// </summary>
        private GameObject m_currentUnity;

        private void Start() {
            DownloadManager.Instance.OnTextureDownloadComplete += OnDownloadCompleteHandler;
        }

        private void OnDestroy() {
            DownloadManager.Instance.OnTextureDownloadComplete -= OnDownloadCompleteHandler;
        }

        public override void UpdateContent(InBoxInfo itemData) {
            // All four are hidden first, so that when the cell shows a different entry only the
            // unit for that entry stays visible.
            inboxUser.gameObject.SetActive(false);
            inboxSystem.gameObject.SetActive(false);
            inboxCoupon.gameObject.SetActive(false);
            inboxInvite.gameObject.SetActive(false);

            m_itemData = itemData;
            m_currentUnity = FindInBoxCell(itemData);
            m_currentUnity.SetActive(true);
            m_currentUnity.GetComponent<InBoxUnit>().UpdateContent(itemData);
            if (!string.IsNullOrEmpty(itemData.photoUrl)) {
                // The URL doubles as the download id, and the units compare it in
                // OnDownloadCompleteHandler.
                DownloadManager.Instance.DownloadTexture(itemData.photoUrl, itemData.photoUrl);
            }
        }

        /// <summary>
        /// FREECOIN entries go to the user unit when the subcategory is also FREECOIN and to the
        /// system unit otherwise. COUPON and INVITE entries each have their own unit, and any other
        /// category returns null.
        /// </summary>
        private GameObject FindInBoxCell(InBoxInfo itemData) {
            GameObject cell = null;

            InBoxCategory category = itemData.category;
            InBoxSubCategory subCategory = itemData.subCategory;

            switch (category) {
                case InBoxCategory.FREECOIN: {
                        if (subCategory == InBoxSubCategory.FREECOIN) {
                            cell = this.inboxUser.gameObject;
                        }
                        else {
                            cell = this.inboxSystem.gameObject;
                        }
                    }
                    break;
                case InBoxCategory.COUPON: {
                        cell = this.inboxCoupon.gameObject;
                    }
                    break;
                case InBoxCategory.INVITE: {
                        cell = this.inboxInvite.gameObject;
                    }
                    break;
            }

            return cell;
        } 

        /// <summary>
        /// Runs for each OnTextureDownloadComplete event without checking the id here; the unit
        /// does that filtering.
        /// </summary>
        private void OnDownloadCompleteHandler(string id, Texture2D texture, bool success) {
            m_currentUnity.GetComponent<InBoxUnit>().OnDownloadCompleteHandler(id, texture, success);
        }
    }
}
