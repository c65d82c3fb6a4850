using System;
using System.Collections.Generic;
using Billing;
using Caltador.Model;
using Caltador.Net;
using Caltador.Popup;
using JALNEDOR.Popup;
using UnityEngine;

namespace Caltador.InApp
{
    /// <summary>
    /// Buys a product through the store, then has the game server verify the store's receipt and
    /// grant it ("buy_product"); the server's answer is applied to the user and thanked for. A
    /// purchase the store refuses reaches the server not at all and grants nothing.
    /// </summary>
    public class InAppManager : Singleton<InAppManager>
    {
        private InAppManager() { }

        /// <summary>
        /// onComplete gets the server's answer and true once the purchase is granted; null and
        /// false when the store or the server refuses it.
        /// </summary>
        public void BuyShopItem(InAppProductInfo info, Action<ResponseBuyProduct, bool> onComplete)
        {
            Store.Buy(info.product_id, purchase =>
            {
                info.purchaseToken = purchase.purchaseToken;
                info.transactionid = purchase.orderId;
                info.orderId = purchase.orderId;
                info.buy_time = purchase.time;
                info.receipt = purchase.receipt;
                SendPurchase(info, onComplete);
            }, reason =>
            {
                Debug.Log("InAppManager: " + info.product_id + " not bought: " + reason);
                onComplete(null, false);
            });
        }

        private void SendPurchase(InAppProductInfo info, Action<ResponseBuyProduct, bool> onComplete)
        {
            var cmd = "buy_product";
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeBuyCoinShopItemApi(new List<string> { cmd }, info), resp =>
            {
                if (!resp.isSuccess || resp.json == null || !resp.json.ContainsKey(cmd))
                {
                    Debug.Log("InAppManager: the server did not grant " + info.product_id);
                    onComplete(null, false);
                    return;
                }

                var json = resp.json[cmd];
                var result = ResponseBuyProduct.ParseData(json);
                result.membershipInfo = LevelUpMembershipInfo.ParseData(json);
                if (json.ContainsKey("daily_spin"))
                {
                    result.dailySpinInfo = new DailySpinInfo { dailySpinClaimInfo = DailySpinClaimInfo.ParseData(json["daily_spin"]) };
                }
                Apply(result);
                onComplete(result, true);
            });
        }

        /// <summary>
        /// The balance includes a class-up bonus, which the class-up popup adds itself on Collect,
        /// so it is held back here until then.
        /// </summary>
        private void Apply(ResponseBuyProduct result)
        {
            var user = Singleton<User>.Instance;
            bool classUp = result.membershipGrade > result.membershipInfo.oldMembershipGrade;
            user.coin.Value = result.balance - (classUp ? result.membershipInfo.membershipUpBonusCoin : 0);
            user.membershipGrade.Value = result.membershipGrade;
            user.membershipPoint.Value = result.membershipPoint;

            if (classUp)
            {
                PopupManager.Instance.OpenCachedPopup<MembershipClassUpPopup>(DEF.CACHED_MEMBERSHIP_CLASSUP_POPUP_ID,
                    x => x.Init(result, PausePopupType.INGAME, OpenThanks));
            }
            else
            {
                OpenThanks();
            }
        }

        private void OpenThanks()
        {
            PopupManager.Instance.OpenCachedPopup<ThanksPurchasePopup>(DEF.CACHED_THANKS_PURCHASE_POPUP_ID,
                x => x.Init(PausePopupType.INGAME));
        }
    }
}
