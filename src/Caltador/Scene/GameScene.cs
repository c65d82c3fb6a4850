/*
 * Runs one slot machine inside a scene. OnEnterScene reads the model, the enter and first-bet
 * replies, and the lobby slot info from the scene parameters. It loads the machine prefab from the
 * model's asset bundle, wires it to the slot UI and caches the in-game popups. Any failed step
 * sends the player back to the lobby. The scene then serves as the machine's handler in two ways:
 * it answers server requests through CFHTTPManager, retrying spins, and it moves coins on
 * User.Instance. It also receives state changes, which gate the slot buttons and open bonus, shop,
 * quest and broadcast popups while the machine is idle.
 */
namespace Caltador.Scene
{
    using UnityEngine;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using LitJson;
    using JALNEDOR;
    using JALNEDOR.Slot;
    using JALNEDOR.Popup;
    using Caltador.Model;
    using Caltador.Slot;
    using Caltador.Lobby;
    using Caltador.UI;
    using Caltador.Popup;
    using Caltador.Net;
    using InitCallback = System.Action<bool, byte[], string>;
    using UnityEngine.Networking;
    using UniRx;

    // The scene object carries the Resolution that OnEnterScene updates (no scene file gives it one).
    [RequireComponent(typeof(JALNEDOR.Resolution))]
    public class GameScene : Scene, ISlotHandler, ISlotUiHandler
    {
        /// <summary>
        /// Taken from the first scene parameter; OnDestroy uses its asset bundle name to unload the
        /// bundle, so it stays null if entry fails.
        /// </summary>
        public CaltadorSlotModel slotModel { get; protected set; }

        /// <summary>
        /// Read from this object's own Resolution component on entry and force-updated once the
        /// machine is in place.
        /// </summary>
        public JALNEDOR.Resolution resolution { get; protected set; }

        /// <summary>
        /// Found among this object's children only after the machine prefab has been parented here,
        /// so it is null until entry succeeds.
        /// </summary>
        public SlotUI slotUI { get; protected set; }

        /// <summary>
        /// The SlotMachine component on the instantiated prefab; every request and UI method below
        /// assumes it is set.
        /// </summary>
        public SlotMachine slot { get; protected set; }

        /// <summary>
        /// Reply already fetched for entering the slot; RequestSlotEnter hands it back without a
        /// network call.
        /// </summary>
        protected JsonData m_EnterJsonData;
        /// <summary>
        /// One-shot bet reply: the first RequestSlotBet consumes it and clears it, and later bets
        /// go to the server.
        /// </summary>
        protected JsonData m_StartBetJsonData;
        protected LobbySlotInfo m_SlotInfo;

        /// <summary>
        /// Gates the UI work in OnStateChange; SetReadySpin and OnCompletedIntro change it.
        /// </summary>
        protected bool m_ReadySpin = true;
        /// <summary>
        /// Consecutive failed spin or next requests. RequestSlotSpin and RequestSlotNext share it,
        /// and only a ResultState resets it.
        /// </summary>
        protected int m_CurrentRequestSpinCount = 0;

        protected override void Start()
        {
            base.Start();
            // DistinctUntilChanged only passes changes, so the value is set back to 0 after the
            // popup opens; a later 1 is then a new change and opens it again. AddTo ends the
            // subscription with this game object.
            User.Instance.levelupBonus.AsObservable()
                .DistinctUntilChanged()
                .Subscribe(levelupBonus =>
                {
                    if(levelupBonus == 1)
                    {
                        OpenLevelUpPopup();
                        User.Instance.levelupBonus.Value = 0;
                    }
                }).AddTo(this.gameObject);
        }

        protected override void OnApplicationPause(bool pauseStatus)
        {
            // Only a resume (pauseStatus false) after the first pass refreshes the deal state from
            // the server.
            if(!m_IsFirst && !pauseStatus)
            {
                RequestTimeData();
            }
            base.OnApplicationPause(pauseStatus);
        }

