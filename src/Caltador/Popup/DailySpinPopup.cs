using System;
using System.Collections.Generic;
using JALNEDOR.Popup;
using Caltador.InApp;
using Caltador.Lobby;
using Caltador.Model;
using Caltador.Net;
using UnityEngine;

namespace Caltador.Popup
{
    /// <summary>
    /// The daily wheel: Spin claims the spin from the server (daily_spin, kind "claim"), turns the
    /// wheels to the prize, then shows the result; Collect sets the coins the server gives.
    /// </summary>
    public class DailySpinPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField]
        DailyWheel m_Wheel;
        [SerializeField]
        DailySpinUserInfoView m_UserInfoView;
        [SerializeField]
        DailySpinResultInfoView m_ResultInfoView;

        DailySpinInfo m_Info;
        Action m_OnClose;

        public void Init(DailySpinInfo info, Action onClose)
        {
            m_Info = info;
            m_OnClose = onClose;

            m_UserInfoView.gameObject.SetActive(true);
            m_UserInfoView.UpdateContents(info);
            m_ResultInfoView.gameObject.SetActive(false);
            m_Wheel.OnInteractable(true);
        }

        public void OnClickSpin()
        {
            if (!m_Wheel.GetInteractable())
            {
                return;
            }
            m_Wheel.OnInteractable(false);

            if (m_Info.type == DailySpinType.SPECIAL)
            {
                BuySpecialSpin();
                return;
            }

            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeDailySpinApi(new List<string> { "daily_spin" }, "claim", "normal"), (resp) =>
            {
                if (!resp.isSuccess || resp.json == null || !resp.json.ContainsKey("daily_spin"))
                {
                    OpenNotice(NoticeType.CONNECTION);
                    return;
                }

                SpinTo(DailySpinClaimInfo.ParseData(resp.json["daily_spin"]));
            });
        }

        /// <summary>
        /// The special spin is a purchase: the server grants it with the spin's result, which the
        /// wheel then shows; a refused purchase shows the payment notice.
        /// </summary>
        void BuySpecialSpin()
        {
            InAppProductInfo product = new InAppProductInfo();
            product.product_id = m_Info.specialSpinInfo.productId;
            product.order_place = 1;
            product.os = "Android";
            InAppManager.Instance.BuyShopItem(product, (resp, success) =>
            {
                if (!success)
                {
                    OpenNotice(NoticeType.PAYMENT);
                    return;
                }
                if (resp.dailySpinInfo != null && resp.dailySpinInfo.dailySpinClaimInfo != null)
                {
                    SpinTo(resp.dailySpinInfo.dailySpinClaimInfo);
                }
                else
                {
                    Close();
                }
            });
        }

        void SpinTo(DailySpinClaimInfo claimInfo)
        {
            m_Info.dailySpinClaimInfo = claimInfo;
            // Each wheel calls back when it stops; the result is shown once.
            bool shown = false;
            m_Wheel.Spin(m_Info, () =>
            {
                if (shown)
                {
                    return;
                }
                shown = true;
                m_UserInfoView.gameObject.SetActive(false);
                m_ResultInfoView.gameObject.SetActive(true);
                m_ResultInfoView.UpdateContents(m_Info);
            });
        }

        /// <summary>
        /// After a failed answer the spin button is offered again once the notice is closed.
        /// </summary>
        void OpenNotice(NoticeType type)
        {
            PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(type, (closeType) =>
            {
                m_Wheel.OnInteractable(true);
            }));
        }

        public void OnClickCollect()
        {
            if (m_Info.dailySpinClaimInfo != null)
            {
                if (CaltadorLobbySound.Instance != null)
                {
                    CaltadorLobbySound.Instance.PlayButtonCollectSFX();
                }
                Singleton<User>.Instance.coin.Value = m_Info.dailySpinClaimInfo.userCoin;
            }
            Close();
        }

        public override void Close()
        {
            base.Close();
            if (m_OnClose != null)
            {
                Action onClose = m_OnClose;
                m_OnClose = null;
                onClose();
            }
        }
    }
}
