/*
 * Controls the inbox table. It keeps the entries in tableData, sizes rows by category and turns
 * button presses from cells into claim requests, playing a button sound when the lobby sound is
 * present. A successful reply is parsed for the claimed entries and the new coin balance; those
 * entries are removed from tableData and the table is redrawn. A failed reply opens a connection
 * notice, and an exception while preparing a request or parsing opens a common error notice.
 * Coupon presses instead close the inbox and open the coin shop with that coupon.
 */
using System.Collections.Generic;
using JALNEDOR;
using JALNEDOR.Popup;
using Caltador.Net;
using Caltador.Popup;
using LitJson;
using UnityEngine;
using Caltador.UI;

namespace Caltador.Lobby {
    public class InBoxTableViewController : TableViewController<InBoxInfo> {
        private int m_CurrentRetryCnt;
        /// <summary>
        /// Found among the parent objects in Start; OnClickCoupon closes it before opening the
        /// shop.
        /// </summary>
        private InboxPopup m_inboxPopup;

        protected override void Start() {
            base.Start();
            m_inboxPopup = GetComponentInParent<InboxPopup>();
        }

        /// <summary>
        /// Replaces the table's rows with the given list and redraws. Later claims remove entries
        /// from tableData and redraw again.
        /// </summary>
        public void LoadData(List<InBoxInfo> inboxInfo) {
            tableData = inboxInfo;
            UpdateContents();
        }

        /// <summary>
        /// Coupon rows are 142 units tall, and rows of every other category are 92.
        /// </summary>
        protected override float CellHeightAtIndex(int index) {
            if (tableData[index].category == InBoxCategory.COUPON) {
                return 142f;
            }

            return 92f;
        }

        /// <summary>
        /// Sends kind "resend" with allFlag 0 for this cell's entry. The entry is looked up by the
        /// cell's DataIndex, so an index outside tableData throws and opens the common error
        /// notice.
        /// </summary>
        public void OnCollectNGift(InBoxTableViewCell cell) {
            if (CaltadorLobbySound.Instance != null) {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }

            try {
                RequestInboxClaim("resend", 0, tableData[cell.DataIndex].inboxId);
            }
            catch (System.Exception) {
                OnErrorPopup();
            }
        }

        public void OnCollectOnly(InBoxTableViewCell cell) {
            if (CaltadorLobbySound.Instance != null) {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }

            try {
                RequestInboxClaim("claim", 0, tableData[cell.DataIndex].inboxId);
            }
            catch (System.Exception) {
                OnErrorPopup();
            }
        }

        /// <summary>
        /// Sends kind "claim" with allFlag 1 and the default inbox id 0, so no single entry is
        /// named.
        /// </summary>
        public void OnCollectAll() {
            if (CaltadorLobbySound.Instance != null) {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }

            RequestInboxClaim("claim", 1);
        }

        /// <summary>
        /// Sends the same request as OnCollectOnly: kind "claim" for this cell's entry alone.
        /// </summary>
        public void OnCollectSystemGift(InBoxTableViewCell cell) {
            if (CaltadorLobbySound.Instance != null) {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }

            try {
                RequestInboxClaim("claim", 0, tableData[cell.DataIndex].inboxId);
            }
            catch (System.Exception) {
                OnErrorPopup();
            }
        }

        public void OnClickCoupon(InBoxTableViewCell cell) {
            if (CaltadorLobbySound.Instance != null) {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }

            try {
                // The inbox is closed before the coin shop opens, and the coupon's kind and inbox
                // id are passed to the shop.
                m_inboxPopup.Close();
                // A COUPON_20 subcategory passes CouponType.COUPON_20, and every other subcategory
                // passes COUPON_40; the inbox id is cast to long for the shop.
                GameObjectSingleton<PopupManager>.Instance.SequenceOpenCachedPopup<CoinShopPopup>(DEF.CACHED_COINSHOP_POPUP_ID, a => {
                    a.Init(ShopType.NORMAL, tableData[cell.DataIndex].subCategory == InBoxSubCategory.COUPON_20 ? CouponType.COUPON_20 : CouponType.COUPON_40, (long)tableData[cell.DataIndex].inboxId);
                }, null);
            }
            catch (System.Exception) {
                OnErrorPopup();
            }
        }

