using System.Collections;
using System.Collections.Generic;
using JALNEDOR.Popup;
using Caltador.Model;
using Caltador.Net;
using Caltador.Popup;
using Caltador.Scene;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
    /// <summary>
    /// The lobby's time bonus: counts down the model's remaining seconds; at zero it asks the server
    /// (time_bonus, kind "query") whether the bonus is ready, and once it is (timeBonusActive) a
    /// click claims it (proto time_bonus, kind "claim") and the claim's answer restarts the count.
    /// </summary>
    public class LobbyTimeBonusView : MonoBehaviour
    {
        [SerializeField] Text m_txtTime;
        [SerializeField] Text m_txtCoin;

        LobbyModel m_Model;
        Coroutine m_Coroutine;
        bool m_Requesting;

        void Start()
        {
            LobbyScene lobbyScene = GetComponentInParent<LobbyScene>();
            if (lobbyScene == null)
            {
                return;
            }
            m_Model = lobbyScene.model;
            m_Model.timeBonusCoin.Subscribe(coin => m_txtCoin.text = coin.ToString("#,#0")).AddTo(gameObject);
            m_Model.timeBonusRemainSec.Subscribe(remain =>
            {
                if (m_Coroutine != null)
                {
                    StopCoroutine(m_Coroutine);
                }
                m_Coroutine = StartCoroutine(TimeCoroutine(remain));
            }).AddTo(gameObject);
        }

        IEnumerator TimeCoroutine(int remain)
        {
            while (remain > 0)
            {
                m_txtTime.text = string.Format("{0:00}:{1:00}", remain / 60, remain % 60);
                yield return new WaitForSeconds(1f);
                remain--;
            }
            m_txtTime.text = "COLLECT";
            if (!m_Model.timeBonusActive.Value)
            {
                Request(CFHTTPManager.Instance.MakeTimeBonusApi(new List<string> { "time_bonus" }, "query"), "time_bonus");
            }
        }

        public void OnClickCollect()
        {
            if (m_Model == null || !m_Model.timeBonusActive.Value || m_Requesting)
            {
                return;
            }
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonCollectSFX();
            }
            Request(CFHTTPManager.Instance.MakeClaimTimeBonus(), null);
        }

        /// <summary>
        /// key names the answer's part holding the time bonus, or null when it is the whole answer.
        /// A failed answer shows a connection notice: OK asks again.
        /// </summary>
        void Request(CFHTTPRequest request, string key)
        {
            m_Requesting = true;
            CFHTTPManager.Instance.Send(request, (resp) =>
            {
                m_Requesting = false;
                if (!resp.isSuccess || resp.json == null || (key != null && !resp.json.ContainsKey(key)))
                {
                    PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(NoticeType.CONNECTION, (closeType) =>
                    {
                        if (closeType == MsgCloseType.OK)
                        {
                            Request(request, key);
                        }
                    }));
                    return;
                }

                var json = (key != null) ? resp.json[key] : resp.json;
                TimeBonusInfo info = TimeBonusInfo.ParseData(json);
                Singleton<User>.Instance.timebonusInfo.Value = info;
                if (info.payCoin > 0)
                {
                    Singleton<User>.Instance.coin.Value = info.userCoin;
                }
                m_Model.ParseAndUpdateWithTimeBonus(json);
            });
        }
    }
}
