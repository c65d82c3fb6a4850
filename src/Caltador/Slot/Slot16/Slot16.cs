/*
 * Drives one slot machine's state flow, from the intro popup through idle, spin and result into
 * repeated respins and a free-spin gauge. A respin locks reel positions from
 * m_CaltadorSlotModel.lockPositionList as sticky symbols, and those symbols stay until a
 * non-respin result releases them. The free-spin gauge fills as the model's freekind grows.
 * m_ScatterCount and m_IsScatterOn record how much of the gauge has already been shown, so later
 * results only animate the difference. Cached popups for the intro, big wins, free spins and the
 * pay table are registered on enter and removed on exit by the same keys.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using JALNEDOR.Popup;
using Spine.Unity;

namespace Caltador.Slot.Slot16
{
    /// <summary>
    /// 클라이언트 슬롯 컨트롤러.
    /// Slot16
    /// </summary>
    public class Slot16 : SlotMachine
    {
        [Separator("Slot16")]
        public Slot16_UIController uiController;
        /// <summary>
        /// Indexed by m_LockingRnd, which climbs from 0 to 3 over consecutive respins, so this
        /// array needs at least four entries.
        /// </summary>
        public SFXAudioClipInfo[] lockingSFX;

        public float reelStartDelayPerSymbol = 0.05f;
        public float reelStopDelayPerSymbol = 0.05f;

        /// <summary>
        /// Filled by ShowStickySymbolsForRespin as positions lock. It is emptied only when a result
        /// arrives with no respin trigger. Its size drives IsHighlightSymbol.
        /// </summary>
        List<Symbol> m_StickySymbols;
        CaltadorSlotModel m_CaltadorSlotModel;
        /// <summary>
        /// Respin round counter used to pick a lockingSFX entry. It is capped at 3 and reset to 0
        /// when respins end.
        /// </summary>
        int m_LockingRnd;

        /// <summary>
        /// Turns true once FreespinUnitAppearAnimation has unlocked the gauge and false again when
        /// free spins end. While true, gauge triggers take the retrigger path instead.
        /// </summary>
        bool m_IsScatterOn;
        bool m_IsFirstStart;
        /// <summary>
        /// Count of gauge items already shown, taken from the model's freekind.
        /// FreespinGaugeCoroutine animates only the difference between freekind and this value.
        /// </summary>
        int m_ScatterCount;

        protected override void OnSlotMachineEnter()
        {
            // The cast yields null when the model is not a CaltadorSlotModel, and the respin paths
            // then dereference it, so this slot needs that model type.
            m_CaltadorSlotModel = model as CaltadorSlotModel;
            m_StickySymbols = new List<Symbol>();

            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot16_IntroPopup>("Slot16_IntroPopup", PopupOptions.New(model.assetBundleName, "Slot16_IntroPopup", string.Empty, 0.5f, 0, false));
            if (!Constants.IS_PAD)
            {
                // On non-pad layouts the top and bottom bars stay hidden until EnterState fades
                // them back in after the intro popup.
                slotUiHandler.OnTopUiActive(false, 0f);
                slotUiHandler.OnBottomUiActive(false, 0f);
            }

            base.OnSlotMachineEnter();

            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot16_SlotWinPopup>("Slot16_SlotWinPopup", PopupOptions.New(model.assetBundleName, "Slot16_SlotWinPopup", string.Empty, 0.75f, 0, false));
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot16_FreespinsPopup>("Slot16_FreespinsPopup", PopupOptions.New(model.assetBundleName, "Slot16_FreespinsPopup", string.Empty, 0.75f, 0, false));
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot16_PayTable>("Slot16_PayTable", PopupOptions.New(model.assetBundleName, "Slot16_PayTable", string.Empty, 0.75f, 0, false));
        }

        protected override void OnSlotMachineExit()
        {
            base.OnSlotMachineExit();

            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot16_IntroPopup");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot16_SlotWinPopup");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot16_FreespinsPopup");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot16_PayTable");
        }

        protected override void OnChangeMode(string mode)
        {
            uiController.SwitchLineCount(mode);
        }

        protected override void HandlingReentryFreespins()
        {
            // Only a CONTINUE reentry restores free-spin mode and shows the accumulated free-spin
            // win. Other reentry types change nothing here.
            if (prevFreespinsHandleType == ReentryFreespinsType.CONTINUE)
            {
                SetMode(freespinMode, true);
                OnWinSpin(model.totalFreespinWinCoin.Value);
            }
        }

        protected override void HandlingReentryRespin()
        {
            // After a reentry mid-respin, the locked positions are rebuilt on the reels so the
            // board matches the server's state.
            if (m_CaltadorSlotModel.lockPositionList != null)
            {
                StartCoroutine(ShowStickySymbolsForRespin(m_CaltadorSlotModel.lockPositionList));
            }
        }

        public override void StopSpin(bool forceStop = false)
        {
            base.StopSpin(forceStop);
        }
        
        protected override IEnumerator EnterState()
        {
            // The intro popup must close before the UI bars appear and the symbols switch to their
            // idle state.
            yield return StartCoroutine(IntroAnimation());

            if (!Constants.IS_PAD)
            {
                slotUiHandler.OnTopUiActive(true, 1f);
                slotUiHandler.OnBottomUiActive(true, 1f);
            }

            reelController.SetSymbolsStateOnAllReels(SymbolState.ETC_2, true, 0);
            yield return new WaitForSeconds(0.5f);

            // Reel delays depend on each reel's spin length, so they are computed before the first
            // spin can start.
            CalculateReelInfoDelay();
            // Resuming into free spins skips the gauge animation. The gauge is shown already
            // unlocked, with the remaining count freeSpins minus freeSpinCount.
            if (model.isFreeSpin.Value)
            {
                PlayFreespinBGM();
                uiController.SetActiveGroupHoney(false);
                uiController.UnlockedFreespinGauge();
                uiController.SetActiveFreeRemainingUnit(true, false);

                uiController.SetFreeSpinCount(model.freeSpins.Value - model.freeSpinCount.Value, 1);
            }
            else
            {
                PlayNormalBGM();

                uiController.Init();
            }

            // Makes the first free-spin idle pass show one fewer remaining spin, matching the spin
            // about to start.
            m_IsFirstStart = true;

            m_State = SlotState.IdleState;
        }

        protected override void PlayNormalBGM()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayBGM(normalBGM, 0.7f, 0.0f, 0.0f, 0f, false, 0.3f);
        }

        protected override void PlayFreespinBGM()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayBGM(freespinBGM, 0.9f, 0.0f, 0.0f, 0f, false, 0.3f);
        }

        protected override void PlayIntroSFX()
        {

        }

        /// <summary>
        /// Runs once per frame until the reels report spinning. Each branch may call Spin, and the
        /// state then moves to SpinState. A pending respin takes priority over free spins, and free
        /// spins take priority over auto-spin.
        /// </summary>
        protected override IEnumerator IdleState()
        {
            while (m_State == SlotState.IdleState)
            {
                if (model.isRespinTrigger)
                {
                    Spin();
                }
                else if(model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
                {
                    // Remaining-spin display: with freeSpins 10 and freeSpinCount 3, this shows 6
                    // when the stored result matches model.spinResult, and 7 otherwise.
                    if (m_CurrentSpinResult != null && m_CurrentSpinResult == model.spinResult)
                    {
                        uiController.SetFreeSpinCount(model.freeSpins.Value - model.freeSpinCount.Value - 1, 0);
                    }
                    else
                    {
                        uiController.SetFreeSpinCount(model.freeSpins.Value - model.freeSpinCount.Value, 0);
                    }

                    if (m_IsFirstStart)
                    {
                        m_IsFirstStart = false;
                        uiController.SetFreeSpinCount(model.freeSpins.Value - model.freeSpinCount.Value - 1, 0);
                    }

                    Spin();

                }
                else if (model.activateAutoSpin.Value)
                {
                    if (CheckCoin())
                    {
                        Spin();
                    }
                    else
                    {
                        // Auto-spin is switched off when coins run short, so the loop does not
                        // keep asking for more coins every frame.
                        MoreCoin();
                        model.activateAutoSpin.Value = false;
                    }
                }

                if (reelController.IsSpin())
                {
                    m_State = SlotState.SpinState;
                }
                yield return null;
            }
        }
        
        protected override IEnumerator SpinState()
        {
            // Resets win visuals and the displayed win to zero before the new result arrives.
            PlaySpinSFX();
            HideInstantWinCoinsText();
            ClearPaylines();
            StopLoopHitSymbolsAndDrawPaylines();
            OnWinSpin(0);
            bool isForceStop = false;
            bool isStop = false;

            while (m_State == SlotState.SpinState)
            {
                // The force-stop handler runs at most once per spin, guarded by isForceStop.
                if (!isForceStop && reelController.IsForceStop())
                {
                    isForceStop = true;
                    OnForceStopHandler();
                }

                if (!reelController.IsSpin())
                {
                    m_State = SlotState.EndSpinState;
                }

                // A spin result that differs from the last processed one triggers StopSpin exactly
                // once. The state leaves only when reelController stops spinning.
                if (!isStop && model.spinResult != null)
                {
                    if (m_CurrentSpinResult == null || m_CurrentSpinResult != model.spinResult)
                    {
                        StopSpin();
                        isStop = true;
                        OnStopHandler();
                    }
                }
                yield return null;
            }
        }
        
        protected override IEnumerator ResultState()
        {
            // Recorded so that IdleState and SpinState can tell this result apart from the next
            // one.
            m_CurrentSpinResult = model.spinResult.Value;
            SpinResult spinData = model.spinResult.Value;

            if (model.isRespinTrigger)
            {
                #region 리스핀
                //이전 리스핀 까지 모두 고정이므로 스팁 없이 리스핀만 진행
                yield return StartCoroutine(RespinCoroutine(spinData));
                
                // Each respin round moves to the next lockingSFX entry: rounds 1, 2 and 3 use
                // indexes 1, 2 and 3, and every later round keeps using 3.
                if(m_LockingRnd < 3)
                {
                    m_LockingRnd ++;
                }

                // Outside free spins, or on the spin that starts them, scatter progress goes to
                // the gauge. During free spins it adds spins through the retrigger path.
                if (!model.isFreeSpin.Value || model.isFreeSpinStart.Value)
                {
                    if (model.freekind.Value >= 3)
                    {
                        //리스핀에서 스캐터 트리거 4개일 때 지연 스캐터 처리
                        yield return StartCoroutine(FreespinGaugeCoroutine());
                    }
                    else if (uiController.scatterCount != model.freekind.Value) //리스핀에서 스캐터 트리거 0~3개일 때 스캐터 연출 처리
                    {
                        // With fewer than three scatters, all matching symbols are highlighted and
                        // the gauge fills to freekind. The update happens only when
                        // uiController.scatterCount differs from freekind.
                        ScatterSymbolsHitEffectAll();
                        yield return new WaitForSeconds(2f);
                        uiController.FillFreespinGauge(model.freekind.Value, true);
                        m_ScatterCount = model.freekind.Value;
                    }
                }
                else                                                                    //프리게임 재트리거 처리 
                {
                    yield return StartCoroutine(FreespinRetriggerCoroutine());          //프리게임 재트리거의 경우에만 턴당 스캐터 SE 사용
                }
                #endregion
            }
            else
            {
                #region 리스핀 시작 or 프리게임 정산
                //리스핀이 끝난 이후 sticky 심볼 해제
                m_LockingRnd = 0;
                // Sticky symbols play release variant 3 for about a third of a second before being
                // removed from the reels and from the list.
                if (ContainsStickySymbols())
                {
                    foreach (var symbol in m_StickySymbols)
                    {
                        symbol.SetState(SymbolState.STICKY, 3);
                    }
                    yield return new WaitForSeconds(0.333f);
                    RemoveAllStickySymbols();
                    m_StickySymbols.Clear();
                }
                
                // winCoinsType 0 counts the total win, and any other value counts the total
                // excluding the not-existing-line win.
                ulong totalWinCoin = ((int)winCoinsType == 0) ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

                //시작 & 마무리
                yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));
                ClearPaylines();

                if (totalWinCoin > 0)
                {
                    //서버가 따다준 코인 따기
                    EarnCoin(model.spinResult.Value.totalWinCoin);
                    yield return new WaitForSeconds(1f);
                }

                if (model.isFreeSpin.Value)
                {
                    #region 프리게임
                    //프리게임 시작 & 재트리거 & 종료
                    yield return StartCoroutine(FreespinCoroutine(spinData));
                    #endregion
                }
                else
                {
                    // The gauge is emptied in base mode when the UI still shows scatters, which
                    // covers the return from a finished free-spin round.
                    if (uiController.scatterCount != 0) //스캐터 갯수 3개 이상 -> 프리게임 트리거 한 상황에서 프리게임 끝났을 때 예외처리 
                    {
                        uiController.FillFreespinGauge(0, false);
                    }
                    m_ScatterCount = 0;

                    // Looping payline display runs only when auto-spin is off, so it does not hold
                    // up the next automatic spin.
                    if (!model.activateAutoSpin.Value)
                    {
                        StartLoopHitSymbolsAndDrawPaylines();
                    }
                }
                #endregion
            }

            //지연 연출
            CalculateReelInfoDelay();
            m_State = SlotState.IdleState;
        }

        protected override IEnumerator RespinCoroutine(SpinResult spinData)
        {
            // Order matters: the respin popup, then the newly locked symbols, then a hit flash
            // over every sticky symbol including older ones.
            yield return StartCoroutine(OpenRespinPopup());

            if (m_CaltadorSlotModel.lockPositionList != null)
            {
                yield return StartCoroutine(ShowStickySymbolsForRespin(m_CaltadorSlotModel.lockPositionList));
            }

            yield return StartCoroutine(StickySymbolHitEffect());
        }

        protected override IEnumerator FreespinCoroutine(SpinResult spinData)
        {
            // Free-spin start animates the gauge before the intro popup and the mode switch. End
            // shows the result popup and returns to normal mode. Any other free spin checks for a
            // retrigger.
            if (model.isFreeSpinStart.Value)
            {
                yield return StartCoroutine(FreespinGaugeCoroutine());
                yield return StartCoroutine(OpenFreeGamePopup());
                SetMode(freespinMode);
            }
            else if (model.isFreeSpinEnd.Value)
            {
                yield return StartCoroutine(OpenFreespinsResultPopup());
                SetMode(normalMode);
                StartLoopHitSymbolsAndDrawPaylines();

                m_IsScatterOn = false;
            }
            else
            {
                yield return StartCoroutine(FreespinRetriggerCoroutine());
            }
        }

        IEnumerator FreespinRetriggerCoroutine()
        {
            // Adds one free spin per symbol with ID 512 on the reels, doubled outside free spins
            // or on the starting spin. For example, 2 such symbols add 2 spins, or 4 when doubled.
            // With none, nothing is shown and there is no wait.
            int scatterCount = GetSymbolCount(512);
            int addCount = scatterCount;
            if (scatterCount > 0)
            {
                ScatterSymbolsHitEffectAll();
                yield return new WaitForSeconds(2f);
                if (!model.isFreeSpin.Value || model.isFreeSpinStart.Value)
                {
                    addCount *= 2;
                }
                uiController.AddFreeSpinCount(addCount, 0);
                yield return new WaitForSeconds(1f);
            }
        }

        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            // Symbol, payLine
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
            {
                yield break;
            }
            // PAYLINES mode uses the hit list that excludes the not-existing line, and any other
            // non-NONE mode uses the full list.
            List<List<int>> data = (hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES) ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;
            if (data != null)
            {
                HitSymbols(data, true);
                DrawPaylinesAll();
                ulong winCoins = 0;
                ulong oriWincoins = 0;
                // multiplyType 0 reports the final win, and any other value reports the win before
                // multiplication (totalOriWinCoin).
                if ((int)multiplyType == 0)
                {
                    winCoins = ((int)winCoinsType == 0) ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    oriWincoins = winCoins;

                    //프리게임 시작 연출을 위해 추가된 부분
                    if (model.isFreeSpin.Value)
                    {
                        winCoins = model.totalFreespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                    }
                    //리스핀 연출을 위해 추가된 부분
                    else if (keepWinCoinWhileRespin && model.isRespin)
                    {
                        winCoins = model.totalRespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                    }
                }
                else
                {
                    winCoins = ((int)winCoinsType == 0) ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
                    oriWincoins = winCoins;

                    //프리게임 시작 연출을 위해 추가된 부분
                    if (model.isFreeSpin.Value)
                    {
                        ulong winCoin = ((int)winCoinsType == 0) ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                        winCoins = (model.totalFreespinWinCoin.Value - winCoin) + winCoins;
                    }
                    //리스핀 연출을 위해 추가된 부분
                    else if (keepWinCoinWhileRespin && model.isRespin)
                    {
                        ulong winCoin = ((int)winCoinsType == 0) ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                        winCoins = (model.totalRespinWinCoin.Value - winCoin) + winCoins;
                    }
                }


                // For a big win, the per-line symbol sequence plays behind the popup. It is
                // stopped when the popup closes and the full hit state is redrawn.
                if (IsBigWin(oriWincoins))
                {
                    yield return new WaitForSeconds(symbolAnimationTime);
                    ResetSymbols(true);
                    Coroutine hitSymbolsAndDrawPaylinesSeq = StartCoroutine(HitSymbolsAndDrawPaylinesSequence(symbolAnimationTime, (hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES), true));
                    yield return StartCoroutine(OpenBigwinPopup(oriWincoins));
                    StopCoroutine(hitSymbolsAndDrawPaylinesSeq);
                    ResetSymbols(true);
                    HitSymbols(data, true);
                    DrawPaylinesAll();
                }

                if (oriWincoins > 0)
                {
                    // Big wins already showed their amount in the popup, so the instant win text
                    // appears only for smaller wins.
                    if (!IsBigWin(oriWincoins))
                    {
                        ShowInstantWinCoins(oriWincoins);
                    }
                    PlayWinAndStopSFXSequence();
                }
                OnWinSpin(oriWincoins);

                //마지막 심볼 애니메이션 연출까지 보여주기 위한 딜레이
                yield return new WaitForSeconds(1.3f);
            }
        }

        protected override IEnumerator PlayWinSFXCoroutine()
        {
            // The stop sound follows the win sound after winSfxDurationTime seconds.
            GameObjectSingleton<SoundManager>.Instance.PlayFX(winSFX.id, winSFX.audioClip, 1f, 1, 0.0f, 0f, 0f, false, 0.3f);
            yield return new WaitForSeconds(winSfxDurationTime);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(winStopSFX.id, winStopSFX.audioClip, 1f, 1, 0.0f, 0f, 0f, false, 0.3f);
        }

        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));

            WinType winType = WinType.BIGWIN;
            // Tier by multiple of total bet. With a bet of 100, coins of 10000 or more give
            // EPIKWIN, 3000 to 9999 give MEGAWIN, and anything lower stays BIGWIN.
            if (coins >= (model.totalBet.Value * 100))
            {
                winType = WinType.EPIKWIN;
            }
            else if (coins >= (model.totalBet.Value * 30) && coins < (model.totalBet.Value * 100))
            {
                winType = WinType.MEGAWIN;
            }

            // BGM is paused for the whole time the win popup is open and resumes only after its
            // close callback.
            GameObjectSingleton<SoundManager>.Instance.PauseBGM();
            bool isDone = false;
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot16_SlotWinPopup>("Slot16_SlotWinPopup", (Slot16_SlotWinPopup a) =>
            {
                a.Init(coins, winType, () => { isDone = true; });
            });

            while (!isDone)
            {
                yield return null;
            }
            GameObjectSingleton<SoundManager>.Instance.ResumeBGM();
        }

        public override IEnumerator OpenFreeGamePopup()
        {
            bool isDone = false;
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot16_FreespinsPopup>("Slot16_FreespinsPopup", (Slot16_FreespinsPopup a) =>
            {
                a.Init(model.freeSpins.Value, FreePopupType.INTRO, Constants.SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, (closeType) => { isDone = true; });
            });
            while (!isDone)
            {
                yield return null;
            }

            PlayFreespinBGM();
            uiController.SetActiveGroupHoney(false);

            yield return new WaitForSeconds(0.5f);
        }

        public override IEnumerator OpenFreespinsResultPopup()
        {
            bool isDone = false;
            // A round that won coins shows the total in a CONGRATULATION popup. A round with no
            // coins shows COMPLETED without an amount.
            if (model.totalFreespinWinCoin.Value > 0)
            {
                GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot16_FreespinsPopup>("Slot16_FreespinsPopup", (Slot16_FreespinsPopup a) =>
                {
                    a.Init(model.totalFreespinWinCoin.Value, FreePopupType.CONGRATULATION, Constants.SLOT_FREESPINSRESULT_POPUP_AUTOCLOSE_TIME, (closeType) => { isDone = true; });
                });
            }
            else
            {
                GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot16_FreespinsPopup>("Slot16_FreespinsPopup", (Slot16_FreespinsPopup a) =>
                {
                    a.Init(FreePopupType.COMPLETED, Constants.SLOT_FREESPINSRESULT_POPUP_AUTOCLOSE_TIME, (closeType) => { isDone = true; });
                });
            }
            while (!isDone)
            {
                yield return null;
            }

            // After the popup closes, every symbol that the reel's Slot16_VerticalSpin flags
            // through CheckBonusSymbol is replaced by symbol ID 32768 before normal play resumes.
            for (int i = 0; i < reelController.GetCount(); i++)
            {
                Reel reel = reelController.GetReel(i);
                Slot16_VerticalSpin spin = reel.spin as Slot16_VerticalSpin;

                for (int j = 0; j < reel.SymbolListCount; j++)
                {
                    Symbol symbol = reel.GetSymbol(j, false);
                    if(spin.CheckBonusSymbol(symbol))
                    {
                        reel.SetSymbol(j, 32768);
                    }
                }
            }
            uiController.ReturnFreespinGauge();

            uiController.SetActiveGroupHoney(true);

            PlayNormalBGM();
            yield return new WaitForSeconds(0.5f);
        }

        private void LoadLastSymbols(List<int> lastSymbols)
        {
            for (int i = 0; i < reelController.GetCount(); i++)
            {
                Reel reel = reelController.GetReel(i);
                int symId = i;

                for (int j = reel.SymbolListCount - 1; j >= 0; j--)
                {

                    Symbol symbol = reel.SetSymbol(j, lastSymbols[symId] < 0 ? 32768 : lastSymbols[symId]);
                    symbol.SetState(SymbolState.NOT_APPEAR, 0);

                    symbol.transform.SetAsLastSibling();

                    symId += 5;
                }
            }
        }

        /// <summary>
        /// The outer index of lockPositionList is the reel, and each inner list holds that reel's
        /// symbol positions. Each newly locked position takes 0.12 s, so locking five new positions
        /// takes 0.6 s.
        /// </summary>
        IEnumerator ShowStickySymbolsForRespin(List<List<int>> lockPositionList)
        {
            // Row = 5, Col = i
            for (int i = 0; i < lockPositionList.Count; i++)
            {
                List<int> posList = lockPositionList[i];
                for (int j = 0; j < posList.Count; j++)
                {
                    // The underlying symbol is hidden even when its position is already sticky, so
                    // only the sticky overlay is visible there.
                    reelController.GetReel(i).GetSymbol(posList[j], false).SetState(SymbolState.NOT_APPEAR, 0);
                    if (reelController.GetReel(i).IsStickySymbol(posList[j]))
                    {
                        continue;
                    }
                    var stickySymbol = reelController.GetReel(i).AddStickySymbol(posList[j]);
                    stickySymbol.SetState(SymbolState.STICKY, 0);
                    // Plays the current round's lock sound for each newly added position.
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(lockingSFX[m_LockingRnd].id, lockingSFX[m_LockingRnd].audioClip, 1, 1, 0.0f, 0f, 0f, false, 0.3f);
                    m_StickySymbols.Add(stickySymbol);
                    yield return new WaitForSeconds(0.12f);
                }
            }
        }

        IEnumerator IntroAnimation()
        {
            bool isDone = false;
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot16_IntroPopup>("Slot16_IntroPopup", (Slot16_IntroPopup a) =>
            {
                a.Init(() => isDone = true);
            });

            while (!isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Every sticky symbol plays STICKY variant 2 for half a second, then settles on variant 1.
        /// </summary>
        IEnumerator StickySymbolHitEffect()
        {
            foreach (var symbol in m_StickySymbols)
            {
                symbol.SetState(SymbolState.STICKY, 2);
            }
            yield return new WaitForSeconds(0.5f);
            foreach (var symbol in m_StickySymbols)
            {
                symbol.SetState(SymbolState.STICKY, 1);
            }
        }

        IEnumerator FreespinGaugeCoroutine()
        {
            // freekind 3 gives 7 spins, 4 gives 9, and 5 gives 11.
            int freeCount = 7 + (model.freekind.Value - 3) * 2;
            int newScatterCount = model.freekind.Value - m_ScatterCount;

            //기본 게임 -> 프리게임 시작 조건으로 턴이 넘어왔을 때 예외처리
            if (model.isFreeSpinStart.Value && (model.freekind.Value == 0))
            {
                int scatterCount = GetSymbolCount(512);
                freeCount = 7 + (scatterCount - 3) * 2;
                newScatterCount = scatterCount - m_ScatterCount;
            }

            if (!m_IsScatterOn)
            {
                // The first unlock highlights just enough symbols to reach three, then any extra.
                // For example, with m_ScatterCount 1 and freekind 4, two symbols are highlighted
                // and the unlock shows 7, then one more is highlighted and the count becomes 9.
                int nextScatterCount = 3 /*3개 트리거*/ - m_ScatterCount; //최초 프리게임 시작 스캐터 갯수
                int nextScatterCount2 = newScatterCount - nextScatterCount;

                ScatterSymbolsHitEffect(nextScatterCount);
                yield return new WaitForSeconds(2f);

                yield return StartCoroutine(FreespinUnitAppearAnimation(7));

                if (nextScatterCount2 > 0)
                {
                    ScatterSymbolsHitEffect(nextScatterCount2);
                    yield return new WaitForSeconds(2f);
                    uiController.SetFreeSpinCount(freeCount, 0);
                    yield return new WaitForSeconds(1f);
                }
            }
            else
            {
                yield return StartCoroutine(FreespinRetriggerCoroutine());
            }
            
            // Records the shown gauge level so the next call animates only new items.
            m_ScatterCount = model.freekind.Value;
        }

        /// <summary>
        /// Takes about 4.7 s in total: the unlock animation, the remaining-count unit appearing,
        /// then the count shown. It sets m_IsScatterOn so later triggers count as retriggers.
        /// </summary>
        IEnumerator FreespinUnitAppearAnimation(int freeCount)
        {
            uiController.UnlockingFreespinGauge();
            yield return new WaitForSeconds(2.2f);
            uiController.UnlockedFreespinGauge();
            uiController.SetActiveFreeRemainingUnit(true, true);

            yield return new WaitForSeconds(1.5f);

            uiController.SetFreeSpinCount(freeCount, 1);
            yield return new WaitForSeconds(1.0f);

            m_IsScatterOn = true;
        }

        /// <summary>
        /// Each reel's start and stop delay comes from the previous reel's spin length. For
        /// example, 20 spin symbols at 0.05 s each give the next reel a 1.0 s delay. Reel 0's
        /// delays are never changed here.
        /// </summary>
        private void CalculateReelInfoDelay()
        {
            // 현재 slot16에서 2/3 번 릴의 심볼 갯수가 다르기 때문에 코드 추가
            for (int i = 0; i < m_ReelController.GetCount() - 1; i++)
            {
                Slot16_VerticalSpin spin = m_ReelController.GetReel(i).spin as Slot16_VerticalSpin;
                m_ReelController.GetReelInfo(i + 1).startDelay = spin.SpinSymbolCount * reelStartDelayPerSymbol;
                m_ReelController.GetReelInfo(i + 1).stopDelay = spin.SpinSymbolCount * reelStopDelayPerSymbol;

            }
        }

        /// <summary>
        /// Counts every position in each reel's symbol list, not only one row.
        /// </summary>
        private int GetSymbolCount(int symbolID)
        {
            int symbolCount = 0;
            for (int i = 0; i < reelController.GetCount(); i++)
            {
                Reel reel = reelController.GetReel(i);
                for (int j = 0; j < reel.SymbolListCount; j++)
                {
                    Symbol symbol = reel.GetSymbol(j, false);
                    if (symbol.ID == symbolID)
                    {
                        symbolCount++;
                    }
                }
            }

            return symbolCount;
        }

        /// <summary>
        /// Walks the reels left to right, asking each reel to highlight up to the remaining number.
        /// It stops once the total reaches count, so a count of 0 still calls the first reel.
        /// </summary>
        private void ScatterSymbolsHitEffect(int count)
        {
            int hitCount = 0;
            int remainCount = count;

            for (int i = 0; i < reelController.GetCount(); i++)
            {
                Reel reel = reelController.GetReel(i);
                Slot16_VerticalSpin spin = reel.spin as Slot16_VerticalSpin;
                int hit = spin.ScatterSymbolHitEffect(remainCount);

                hitCount += hit;
                remainCount -= hit;

                if (hitCount >= count)
                {
                    break;
                }
            }
        }


        private void ScatterSymbolsHitEffectAll()
        {
            for (int i = 0; i < reelController.GetCount(); i++)
            {
                Reel reel = reelController.GetReel(i);
                Slot16_VerticalSpin spin = reel.spin as Slot16_VerticalSpin;
                spin.ScatterSymbolHitEffectAll();
            }
        }

        protected override void OnClickPayTable()
        {
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot16_PayTable>("Slot16_PayTable", (Slot16_PayTable a) => a.Init());
        }

        /// <summary>
        /// Returns true at 10 or more sticky symbols in the base game or on the free-spin start
        /// spin. Otherwise it needs 14 or more, so 12 sticky symbols mid free spins give false.
        /// </summary>
        public bool IsHighlightSymbol()
        {
            if ((!model.isFreeSpin.Value || (model.isFreeSpin.Value && model.isFreeSpinStart.Value)) && m_StickySymbols.Count >= 10)
            {
                return true;
            }
            else if (m_StickySymbols.Count >= 14)
            {
                return true;
            }
            return false;
        }
    }
}
