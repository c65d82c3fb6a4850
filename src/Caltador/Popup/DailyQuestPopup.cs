/*
 * Runs the daily quest popup. Init hides the body and loads the quest list from the server,
 * retrying through OnFailed. A good response is parsed into DailyQuestInfo, which fills the
 * summary bar, reward and counters through SetData and the quest table, and also updates the quest
 * button when the lobby scene is running. SetData starts a once-per-second countdown that closes
 * the popup when the time drops below zero. Close restores music volume, stops the countdown and
 * runs the callback given to Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Caltador.Net;
using Caltador.Scene;
using Caltador.Lobby;
using Caltador.Model;
using Caltador.Util;
using JALNEDOR.Popup;
using JALNEDOR.Sound;

namespace Caltador.Popup
{
    public class DailyQuestPopup : PausePopup
    {
        [Separator("DailyQuest Popup")]
        [SerializeField]
        private GameObject m_goBody = null;

        [SerializeField]
        private QuestTableViewController m_questController = null;

        [Header("- State View")]
        [SerializeField]
        private Text m_txtRewardCoin = null;
        [SerializeField]
        private GameObject m_groupProgress = null;
        [SerializeField]
        private Image m_imgProgress = null;
        [SerializeField]
        private GameObject m_imgComplete = null;
        [SerializeField]
        private Text m_txtCurCount = null;
        [SerializeField]
        private Text m_txtTotalCount = null;

        [Header("- TimeInfo View")]
        [SerializeField]
        private Text m_txtHour = null;
        [SerializeField]
        private Text m_txtMinute = null;
        [SerializeField]
        private Text m_txtSecond = null;

        [Header("- Sounds")]
        [SerializeField]
        private JALNEDOR.SFXAudioClipInfo m_gaugeSFX = null;
        [SerializeField]
        private JALNEDOR.SFXAudioClipInfo m_completeSFX = null;

        /// <summary>
        /// Seconds left on the quest timer, counted down by DecreaseRemainTime.
        /// </summary>
        private int m_remainTime = 0;

        /// <summary>
        /// Run by every Close, including closes after errors and when the timer runs out.
        /// </summary>
        private Action m_onCloseCallback = null;
        private int m_CurrentRetryCnt = 0;

        public void Init(PausePopupType pauseType, Action onCloseCallback)
        {
            base.Init(pauseType);
            m_onCloseCallback = onCloseCallback;

            // The body stays hidden until the quest data arrives.
            m_goBody.SetActive(false);
            m_imgComplete.SetActive(false);

            RequestQuestList();
        }

        private void RequestQuestList()
        {
            CFHTTPManager.Instance.Send(
                CFHTTPManager.Instance.MakeDailyQuestApi(new List<string> { "daily_quest" }, "load")
                , (resp) =>
                {
                    // A failed call and a success with no JSON body both go to the retry path.
                    if (!resp.isSuccess || resp.json == null)
                    {
                        OnFailed(RequestQuestList);
                    }
                    else
                    {
                        // A parse or UI error shows a common error popup, and this popup closes
                        // when that one is dismissed.
                        try
                        {
                            var resJson = resp.json["daily_quest"];
                            DailyQuestInfo questInfo = DailyQuestInfo.ParseData(resJson);

                            m_goBody.SetActive(true);

                            if (Settings.music)
                            {
                                GameObjectSingleton<SoundManager>.Instance.BgmVolume = 0.7f;
                            }

                            SetData(questInfo.questMain);
                            m_questController.LoadData(questInfo.questList);

                            // Outside the lobby scene, the lobby bottom UI is not updated.
                            if (Scene.Scene.runningSceneName == "LobbyScene")
                            {
                                LobbyBottomUI lobbyBottomUI = Scene.Scene.runningScene.GetComponentInChildren<LobbyBottomUI>();
                                lobbyBottomUI.UpdateQuestButton(questInfo.questMain.totalCurCount, questInfo.questMain.totalMaxCount, questInfo.questMain.totalCompleted);
                            }
                        }
                        catch (Exception)
                        {
                            OnErrorClose();
                        }
                    }
                });
        }

        private void OnFailed(Action retryFunction)
        {
            // Allows up to Constants.HTTP_RETRY_COUNT immediate retries, then opens an error popup
            // where OK retries with the counter at zero and any other choice closes.
            if (m_CurrentRetryCnt >= Constants.HTTP_RETRY_COUNT)
            {
                m_CurrentRetryCnt = 0;
                PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID,
                    x => x.Init(NoticeType.CONNECTION, (closeType) =>
                    {
                        if (closeType == MsgCloseType.OK)
                        {
                            retryFunction();
                        }
                        else
                        {
                            Close();
                        }
                    }));
            }
            else
            {
                m_CurrentRetryCnt += 1;
                retryFunction();
            }
        }

        private void SetData(QuestMainInfo questInfo)
        {
            m_txtRewardCoin.text = questInfo.rewardCoin.ToString("#,#0");

            m_groupProgress.SetActive(true);
            // The bar always starts empty so the fill animates from zero.
            m_imgProgress.fillAmount = 0f; // 초기화값
            if (questInfo.totalCurCount > 0) // 진행막대 표시
            {
                // A completed set, or a count of 4 or more, fills the bar fully and swaps it for
                // the complete mark; otherwise the bar fills to the ratio, so 2 of 5 gives 0.4.
                if (questInfo.totalCompleted || questInfo.totalCurCount >= 4)
                {
                    m_imgProgress.DOFillAmount(1f, 0.5f).SetUpdate(true).OnStart(() =>
                    {
                        GameObjectSingleton<SoundManager>.Instance.PlayFX(m_gaugeSFX.id, m_gaugeSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                    }).OnComplete(() =>
                    {
                        GameObjectSingleton<SoundManager>.Instance.PlayFX(m_completeSFX.id, m_completeSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                        m_groupProgress.SetActive(false);
                        m_imgComplete.SetActive(true);
                    });
                }
                else
                {
                    // The float cast keeps the division from truncating to 0 when the count is
                    // below the maximum.
                    m_imgProgress.DOFillAmount((float)questInfo.totalCurCount / questInfo.totalMaxCount, 0.5f).SetUpdate(true).OnStart(() =>
                    {
                        GameObjectSingleton<SoundManager>.Instance.PlayFX(m_gaugeSFX.id, m_gaugeSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                    });
                }
            }

            m_txtCurCount.text = questInfo.totalCurCount.ToString();
            m_txtTotalCount.text = questInfo.totalMaxCount.ToString();

            m_remainTime = questInfo.remainTime;
            // Each SetData call starts a new countdown coroutine.
            StartCoroutine(DecreaseRemainTime());
        }

        IEnumerator DecreaseRemainTime()
        {
            SetTimeText();

            while (true)
            {
                // Close stops all coroutines and so ends this loop; from 0 the wait drops the time
                // to -1 and the next check closes, so the popup closes one second after showing
                // zero.
                if (m_remainTime < 0)
                {
                    Close();
                }

                // Realtime waits keep the countdown running while the time scale is zero.
                yield return new WaitForSecondsRealtime(1f);
                m_remainTime -= 1;

                SetTimeText();
            }
        }

        private void SetTimeText()
        {
            int day; int hour; int min; int sec;
            // Only hours, minutes and seconds are shown, and the day part is dropped; each is
            // padded to two digits, so 7 becomes "07".
            Utils.ConvertSecToDayTime(m_remainTime, out day, out hour, out min, out sec);

            m_txtHour.text = hour.ToString("D2");
            m_txtMinute.text = min.ToString("D2");
            m_txtSecond.text = sec.ToString("D2");
        }

        public void OnClickClose()
        {
            if (CaltadorLobbySound.Instance != null)
            {
                CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
            }

            Close();
        }

        public void OnErrorClose()
        {
            PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, x => x.Init(NoticeType.COMMON, (closeType) => {
                Close();
            }));
        }

        public override void Close()
        {
            if (Settings.music)
            {
                GameObjectSingleton<SoundManager>.Instance.BgmVolume = 1f;
            }

            // Stopping coroutines ends the countdown so it cannot call Close again.
            StopAllCoroutines();
            base.Close();
            // The callback from Init is invoked without a null check, so it has to be non-null.
            m_onCloseCallback();
        }
    }
}