        protected override void OnDestroy()
        {
            // slotModel is null when entry failed before the first parameter was read, so there is
            // no bundle to unload.
            if (slotModel != null)
                AssetBundleManager.Instance.Unload(slotModel.assetBundleName, true);

            PopupManager.Instance.RemovePopupCache(DEF.CACHED_SLOT_WIN_POPUP_ID);
            PopupManager.Instance.RemovePopupCache(DEF.CACHED_FREERESULT_POPUP_ID);
        }

        protected override void OnEnterScene()
        {
            base.OnEnterScene();

            resolution = GetComponent<JALNEDOR.Resolution>();

            // Parameter order is model, enter reply, first-bet reply, lobby slot info; without
            // them the scene cannot run and returns to the lobby.
            if (parameters.Length > 2)
            {
                slotModel = (CaltadorSlotModel)parameters[0];
                m_EnterJsonData = (JsonData)parameters[1];
                m_StartBetJsonData = (JsonData)parameters[2];
                m_SlotInfo = (LobbySlotInfo)parameters[3];
            }
            else
            {
                ToLobby();
                return;
            }
            
            string path = slotModel.assetBundleName;
            // On a pad the pad prefab is tried first, and the phone prefab is the fallback when
            // the bundle lacks it.
            string filename = Constants.IS_PAD ? Constants.SLOTMACHINE_PAD_PREFAB_NAME : Constants.SLOTMACHINE_PREFAB_NAME;
            GameObject go = AssetBundleManager.Instance.GetGameObject(path, filename);
            if(Constants.IS_PAD && go == null)
            {
                filename = Constants.SLOTMACHINE_PREFAB_NAME;
                go = AssetBundleManager.Instance.GetGameObject(path, filename);
            }

            if (go == null)
            {
                ToLobby();
                return;
            }
            else
            {
                slot = go.GetComponent<SlotMachine>();
                if (slot == null)
                {
                    ToLobby();
                    return;
                }
                else
                {
                    // worldPositionStays is false, so the prefab keeps its local layout under this
                    // object.
                    slot.transform.SetParent(transform, false);
                    // The machine is initialised before the UI, because slotUI.Init receives it.
                    slot.Init(slotModel, this, this);

                    slotUI = transform.GetComponentInChildren<SlotUI>();
                    slotUI.Init(slot);
                    // Buttons start disabled; OnStateChange or OnCompletedIntro enables them once
                    // the machine reaches an idle state.
                    slotUI.SetInteractableSlotButtons(false);
                    slotUI.bottomUI.spinButton.spinAction = slot.Spin;

                    slot.Enter();

                    bool isPortrait = slotModel.orientationType == SlotOrientationType.PORTRAIT;
                    SetOrientation(isPortrait);

                    // The win and free-result popups are cached only for normal lobbies. OnDestroy
                    // removes both caches.
                    // A slot of the normal lobby is one that is not from the premium lobby.
                    if(!(m_SlotInfo is Caltador.Lobby.LobbyPremiumSlotInfo))
                    {
                        CachedIngamePopups();
                    }
                }
            }

            // Reached only after a successful setup, so the broadcast coroutine always has a
            // machine to query.
            resolution.ForceUpdate();
            StartCoroutine(BroadcastLikeCoroutine());
        }

