/*
 * Runs the daily attendance card: Init asks the server for the stamps and fills one item per day,
 * and Collect claims today's stamp, marks that day's item, sets the player's coins and then claims
 * the lobby's daily bonus when one is offered. Both requests go through Request, which keeps the
 * latest answer in m_Info; a failed answer shows a connection notice. The close callback runs once
 * per Init.
 */
using System;
using System.Collections.Generic;
using JALNEDOR.Popup;
using Caltador.Lobby;
using Caltador.Model;
using Caltador.Net;
using Caltador.Scene;
using LitJson;
using UnityEngine;

namespace Caltador.Popup
{
    /// <summary>
    /// The daily attendance card: opening reads the stamps (daily_stamp, kind "query"); Collect
    /// claims today's stamp (kind "claim") and sets the coins the server gives.
    /// </summary>
    public class DailyStampPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField]
        DailyStampItem[] m_Items;

        /// <summary>
        /// Null until an answer arrives; Collect reads claimOK from it to tell whether today's
        /// stamp is already taken.
        /// </summary>
        DailyStampInfo m_Info;
        Action m_OnClose;

        public void Init(Action onClose)
        {
            m_OnClose = onClose;
            // Cleared so that a Collect tapped before the query answer arrives only closes the
            // popup.
            m_Info = null;
            Request("query", (info) =>
            {
                // Only as many items as both sides have are filled: 7 items and 5 datas fill items
                // 0 to 4.
                for (int i = 0; i < m_Items.Length && i < info.datas.Count; i++)
                {
                    m_Items[i].Init(info.days, info.datas[i], info.claimOK == 1);
                }
            });
        }

        public void OnClickCollect()
        {
            // A claimOK of 1 means the stamp is already claimed, so there is nothing left to
            // claim.
            if (m_Info == null || m_Info.claimOK == 1)
            {
                Close();
                return;
            }

            Request("claim", (info) =>
            {
                if (info.claimOK == 1)
                {
                    // days counts from 1, so day 3 marks m_Items[2]; a day outside the items is
                    // skipped, but the coins are still set.
                    if (info.days > 0 && info.days <= m_Items.Length)
                    {
                        m_Items[info.days - 1].Collect();
                    }
                    Singleton<User>.Instance.coin.Value = info.userCoin;
                    ClaimDailyBonus();
                }
            });
        }

        /// <summary>
        /// The day's bonus the lobby offers (model.dailyBonusActive) is claimed with the stamp.
        /// </summary>
        void ClaimDailyBonus()
        {
            // The bonus is claimed only in the lobby scene; elsewhere GetComponent gives null and
            // nothing is sent.
            LobbyScene lobbyScene = Scene.Scene.runningScene.GetComponent<LobbyScene>();
            if (lobbyScene == null || !lobbyScene.model.dailyBonusActive.Value)
            {
                return;
            }
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeClaimDailyBonus(), (resp) =>
            {
                if (!resp.isSuccess || resp.json == null)
                {
                    OpenNotice();
                    return;
                }
                lobbyScene.model.ParseAndUpdateWithDailyBonus(resp.json);
                // The coins are read from the top of the bonus answer, after the model has taken
                // its part.
                Singleton<User>.Instance.coin.Value = JsonWrapper.GetULong(resp.json, "usercoin", 0);
            });
        }

        void OpenNotice()
        {
            PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(NoticeType.CONNECTION, (closeType) => { }));
        }

        void Request(string kind, Action<DailyStampInfo> onInfo)
        {
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeDailyStampApi(new List<string> { "daily_stamp" }, kind), (resp) =>
            {
                if (resp.isSuccess && resp.json != null && resp.json.ContainsKey("daily_stamp"))
                {
                    // m_Info is replaced on every good answer, so after a claim it holds the
                    // claim's result.
                    m_Info = DailyStampInfo.ParseData(resp.json["daily_stamp"]);
                    onInfo(m_Info);
                }
                else
                {
                    OpenNotice();
                }
            });
        }

        public override void Close()
        {
            base.Close();
            if (m_OnClose != null)
            {
                // The callback is cleared before it runs, so a second Close does not run it again.
                Action onClose = m_OnClose;
                m_OnClose = null;
                onClose();
            }
        }
    }
}
