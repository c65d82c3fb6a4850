/*
 * Fetches the shop's payout list from the server and turns each row's buy button into a payment
 * check that credits coins. Init hides the list, creates an empty m_PayoutInfoList and sends the
 * "payment_payout" request. The response fills that list and sizes the list view to its count.
 * OnActiveSingleListItem fills a row from the list entry with the same index. Buy blocks input on
 * the canvas group while its request is pending and adds the returned coins only when the echoed
 * product id matches.
 */
using System;
using System.Collections.Generic;

using Caltador.Net;
using LitJson;

using UnityEngine;

namespace Caltador.Popup
{
    public class ShopPopup : JALNEDOR.Popup.Popup
    {
        public JALNEDOR.UI.ListView listView;
        public CanvasGroup canvasGroup;

        private List<PayoutInfo> m_PayoutInfoList;

        public override void Init()
        {
            base.Init();

            // The list stays hidden until the payout response has filled m_PayoutInfoList.
            listView.gameObject.SetActive(false);

            m_PayoutInfoList = new List<PayoutInfo>();
            RequestPayment();
        }

        private void RequestPayment()
        {
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeApi("payment_payout"), (CFHTTPResponse resp) =>
            {
                if (resp.isSuccess)
                {
                    var root = resp.json["payment_payout"];
                    var payouts = root["payouts"];
                    // Rows are appended in the order the payout keys enumerate, and that append
                    // order becomes the row index used by OnActiveSingleListItem.
                    foreach (string key in payouts.Keys)
                    {
                        var data = payouts[key];
                        PayoutInfo info = new PayoutInfo();
                        // Missing fields fall back to defaults: an empty product id, 0 coins and
                        // an amount of 0.
                        info.productID = data.GetString("productid", string.Empty);
                        info.coin = data.GetULong("coin", 0);
                        info.amount = (float)data.GetDouble("amount", 0);
                        m_PayoutInfoList.Add(info);
                    }

                    listView.gameObject.SetActive(true);

                    listView.SetSingleItemNumber(m_PayoutInfoList.Count);
                    listView.JumpToFirst();
                }
                else
                {
                    // A failed request is sent again straight away, with no delay and no retry
                    // limit.
                    RequestPayment();
                }
            });
        }

        public void OnActiveSingleListItem(int index, GameObject obj)
        {
            PayoutInfo info = m_PayoutInfoList[index];
            ShopListItem item = obj.GetComponent<ShopListItem>();
            // Row objects can be handed in again for other indexes, so the old listener is removed
            // first; otherwise one click would fire Buy for every product the row has shown.
            item.buyButton.onClick.RemoveAllListeners();
            item.buyButton.onClick.AddListener(() =>
            {
                // info is a struct local, so the lambda keeps this row's product id.
                Buy(info.productID);
            });

            item.coinText.text = StringUtil.ToComma(info.coin.ToString());
            // N2 gives two decimals with the current culture's group separator; for example,
            // 1234.5 becomes "$ 1,234.50" under an English culture.
            item.cashText.text = string.Format("$ {0:N2}", info.amount);

            // Backgrounds alternate by row: indexes 0, 2 and 4 show bg_0, and indexes 1, 3 and 5
            // show bg_1.
            item.bg_0.SetActive(index % 2 == 0);
            item.bg_1.SetActive(!(index % 2 == 0));
        }

        public void Buy(string productID)
        {
            // Blocks clicks and raycasts so no second purchase can start while this one is
            // pending.
            SetInteractable(false);
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakePaymentCheck(productID,
                                                                                User.Instance.level.Value,
                                                                                User.Instance.coin.Value,
                                                                                "USD",
                                                                                "KR"), (result) =>
            {
                // Coins are credited only when the response is a success and its productid equals
                // the requested one.
                if (result.isSuccess && string.Equals(productID, result.json.GetString("productid", string.Empty)))
                {
                    ulong bulkcoin = result.json.GetULong("paycoin", 0);
                    // The server's paycoin is added to the balance; for example, 1000 coins plus a
                    // paycoin of 500 gives 1500.
                    User.Instance.coin.Value += bulkcoin;
                }
                // Input is re-enabled after every response, whether or not the purchase was
                // credited.
                SetInteractable(true);
            });
        }

        void SetInteractable(bool value)
        {
            canvasGroup.interactable = value;
            canvasGroup.blocksRaycasts = value;
        }

        struct PayoutInfo
        {
            public string productID;
            public float amount;
            public ulong coin;
        }
    }
}
