using System.Collections.Generic;
using Caltador.InApp;
using Caltador.Model;
using Caltador.Net;
using JALNEDOR.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Popup
{
    /// <summary>
    /// Shows the surprise bonus the server offers in game: the free coins, collected from the
    /// server, and the deal coins, bought through the store.
    /// </summary>
    public class SurpriseBonusPopup : PausePopup
    {
        [SerializeField] private Text m_txtFreeCoin;
        [SerializeField] private Text m_txtDealCoin;

        public void Init(long freeCoin, long dealCoin)
        {
            base.Init(PausePopupType.INGAME);

            m_txtFreeCoin.text = freeCoin.ToString("N0");
            m_txtDealCoin.text = dealCoin.ToString("N0");
        }

        /// <summary>
        /// The server pays the free coins and answers the new balance.
        /// </summary>
        public void OnClickCollect()
        {
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSurpriseBonusApi(new List<string> { "surprise_bonus" }, "claim"), resp =>
            {
                if (resp.isSuccess && resp.json != null && resp.json.ContainsKey("surprise_bonus"))
                {
                    User.Instance.coin.Value = JsonWrapper.GetULong(resp.json["surprise_bonus"], "usercoin", User.Instance.coin.Value);
                }
                Close();
            });
        }

        public void OnClickBuy()
        {
            InAppProductInfo info = new InAppProductInfo();
            info.product_id = InAppHelper.SURPRISE_DEAL;
            info.order_place = 1;
            info.os = "Android";
            InAppManager.Instance.BuyShopItem(info, (resp, success) =>
            {
                if (success)
                {
                    Close();
                }
                else
                {
                    PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(NoticeType.PAYMENT, closeType => Close()));
                }
            });
        }

        public void OnClickClose()
        {
            Close();
        }
    }
}