        public void OnInviteIgnore(InBoxTableViewCell cell) {
            if (CaltadorLobbySound.Instance != null) {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }

            try {
            }
            catch (System.Exception) {
                OnErrorPopup();
            }
        }

        public void OnInviteAccept(InBoxTableViewCell cell) {
            if (CaltadorLobbySound.Instance != null) {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }

            try {
            }
            catch (System.Exception) {
                OnErrorPopup();
            }
        }

        /// <summary>
        /// Asks the server for the "user_inbox" data with the given kind, all-flag and inbox id. A
        /// reply that failed or has no JSON opens the connection notice. Otherwise the JSON is
        /// parsed and the retry count is set back to 0.
        /// </summary>
        private void RequestInboxClaim(string kind, int allFlag, ulong inboxId = 0) {
            CFHTTPManager.Instance.Send(CFHTTPManagerExtensions.MakeInBoxListApi(CFHTTPManager.Instance, new List<string> {
                "user_inbox"
            }, kind, allFlag, inboxId), (CFHTTPResponse resp) => {
                if (!resp.isSuccess || resp.json == null) {
                    OnFailed();
                    return;
                }
                // Success
                else {
                    string jsonResult = resp.data;
                    ParseInboxClaim(resp.json);

                    m_CurrentRetryCnt = 0;
                }
            });
        }

        /// <summary>
        /// Reads user_inbox.inbox_list into InBoxInfo objects that have only the id, category,
        /// subcategory and pay set, then sets the user's coin balance from user_inbox.coin. If
        /// parsing throws, the error notice opens and the coin balance stays unchanged. The entries
        /// read before the throw are still removed below.
        /// </summary>
        private void ParseInboxClaim(JsonData data) {
            List<InBoxInfo> claimdInboxList = new List<InBoxInfo>();

            try {
                JsonData userInBox = data["user_inbox"];
                JsonData inboxDataList = userInBox["inbox_list"];

                for (int i = 0; i < inboxDataList.Count; i++) {
                    InBoxInfo info = new InBoxInfo();

                    info.inboxId = JsonWrapper.GetULong(inboxDataList[i], "inboxid");
                    info.category = InboxPopup.ConvertCategory(JsonWrapper.GetString(inboxDataList[i], "cat"));
                    info.subCategory = InboxPopup.ConvertSubCategory(JsonWrapper.GetString(inboxDataList[i], "sub"));
                    info.pay = JsonWrapper.GetLong(inboxDataList[i], "pay");
                    claimdInboxList.Add(info);
                }

                Singleton<User>.Instance.coin.Value = JsonWrapper.GetULong(userInBox, "coin");
            }
            catch (System.Exception) {
                OnErrorPopup();
            }

            RemoveClaimedItem(claimdInboxList);
        }

        /// <summary>
        /// Walks tableData from the end so that RemoveAt does not shift rows that are still to be
        /// checked. A row is dropped when any claimed entry has its inbox id; ids [5, 7, 9] with
        /// claimed [7] leave [5, 9]. The table is redrawn even when nothing was removed.
        /// </summary>
        private void RemoveClaimedItem(List<InBoxInfo> inBoxes) {
            for (int i = tableData.Count - 1; i >= 0; i--) {
                for (int j = 0; j < inBoxes.Count; j++) {
                    if (inBoxes[j].inboxId == tableData[i].inboxId) {
                        tableData.RemoveAt(i);
                        break;
                    }
                }
            }

            UpdateContents();
        }

        /// <summary>
        /// Opens the connection notice for a reply that failed or had no JSON; its close callback
        /// is empty.
        /// </summary>
        private void OnFailed() {
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID,
                x => {
                    x.Init(NoticeType.CONNECTION, (closeType) => {

                    });
                },
                null);
        }


        /// <summary>
        /// Opens the common error notice, used when a handler or the parser throws.
        /// </summary>
        private void OnErrorPopup() {
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID,
                x => {
                    x.Init(NoticeType.COMMON, (closeType) => {

                    });
                },
                null);
        }
    }
}
