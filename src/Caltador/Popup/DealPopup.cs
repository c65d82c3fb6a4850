/*
 * Shows the deal package the server offers for the player's deal shop state and buys it through
 * the in-app store. Init clears the old package and asks for the new one; until the answer comes,
 * m_packageInfo is null and Buy does nothing. A failed query closes the popup; a failed purchase
 * shows the payment notice, and closing that notice closes the popup too.
 */
using System.Collections.Generic;
using Caltador.InApp;
using Caltador.Lobby;
using Caltador.Model;
using Caltador.Net;
using JALNEDOR.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Popup
{
    /// <summary>
    /// Cached by every scene; opened with Init(PausePopupType). Shows the deal the server offers
    /// now (smart package) and buys it through the store; closed by its close button.
    /// </summary>
    public class DealPopup : PausePopup
    {
        [SerializeField] private DealPopupItem m_dealItem;
        [SerializeField] private Text m_txtPrice;
        [SerializeField] private Text m_txtWasPrice;

        private SmartPackageInfo m_packageInfo;

        public override void Init(PausePopupType pauseType)
        {
            base.Init(pauseType);
            // Cleared so that a reopened popup cannot buy an earlier opening's deal while the new
            // answer is on its way.
            m_packageInfo = null;
            m_dealItem.Close();
            RequestSmartPackage();
        }

        /// <summary>
        /// The deal type is the user's deal shop state; a failed request closes the popup.
        /// </summary>
        private void RequestSmartPackage()
        {
            var dealState = User.Instance.dealStateInfo.Value;
            // Without a deal state, type 0 is asked for.
            int dealType = dealState != null ? dealState.dealShopState : 0;
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSmartPackageInfoApi(new List<string> { "smart_package" }, "query", dealType), resp =>
            {
                if (!resp.isSuccess || resp.json == null || !resp.json.ContainsKey("smart_package"))
                {
                    Close();
                    return;
                }
                m_packageInfo = SmartPackageInfo.ParseData(resp.json["smart_package"]);
                m_dealItem.Init(m_packageInfo);
                // N2 gives two decimals with group separators; in an English culture 1234.5 shows
                // as $ 1,234.50.
                m_txtPrice.text = string.Format("$ {0:N2}", m_packageInfo.price);
                m_txtWasPrice.text = string.Format("$ {0:N2}", m_packageInfo.wasPrice);
            });
        }

        public void OnClickBuy()
        {
            if (m_packageInfo == null) return;

            InAppProductInfo info = new InAppProductInfo();
            info.product_id = m_packageInfo.productId;
            info.order_place = 1;
            info.os = "Android";
            InAppManager.Instance.BuyShopItem(info, (resp, success) =>
            {
                if (success)
                {
                    // A good purchase closes through OnClickClose, so the deal item is closed as
                    // well as the popup.
                    OnClickClose();
                }
                else
                {
                    PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(NoticeType.PAYMENT, closeType => OnClickClose()));
                }
            });
        }

        public void OnClickClose()
        {
            m_dealItem.Close();
            Close();
        }
    }
}
