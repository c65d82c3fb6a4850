using System;
using System.Collections.Generic;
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

            string type = (m_Info.type == DailySpinType.NORMAL) ? "normal" : "special";
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeDailySpinApi(new List<string> { "daily_spin" }, "claim", type), (resp) =>
            {
                if (!resp.isSuccess || resp.json == null)
                {
                    m_Wheel.OnInteractable(true);
                    return;
                }

                m_Info.dailySpinClaimInfo = DailySpinClaimInfo.ParseData(resp.json["daily_spin"]);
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
            });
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