        protected void CachedIngamePopups()
        {
            // Popup ids double as prefab file names under the popup resource path.
            PopupManager.Instance.AddPopupCache<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID, PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_SLOT_WIN_POPUP_ID, id: DEF.CACHED_SLOT_WIN_POPUP_ID));
            PopupManager.Instance.AddPopupCache<FreeResultPopup>(DEF.CACHED_FREERESULT_POPUP_ID, PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_FREERESULT_POPUP_ID, id: DEF.CACHED_FREERESULT_POPUP_ID));
            // The top bar's menu button opens the menu in play too; the lobby may have cached it already.
            PopupManager.Instance.AddPopupCache<TopMenuPopup2>(DEF.CACHED_MENU_POPUP_ID, PopupOptions.New(Constants.RESOURCES_PATH_PREFABS_POPUP + DEF.CACHED_MENU_POPUP_ID, id: DEF.CACHED_MENU_POPUP_ID), false);
        }

        public void Exit()
        {
            // Hands leaving to the machine rather than loading the lobby directly, so the machine
            // can do its own exit steps.
            slot.Exit();
        }

        public void ToLobby()
        {
            Scene.Load(Constants.SCENE_LOBBY_LOADING);
        }

        #region ISlotHandler

        public void RequestSlotEnter(int kind, Action<JsonData> callback)
        {
            // The kind argument is not used; the reply passed in on entry is returned
            // synchronously.
            callback(m_EnterJsonData);
        }

        public void RequestSlotBet(int kind, int lines, ulong bet, int chan, int lob, Action<JsonData> callback)
        {
            if (m_StartBetJsonData != null)
            {
                callback(m_StartBetJsonData);
                m_StartBetJsonData = null;
            }
            else
            {
                // On a failed response the callback is never called.
                CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotBetChange(kind, lines, bet, chan, lob), resp =>
                {
                    if (resp.isSuccess)
                    {
                        callback(resp.json);
                    }
                });
            }
        }

        public void RequestSlotSpin(int kind, int betChansIndex, ulong lineBet, int lines, bool autoSpin, int lob, object debug, int[] userDefinedArr, Action<JsonData> callback)
        {
            // IsLastBet is read again on every send, so a retry sends the machine's current value.
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotSpin(kind, betChansIndex, lineBet, lines, autoSpin, lob, slot.IsLastBet(), debug,userDefinedArr), resp =>
            {
                bool isSuccess = resp.isSuccess;
                if (isSuccess)
                {
                    callback(resp.json);
                }
                else
                {
                    // Retry rule, for a limit of 3: failures raise the counter to 1 and then 2,
                    // and both retry at once; the third failure makes it 3, which is not below the
                    // limit, so the connection popup opens.
                    ++m_CurrentRequestSpinCount;
                    if(m_CurrentRequestSpinCount < Constants.SLOT_REQUEST_SPIN_COUNT)
                    {
                        RequestSlotSpin(kind, betChansIndex, lineBet, lines, autoSpin, lob, debug, userDefinedArr, callback);
                    }
                    else
                    {
                        PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, (x) =>
                        {
                            x.Init(NoticeType.CONNECTION, (closeType) =>
                            {
                                if (closeType == MsgCloseType.Retry)
                                {
                                    // The counter is not reset here, so each failure after a popup
                                    // retry opens the popup again instead of retrying silently.
                                    RequestSlotSpin(kind, betChansIndex, lineBet, lines, autoSpin, lob, debug, userDefinedArr, callback);
                                }
                                else
                                {
                                    // Any close other than Retry leaves the slot through the
                                    // machine.
                                    Exit();
                                }
                            });

                        });
                    }
                }
            });
        }

        public void RequestSlotNext(int kind, int betChansIndex, ulong lineBet, int lines, int respin, int nRespinCnt, int freeSpinCount, bool autoSpin, int lob, object debug, int[] userDefinedArr, Action<JsonData> callback)
        {
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotNext(kind, betChansIndex, lineBet, lines, respin, nRespinCnt, freeSpinCount, autoSpin, lob, slot.IsLastBet(), debug, userDefinedArr), resp =>
            {
                bool isSuccess = resp.isSuccess;
                if (isSuccess)
                {
                    callback(resp.json);
                }
                else
                {
                    // Shares the counter with RequestSlotSpin, so failures from both requests add
                    // up toward the same limit.
                    ++m_CurrentRequestSpinCount;
                    if (m_CurrentRequestSpinCount < Constants.SLOT_REQUEST_SPIN_COUNT)
                    {
                        RequestSlotNext(kind, betChansIndex, lineBet, lines, respin, nRespinCnt, freeSpinCount, autoSpin, lob, debug, userDefinedArr, callback);
                    }
                    else
                    {
                        PopupManager.Instance.OpenCachedPopup<NoticeErrorPopup>(DEF.CACHED_NOTICE_POPUP_ID, (x) =>
                                {
                                    x.Init(NoticeType.CONNECTION, (closeType) =>
                                    {   
                                        if (closeType == MsgCloseType.Retry)
                                        {
                                            RequestSlotNext(kind, betChansIndex, lineBet, lines, respin, nRespinCnt, freeSpinCount, autoSpin, lob, debug, userDefinedArr, callback);
                                        }
                                        else
                                        {
                                            Exit();
                                        }
                                    });
                                });
                    }
                }
            });
        }

        public void RequestSlotChoice(int choice, int kind, int betChansIndex, ulong lineBet, int lines, bool autoSpin, int lob, Action<JsonData> callback)
        {
            // Choice requests have no retry: one failure leaves the slot.
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotChoice(choice, kind, betChansIndex, lineBet, lines, autoSpin, lob), resp =>
            {
                if (resp.isSuccess)
                {
                    callback(resp.json);
                }
                else
                {
                    Exit();
                }
            });
        }

        // 슬롯 디버깅용 오버로딩 펑션
        public void RequestSlotChoice(int choice, int kind, int betChansIndex, ulong lineBet, int lines, bool autoSpin, int lob, object debug, int[] userDefinedArr, Action<JsonData> callback)
        {
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotChoice(choice, kind, betChansIndex, lineBet, lines, autoSpin, lob, debug, userDefinedArr), resp =>
            {
                if (resp.isSuccess)
                {
                    callback(resp.json);
                }
                else
                {
                    Exit();
                }
            });
        }

        public void RequestSlotLeave()
        {
            // No callback is passed, so the reply and any failure are ignored.
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotLeave(), null);
        }

        public void RequestSlotGiveUp(int kind, int betChansIndex, ulong lineBet, int lob)
        {
            // Also sent with no callback; the result is not awaited.
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotGiveUp(kind, betChansIndex, lineBet, lob), null);
        }

        public virtual bool CheckCoin(ulong totalBet)
        {
            // Only checks the balance; nothing is taken.
            return User.Instance.coin.Value >= totalBet;
        }

        public virtual bool PayCoin(ulong totalBet)
        {
            // The check comes first so the unsigned subtraction below can never go below zero.
            if (CheckCoin(totalBet) == false)
                return false;

            User.Instance.coin.Value -= totalBet;
            return true;
        }

        public void EarnCoin(ulong totalWinCoin)
        {
            User.Instance.coin.Value += totalWinCoin;
        }

        public void MoreCoin()
        {
            // Resets the more-coin popup, re-enables the buttons and lowers the bet if the balance
            // no longer covers it.
            slotUI.bottomUI.MoreCoinPopup.Init();
            slotUI.SetInteractableSlotButtons(true);
            ResetTotalBet();
        }

        void ResetTotalBet()
        {
            // Nothing changes while the balance still covers the current total bet.
            if (User.Instance.coin.Value < slot.model.totalBet.Value)
            {
                // Falls back to the first line bet when no entry fits.
                ulong totalBet = slot.model.betchans[0][0];
                for (int i = (slot.model.betchans[0].Count - 1); i >= 0; --i)
                {
                    // Scans from the last entry down and takes the first one whose line bet times
                    // paylineCount is strictly below the balance. With line bets {100, 500, 1000},
                    // 20 lines and 15000 coins: 20000 fails, 10000 fits, so 500 is chosen.
                    if (User.Instance.coin.Value > (ulong)(slot.model.paylineCount * (long)slot.model.betchans[0][i]))
                    {
                        totalBet = slot.model.betchans[0][i];
                        break;
                    }
                }
                // The lock is released whatever the success flag reports.
                slot.SetBet(totalBet, (success) => {
                    slotUI.bottomUI.LockButton = false;
                });
            }
        }

        /// <summary>
        /// Big wins counted here are cleared in OnStateChange once more than two have built up and
        /// the idle state opens neither the bonus nor the shop.
        /// </summary>
        int m_OverBigWinCnt = 0;
        public virtual bool IsBigWin(ulong winCoin, ulong totalBet)
        {
            // A big win is ten times the total bet or more: a total bet of 1000 counts as big from
            // 10000 won.
            if (winCoin >= totalBet * 10)
            {
                m_OverBigWinCnt++;
                return true;
            }

            return false;
        }

        public void Share(string value)
        {
        }

        public void OpenCommonJackpotPopup(ulong winCoin, ulong currnetLineBet, int lines, Action onCloseCallback)
        {
            // The cached win popup shows the jackpot and, on close, calls back the slot that waits for it (slot 18's
            // grand jackpot).
            PopupManager.Instance.OpenCachedPopup<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID, popup => popup.Init(winCoin, WinType.JACKPOT, onCloseCallback));
        }
        public void OpenCommonEpicwinPopup(ulong winCoin, ulong currnetLineBet, int lines, Action onCloseCallback)
        {
        }
        public void OpenCommonCoinUpPopup(ulong winCoin, ulong currnetLineBet, bool sound, SFXAudioClipInfo bgmAudio, SFXAudioClipInfo winCountAudio, Action onCloseCallback)
        {
        }

        #endregion

        #region ISlotUiHandler

        public void OnStateChange(SlotState state)
        {
            // While the machine is not ready, such as during an intro, the button and popup
            // handling below is skipped; the ResultState reset further down still runs.
            if (m_ReadySpin)
            {
                // Buttons are usable only in the idle state, with auto spin off and the mode
                // neither freespin nor respin.
                slotUI.SetInteractableSlotButtons(
                      state == SlotState.IdleState
                      && slot.model.activateAutoSpin.Value == false
                      && slot.model.mode.Value.Equals("freespin") == false
                      && slot.model.mode.Value.Equals("respin") == false
               );
            
                if (state == SlotState.IdleState)
                {
                    // At most one of these runs per idle state, in order: the surprise bonus, then
                    // the shop when coins run short, then the big-win counter reset.
                    if (User.Instance.surpriseBonus.Value == 1)
                    {
                        RequestSurpriseBonusPopup();
                    }
                    else if (slot.CheckCoin() == false)
                    {
                        slotUI.topUI.OpenShop();
                    }else if(m_OverBigWinCnt > 2)
                    {
                        m_OverBigWinCnt = 0;
                    }

                if (User.Instance.questCompleteList.Count > 0)
                {
                    // The count is taken before the loop, so only quests already queued are
                    // dequeued and shown.
                    int count1 = User.Instance.questCompleteList.Count;
                    for (int i = 0; i < count1; i++)
                    {
                        QuestCompleteInfo info = User.Instance.questCompleteList.Dequeue();
                        slotUI.topUI.OpenQuestCompletePopup(info);
                    }
                }

                // The stop button shows during unfinished free spins or a respin trigger.
                if ((slot.model.isFreeSpin.Value == true && slot.model.isFreeSpinEnd.Value == false) || slot.model.isRespinTrigger)
                {
                    slotUI.SetActiveFreeSpinStopButton(true);
                }
                else
                {
                    slotUI.SetActiveFreeSpinStopButton(false);
                }

                    // Runs on every idle state while the model carries a broadcast id.
                    if(slotModel.broadId != null && slotModel.broadId != string.Empty)
                    {
                        RequestBroadFeedback(false);
                    }
                }
            }

            if(state == SlotState.ResultState)
            {
                // A completed spin clears the retry count, even when m_ReadySpin is false.
                m_CurrentRequestSpinCount = 0;
            }
        }

        /// <summary>
        /// Polls every frame for as long as the coroutine runs. delayTime is the time since the
        /// last request, and sleepTime is the unbroken time spent idle. Before 10 seconds of idle
        /// the request goes out every 5 seconds, and after that every 10 seconds. Any non-idle
        /// frame sets sleepTime back to 0.
        /// </summary>
        IEnumerator BroadcastLikeCoroutine()
        {
            float sleepTime = 0;
            float delayTime = 0;
            while (true)
            {
                delayTime += Time.deltaTime;
                if (slot.GetCurrentState() == SlotState.IdleState)
                {
                    sleepTime += Time.deltaTime;
                }
                else
                {
                    sleepTime = 0;
                }

                if (sleepTime > 10f)
                {
                    if (delayTime > 10f)
                    {
                        delayTime = 0;
                        // delayTime is reset only when a request is made.
                        RequestBroadcastLike();
                    }
                }
                else
                {
                    if(delayTime > 5f)
                    {
                        delayTime = 0;
                        RequestBroadcastLike();
                    }
                }

                yield return null;
            }
        }

        public void OnExit()
        {
            ToLobby();
        }

        public void OpenCommonBigwinPopup(ulong winCoin, ulong currnetLineBet, int lines, Action onCloseCallback)
        {
        }

        public void OpenCommonFreespinResultPopup(ulong winCoin, Action onCloseCallback)
        {
            // The free spins of a slot without its own result popup end here: the cached result popup shows their win and,
            // on close, calls the slot back.
            PopupManager.Instance.OpenCachedPopup<FreeResultPopup>(DEF.CACHED_FREERESULT_POPUP_ID, popup =>
                popup.Init(winCoin, FreePopupType.CONGRATULATION, Constants.SLOT_FREESPINSRESULT_POPUP_AUTOCLOSE_TIME, closeType => onCloseCallback()));
        }

        public void OnFreespinActive(bool value)
        {
        }

        public void OnFreespinProgress(int current, int total)
        {
        }

        public void OnBetActive(bool value)
        {
            slotUI.bottomUI.betUI.gameObject.SetActive(value);
        }

        public void OnBetChange(ulong value)
        {
        }

        public void OnTopUiActive(bool value, float duration)
        {
            if (value)
            {
                slotUI.topUI.Show(duration);
            }
            else
            {
                slotUI.topUI.Hide(duration);
            }
        }

        public void OnBottomUiActive(bool value, float duration)
        {
            if (value)
            {
                slotUI.bottomUI.Show(duration);
            }
            else
            {
                slotUI.bottomUI.Hide(duration);
            }
        }

        public void OnWinSpin(ulong value)
        {
            // Same display as the overload below, which ignores its duration.
            slotUI.bottomUI.winCoinHUD.SetWinCoins(value);
        }

        public void OnWinSpin(ulong value, float duration)
        {
            slotUI.bottomUI.winCoinHUD.SetWinCoins(value);
        }

        #endregion

        #region ISlotUIHandler Old

        /// <summary>
        /// Older handler entry points; each does the same thing as its On... counterpart above.
        /// </summary>
        public void SetFreespinDisplayActive(bool value)
        {
            slotUI.bottomUI.freeSpinsHUD.SetActive(value);
        }

        public void SetFreespinProgress(int current, int total)
        {
            slotUI.bottomUI.freeSpinsHUD.SetCount(current, total);
        }

        public void SetBetDisplayActive(bool value)
        {
            slotUI.bottomUI.betUI.gameObject.SetActive(value);
        }

        public void SetTopUiActive(bool value, float duration)
        {
            if (value)
            {
                slotUI.topUI.Show(duration);
            }
            else
            {
                slotUI.topUI.Hide(duration);
            }
        }

        public void SetBottomUiActive(bool value, float duration)
        {
            if (value)
            {
                slotUI.bottomUI.Show(duration);
            }
            else
            {
                slotUI.bottomUI.Hide(duration);
            }
        }

        public void SetWinCoins(ulong value)
        {
            slotUI.bottomUI.winCoinHUD.SetWinCoins(value);
        }

        public void SetReadySpin(bool ready)
        {
            // False makes OnStateChange skip its UI work until this is set true again or the intro
            // completes.
            m_ReadySpin = ready;
        }

        protected void OnCompletedIntro()
        {
            // Lets state handling run again and opens the buttons, which have been disabled since
            // entry.
            m_ReadySpin = true;
            slotUI.SetInteractableSlotButtons(true);
        }

        #endregion

        #region CFHTTPManager Commnet Requests

        private void RequestSurpriseBonusPopup()
        {
            // Queried only when the user's flag is 1; if the request fails the flag stays 1, so
            // the next idle state asks again.
            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSurpriseBonusApi(new List<string> { "surprise_bonus" }, "query"), resp =>
            {
                if(!resp.isSuccess || resp.json == null)
                {
                    return;
                }

                // Any exception while reading the reply or opening the popup is swallowed. If it
                // comes before the flag is cleared, the flag stays 1 and the query repeats.
                try
                {
                    JsonData jsonData = resp.json;
                    JsonData surpriseBonus = jsonData["surprise_bonus"];

                    long freeCoin = JsonWrapper.GetLong(surpriseBonus, "free_coin");
                    long dealCoin = JsonWrapper.GetLong(surpriseBonus, "deal_coin");

                    // The flag is cleared before the popup opens, so the idle handler does not ask
                    // again while it shows.
                    User.Instance.surpriseBonus.Value = 0;
                    
                    OpenSurpriseBonusPopup(freeCoin, dealCoin);

                }
                catch (Exception)
                {
                }
            });
        }

        private void OpenSurpriseBonusPopup(long freeCoin, long dealCoin)
        {
            PopupManager.Instance.SequenceOpenCachedPopup<SurpriseBonusPopup>(DEF.CACHED_SURPRISE_BONUS_POPUP_ID, (x) =>
            {
                x.Init(freeCoin, dealCoin);
            });
        }

        private void OpenLevelUpPopup()
        {
            // Runs from the Start subscription, so it reads slotUI and slotModel as set on entry.
            slotUI.topUI.OpenLevelUpPopup(slotModel.levelUpBonusInfo);
        }

        private void RequestTimeData()
        {
            CFHTTPManager manager = CFHTTPManager.Instance;
            CFHTTPRequest request = CFHTTPManager.Instance.MakeApi(new List<string> { "user_core" });
            manager.Send(request, resp =>
            {
                if(!resp.isSuccess || resp.json == null) { return; }

                JsonData jsonData = resp.json;
                // Only the deal state is taken from user_core; if it is absent, the earlier value
                // is kept.
                JsonData user_core = JsonWrapper.GetObject(jsonData, "user_core");

                JsonData dealStateInfo = JsonWrapper.GetObject(user_core, "dealStateInfo");
                if(dealStateInfo != null)
                {
                    DealStateInfo dsi = DealStateInfo.ParseData(dealStateInfo);
                    User.Instance.dealStateInfo.Value = dsi;
                }
            });
        }

        private void RequestBroadcastLike()
        {
            // useof is sent as given; no other request field is set here.
            BroadListReqData body = new BroadListReqData();

            body.useof = 1;

            CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeBroadcastListApi(new List<string> { "broad_list" },body), resp =>
                {
                    if(!resp.isSuccess || resp.json == null) { return; }
                    BroadcastList newItem = BroadcastList.ParseData(resp.json);
                    // A popup plays only when the reply parses into a list.
                    if(newItem != null)
                    {
                        slotUI.topUI.PlayBroadcastLikePopup(newItem);
                    }
                });
        }

        public void RequestBroadFeedback(bool isDummy)
        {
            // The dummy popup needs no broadcast id; the real one uses the model's broadId, which
            // OnStateChange checks is non-empty before it calls.
            if (isDummy)
            {
                slotUI.topUI.PlayBroadcastFeedbackDummyPopup();
            }
            else
            {
                slotUI.topUI.PlayBroadcastFeedbackPopup(slotModel.broadId);
            }
        }

        #endregion
    }
}
