/*
 * Runs one slot machine's game flow on top of SlotMachine. It registers this machine's popups on
 * enter, then runs the EnterState, IdleState, SpinState and ResultState coroutines, and each of
 * these hands control on by setting m_State. When the reels are told to stop, OnStopHandler parses
 * the result's extras list into BonusInfo during normal play, or into FreeBonusInfo during free
 * spins (m_IsFreeSpin, kept by OnChangeMode, picks which). ResultState then uses those values for
 * the bonus panels, win display, minigame and free-spin transitions and clears them at its end.
 * Sticky symbols added during free spins are tracked in m_StickySymbols until the free-spin end
 * branch removes them, and stop sounds are picked by counting symbol IDs in the spin result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALNEDOR;
using JALNEDOR.Sound;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using DG.Tweening;

namespace Caltador.Slot.Slot15
{
    public class Slot15 : SlotMachine
    {
        [Separator("Slot15")]
        public SFXAudioClipInfo cabinetSFX;
        /// <summary>
        /// Stop sounds chosen by PlayStopSFX and PlayStopSFXAtOnce: wildStopSFX when symbol 4096,
        /// 8192 or 16384 is present, else scatterStopSFX for 2048, else bonusStopSFX for 1024.
        /// </summary>
        public SFXAudioClipInfo scatterStopSFX;
        public SFXAudioClipInfo bonusStopSFX;
        public SFXAudioClipInfo wildStopSFX;
        public SFXAudioClipInfo wildChangeSFX;
        /// <summary>
        /// Played in HitSymbolsAndDrawPaylinesCoroutine when a free-spin win with multiplier above
        /// 1 switches from the divided amount to the full amount.
        /// </summary>
        public SFXAudioClipInfo coinMultiSFX;

        [Space]
        public Slot15_BonusPanel bonusPanel;
        public Slot15_FreeBonusPanel freeBonusPanel;

        [SerializeField] private Slot15_FreeSpinLCD m_FreeSpinLCD;
        [SerializeField] private Slot15_InstantWinCoinHUD m_InstantWinCoinHUD;

        /// <summary>
        /// Result of an 'as' cast of model, so it is null if the model is another type; EnterState
        /// reads betCoin and bonusCount from it.
        /// </summary>
        private CaltadorSlotModel m_CaltadorSlotModel;

        /// <summary>
        /// Both are filled by ParseBonusData when the reels are told to stop, read during
        /// ResultState and cleared at the end of ResultState, so they hold only the current spin's
        /// values.
        /// </summary>
        private BonusInfo m_BonusInfo = new BonusInfo();
        private FreeBonusInfo m_FreeBonusInfo = new FreeBonusInfo();

        /// <summary>
        /// Created in OnSlotMachineEnter, grown by ShowStickySymbol and emptied only in the
        /// free-spin end branch, so stickies carry over from one free spin to the next.
        /// </summary>
        private List<Symbol> m_StickySymbols;

        /// <summary>
        /// Set on every StopSpin call; OnReelSlowdownStartHandler reads it to choose between
        /// per-reel stop sounds and one combined sound.
        /// </summary>
        private bool m_IsForceStop;
        /// <summary>
        /// Set by PlayStopSFXAtOnce so a force-stopped spin plays its combined stop sound once
        /// rather than once per reel; ResultState resets it.
        /// </summary>
        private bool m_IsForceStopSnd;
        /// <summary>
        /// Mirrors the last mode passed to OnChangeMode and decides which info object
        /// ParseBonusData fills.
        /// </summary>
        private bool m_IsFreeSpin;

        /// <summary>
        /// Set true on enter and when free spins end, and false by FreespinCoroutine on free spins
        /// that neither start nor end the round.
        /// </summary>
        public bool IsWildOn { get; set; }
        /// <summary>
        /// Recomputed for each result in HitSymbolsAndDrawPaylinesCoroutine: true only on free
        /// spins after the first one.
        /// </summary>
        public bool IsWildHitOn { get; set; }

        /// <summary>
        /// Normal-play values from the spin extras; pay and boxSequence are filled only when the
        /// extras list has exactly 30 entries.
        /// </summary>
        public class BonusInfo
        {
            public int bonusCount;
            public long betCoin;
            public long pay;
            
            public bool isMinigame;
            public List<long> boxSequence = new List<long>();

            /// <summary>
            /// The list is emptied, not replaced, so the same instance is reused across spins.
            /// </summary>
            public void Clear()
            {
                bonusCount = 0;
                betCoin = 0;
                pay = 0;

                boxSequence.Clear();
                
                isMinigame = false;
            }
        }

        /// <summary>
        /// Free-spin values from the spin extras; a multiplier of 0 is shown on the panel as 1.
        /// </summary>
        public class FreeBonusInfo
        {
            public int multiplier;
            public int gaugeMulti;
            public int gaugeFreecount;
            public int addFreecount;

            public void Clear()
            {
                multiplier = 0;
                gaugeMulti = 0;
                gaugeFreecount = 0;
                addFreecount = 0;   
            }
        }

        /// <summary>
        /// Caches the model cast and the sticky list, then registers popup cache entries under
        /// names that OpenCachedPopup and OnSlotMachineExit must match exactly.
        /// </summary>
        protected override void OnSlotMachineEnter()
        {
            m_CaltadorSlotModel = model as CaltadorSlotModel;
            m_StickySymbols = new List<Symbol>();

            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot15_IntroPopup>("Slot15_IntroPopup", PopupOptions.New(model.assetBundleName, "Slot15_IntroPopup", string.Empty, 0.5f));
            
            // Top and bottom UI start hidden on non-pad devices; EnterState fades them back in
            // over 1 second.
            if(!Constants.IS_PAD)
            {
                slotUiHandler.OnTopUiActive(false);
                slotUiHandler.OnBottomUiActive(false);
            }
            
            base.OnSlotMachineEnter();

            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot15_Minigame>("Slot15_Minigame", PopupOptions.New(model.assetBundleName, "Slot15_Minigame", string.Empty, 0f));
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot15_MinigameIntroPopup>("Slot15_MinigameIntroPopup", PopupOptions.New(model.assetBundleName, "Slot15_MinigameIntroPopup", string.Empty, 0f));
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot15_MinigameWinPopup>("Slot15_MinigameWinPopup", PopupOptions.New(model.assetBundleName, "Slot15_MinigameWinPopup", string.Empty, 0.75f));
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot15_FreespinsPopup>("Slot15_FreespinsPopup", PopupOptions.New(model.assetBundleName, "Slot15_FreespinsPopup", string.Empty, 0.75f));
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot15_SlotWinPopup>("Slot15_SlotWinPopup", PopupOptions.New(model.assetBundleName, "Slot15_SlotWinPopup", string.Empty, 0.75f));
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot15_PayTable>("Slot15_PayTable", PopupOptions.New(model.assetBundleName, "Slot15_PayTable", string.Empty, 0.75f));

            // Prepares the free-spin count display used by SetFreespins.
            m_FreeSpinLCD.Init();
        }

        /// <summary>
        /// Removes the same seven popup cache keys registered on enter; a key added there needs a
        /// matching removal here.
        /// </summary>
        protected override void OnSlotMachineExit()
        {
            base.OnSlotMachineExit();

            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot15_IntroPopup");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot15_Minigame");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot15_MinigameIntroPopup");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot15_MinigameWinPopup");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot15_FreespinsPopup");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot15_SlotWinPopup");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot15_PayTable");
        }

        protected override void OnChangeMode(string mode)
        {
            // A mode string that matches neither name leaves m_IsFreeSpin unchanged.
            if (string.Equals(mode, normalMode))
            {
                m_IsFreeSpin = false;
            }
            else if (string.Equals(mode, freespinMode))
            {
                m_IsFreeSpin = true;
            }
        }

        /// <summary>
        /// Moves the reels to local X 0 over 1 second, the same position FreespinCoroutine uses at
        /// free-spin start; the end branch moves them back to -0.6.
        /// </summary>
        protected override void HandlingReentryFreespins()
        {
            base.HandlingReentryFreespins();
            reelController.transform.DOLocalMoveX(0, 1);
        }

        /// <summary>
        /// Waits for the intro popup to report it is done, shows the machine, holds the reels in
        /// ETC_1 for 2 seconds, then switches them to NORMAL and hands over to IdleState.
        /// </summary>
        protected override IEnumerator EnterState()
        {
            yield return StartCoroutine(IntroAnimation());
            bonusPanel.SetFadeUI(false);
            // Shows the stored bet and bonus count from the model before any spin result exists.
            bonusPanel.RefreshValues(m_CaltadorSlotModel.betCoin, m_CaltadorSlotModel.bonusCount);

            IsWildOn = true;
            
            if(!Constants.IS_PAD)
            {
                slotUiHandler.OnTopUiActive(true, 1.0f);
                slotUiHandler.OnBottomUiActive(true, 1.0f);
            }

            reelController.SetSymbolsStateOnAllReels(SymbolState.ETC_1, false);

            // A session resumed inside free spins shows the free bonus panel instead of the normal
            // bonus panel.
            if (!model.isFreeSpin.Value)
            {
                bonusPanel.SetActiveLayout(true);
                bonusPanel.SetFadeUI(true, 1.0f);
            }
            else
            {
                bonusPanel.SetActiveLayout(false);
                freeBonusPanel.SetActiveLayout(true, false);
            }
            
            GameObjectSingleton<SoundManager>.Instance.PlayFX(cabinetSFX.id, cabinetSFX.audioClip, 1.0f, 1, 0, 0, 0, false, 0.3f);
            yield return new WaitForSeconds(2f);
            reelController.SetSymbolsStateOnAllReels(SymbolState.NORMAL, false);

            if (!model.isFreeSpin.Value)
            {
                PlayNormalBGM();
            }
            else
            {
                PlayFreespinBGM();
                // Runs after the free-spin BGM starts so the panels show the resumed round's
                // multiplier and free count before the first idle frame.
                yield return StartCoroutine(ReentryFreeBonusPanelCoroutine()); // 리엔트리 프리스핀인 경우 프리 보너스 패널 갱신
            }
            m_State = SlotState.IdleState;
        }

        /// <summary>
        /// Rebuilds the free bonus panel from model.enterExtras. ParseBonusData fills FreeBonusInfo
        /// here only when m_IsFreeSpin has already been set through OnChangeMode. Symbols with ID
        /// 8192 go to the multiplier update and 4096 to the free-count update.
        /// </summary>
        private IEnumerator ReentryFreeBonusPanelCoroutine()
        {
            ParseBonusData(model.enterExtras);
            yield return StartCoroutine(freeBonusPanel.UpdatePanel(FreeBonusType.Multiplier, m_FreeBonusInfo.multiplier > 0 ? m_FreeBonusInfo.multiplier : 1, 
                m_FreeBonusInfo.gaugeMulti, GetSymbolList(8192)));
            
            yield return StartCoroutine(freeBonusPanel.UpdatePanel(FreeBonusType.Freecount, m_FreeBonusInfo.addFreecount, 
                m_FreeBonusInfo.gaugeFreecount, GetSymbolList(4096)));
        }

        /// <summary>
        /// Polls each frame until the intro popup's Init callback sets isDone; if the callback
        /// never fires, EnterState never proceeds.
        /// </summary>
        private IEnumerator IntroAnimation()
        {
            bool isDone = false;
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot15_IntroPopup>("Slot15_IntroPopup", (a) =>
            {
                a.Init(() => { isDone = true; });
            });

            while (isDone == false)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Checked once per frame while in IdleState. Ongoing free spins take priority over auto
        /// spin, and the switch to SpinState is driven by the reels actually spinning, so a spin
        /// started from any source is picked up.
        /// </summary>
        protected override IEnumerator IdleState()
        {
            while (m_State == SlotState.IdleState)
            {
                if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
                {
                    // Shows the spins left after the one about to start: with freeSpins 10 and
                    // freeSpinCount 3 the display reads 10 - 3 - 1 = 6.
                    yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value - model.freeSpinCount.Value - 1, false));
                    Spin();
                }
                else if (model.activateAutoSpin.Value)
                {
                    if(CheckCoin())
                    {
                        Spin();
                    }
                    else
                    {
                        MoreCoin();
                        // Auto spin is turned off so the next idle frame does not call MoreCoin
                        // again.
                        model.activateAutoSpin.Value = false;
                    }
                }

                if(reelController.IsSpin())
                {
                    m_State = SlotState.SpinState;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Stops the looping win display started by ResultState before the base class starts the
        /// reels.
        /// </summary>
        public override void Spin()
        {
            StopLoopHitSymbolsAndDrawPaylines();
            base.Spin();
        }

        /// <summary>
        /// Clears the previous spin's win text, paylines and shown win, returns stickies to their
        /// spin state, then polls each frame for a force stop, for the result's arrival and for the
        /// reels halting.
        /// </summary>
        protected override IEnumerator SpinState()
        {
            PlaySpinSFX();
            HideInstantWinCoinsText();
            ClearPaylines();
            OnWinSpin(0);
            ResetStickySymbols();

            bool isForceStop = false;
            bool isStop = false;
            
            while (m_State == SlotState.SpinState)
            {
                // isForceStop keeps OnForceStopHandler to one call per spin even though the reel
                // controller keeps reporting the force stop.
                if(!isForceStop)
                {
                    if(reelController.IsForceStop())
                    {
                        isForceStop = true;
                        OnForceStopHandler();
                    }
                }

                // When the reels halt, SlotState.EndSpinState ends this loop after the current
                // frame.
                if(!reelController.IsSpin())
                {
                    m_State = SlotState.EndSpinState;
                }

                // A result counts as new only when it differs from m_CurrentSpinResult, which
                // ResultState sets; this keeps the previous spin's result from stopping the reels
                // early. isStop keeps StopSpin to one call per spin.
                if(!isStop)
                {
                    if(model.spinResult != null)
                    {
                        if(!m_CurrentSpinResult.HasValue || m_CurrentSpinResult.Value != model.spinResult.Value)
                        {
                            StopSpin();
                            isStop = true;
                            OnStopHandler();
                        }
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Parsing at stop time lets the bonus panel show the new bet coin while the reels are
        /// still slowing down.
        /// </summary>
        protected override void OnStopHandler()
        {
            base.OnStopHandler();
            ParseBonusData(model.spinResult.Value.extras);
            bonusPanel.UpdateBetCoin(m_BonusInfo.betCoin, true);
        }

        /// <summary>
        /// Reads fixed positions in the extras list. In free spins: 18 multiplier, 19 added free
        /// count, 20 multiplier gauge, 21 free-count gauge. In normal play: 16 bonus count, 17 bet
        /// coin, and with 30 entries also 28 pay, 22 box count and the boxes from 23 on.
        /// </summary>
        private void ParseBonusData(List<long> extras)
        {
            if(extras == null) return;

            if(m_IsFreeSpin)
            {
                m_FreeBonusInfo.multiplier = (int)extras[18];
                m_FreeBonusInfo.gaugeMulti = (int)extras[20];
                m_FreeBonusInfo.gaugeFreecount = (int)extras[21];
                m_FreeBonusInfo.addFreecount = (int)extras[19];  
            }
            else
            {
                m_BonusInfo.bonusCount = (int)extras[16];
                m_BonusInfo.betCoin = extras[17];
                
                // With extras[22] = 3, the boxes are read from positions 23, 24 and 25 in that
                // order.
                if(extras.Count == 30)
                {
                    m_BonusInfo.pay = extras[28];
                    m_BonusInfo.boxSequence.Clear();
                    
                    for(int i = 0; i < extras[22]; ++i)
                    {
                        m_BonusInfo.boxSequence.Add((int)extras[23 + i]);
                    }
                    
                    // The minigame runs only when there is both a positive pay and at least one
                    // box.
                    m_BonusInfo.isMinigame = m_BonusInfo.pay > 0 && m_BonusInfo.boxSequence.Count > 0;
                }
            }
        }

        /// <summary>
        /// Records the shown result, then plays in order: bonus panel update, stickies in free
        /// spins, win lines, multiply and bucks steps, coin credit, minigame, free-spin transition
        /// and respin or mode change, and finally clears the parsed bonus data and returns to
        /// IdleState.
        /// </summary>
        protected override IEnumerator ResultState()
        {
            m_IsForceStopSnd = false;
            // Marks this result as shown so SpinState's new-result check waits for the next one.
            m_CurrentSpinResult = model.spinResult;
            
            SpinResult spinData = model.spinResult.Value;

            yield return StartCoroutine(UpdateBonusPanelCoroutine());

            if(m_IsFreeSpin) 
            {
                yield return StartCoroutine(ShowStickySymbol());
            }

            yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));
            yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));
            yield return StartCoroutine(BucksCoroutine(spinData));

            // The credit check uses the same win-total choice as the win display: all lines or
            // only existing lines, per winCoinsType.
            var totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

            if(totalWinCoin > 0)
            {
                EarnCoin(model.spinResult.Value.totalWinCoin);
                yield return new WaitForSeconds(1.0f);
            }

            ClearPaylines();

            // The minigame is tied to normal play; during free spins m_BonusInfo is not filled by
            // ParseBonusData.
            if(!m_IsFreeSpin && m_BonusInfo.isMinigame) // 미니게임
            {
                yield return StartCoroutine(MinigameCoroutine());
            }

            if (model.isFreeSpin.Value) // 프리스핀
            {
                yield return StartCoroutine(FreespinCoroutine(spinData));
            }

            // A respin skips the mode switch and looping win display; otherwise the mode stays
            // freespin only while the round has not ended.
            if (model.isRespinTrigger) // 리스핀
            {
                yield return StartCoroutine(RespinCoroutine(spinData));
            }
            else
            {
                if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
                {
                    SetMode(freespinMode);
                }
                else
                {
                    SetMode(normalMode);
                }

                // The looping win display restarts only without auto spin, and after a free-spin
                // end only when the saved pre-free-spin symbols were not reloaded.
                if (!model.isFreeSpin.Value || (model.isFreeSpin.Value && model.isFreeSpinEnd.Value && !saveBeforeFreespinSymbols))
                {
                    if(!model.activateAutoSpin.Value)
                    {
                        StartLoopHitSymbolsAndDrawPaylines();
                    }
                }
            }

            m_BonusInfo.Clear();
            m_FreeBonusInfo.Clear();
            
            m_State = SlotState.IdleState;
        }

        /// <summary>
        /// Showing the display waits 1.5 seconds only when it was hidden; hiding waits 0.5 seconds;
        /// an animated count adds 1 second, while a plain count is set at once.
        /// </summary>
        private IEnumerator SetFreespins(bool isOn, int freeCount, bool isAnim = false)
        {
            if(isOn)
            {
                if (m_FreeSpinLCD.IsShow == false)
                {
                    m_FreeSpinLCD.Show(true, false); 
                    yield return new WaitForSeconds(1.5f);
                }
            }
            else
            {
                m_FreeSpinLCD.Show(false, false); 
                yield return new WaitForSeconds(0.5f);
            }

            if (isAnim == true)
            {
                m_FreeSpinLCD.SetFreeSpinCount(freeCount, true);
                yield return new WaitForSeconds(1.0f); 
            }
            else
            {
                m_FreeSpinLCD.SetFreeSpinCount(freeCount, false);
            }
        }

        /// <summary>
        /// Puts every tracked sticky symbol into STICKY state with argument 1 at each spin start;
        /// the free-spin end uses argument 2 just before removing them.
        /// </summary>
        private void ResetStickySymbols()
        {
            foreach(var sym in m_StickySymbols)
            {
                sym.SetState(SymbolState.STICKY, 1);
            }
        }

        protected override void PlaySpinSFX()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayFX(spinSFX.id, spinSFX.audioClip, 0.1f, 1, 0, 0, 0, false, 0.3f);
        }

        /// <summary>
        /// Marks every symbol flagged extra in the visible rows with HIT, scanning each reel from
        /// row reelRow - 1 down to 0, and waits extraSymbolAnimationTime once if any was found.
        /// </summary>
        private IEnumerator ShowBonusSymbols()
        {
            bool isBonus = false;
            
            for (int i = 0; i < reelController.GetCount(); i++)
            {
                Reel reel = reelController.GetReel(i);

                for (int j = model.reelRow - 1; j >= 0; j--)
                {
                    Symbol symbol = reel.GetSymbol(j);

                    if (symbol.extra)
                    {
                        isBonus = true;
                        symbol.SetState(SymbolState.HIT);
                    }
                }
            }
            
            if(isBonus)
            {
                PlayExtraSFX();
                yield return new WaitForSeconds(extraSymbolAnimationTime);
            }
        }

        protected override void PlayExtraSFX()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayFX(extraSFX.id, extraSFX.audioClip, 1f, 1, 1.3f, 0, 0, false, 0.3f);
        }

        /// <summary>
        /// In normal play and on the first free spin this shows bonus symbols and the bonus count;
        /// on later free spins it updates the free panel instead, and on a retrigger it also
        /// animates the new spins-left count.
        /// </summary>
        private IEnumerator UpdateBonusPanelCoroutine()
        {
            if(!model.isFreeSpin.Value || (model.isFreeSpin.Value && model.isFreeSpinStart.Value) )
            {
                yield return StartCoroutine(ShowBonusSymbols());
                yield return StartCoroutine(bonusPanel.UpdateBonusCount(m_BonusInfo.bonusCount));
            }
            else
            {
                yield return StartCoroutine(freeBonusPanel.UpdatePanel(FreeBonusType.Multiplier, m_FreeBonusInfo.multiplier > 0 ? m_FreeBonusInfo.multiplier : 1, 
                    m_FreeBonusInfo.gaugeMulti, GetSymbolList(8192)));
                
                yield return StartCoroutine(freeBonusPanel.UpdatePanel(FreeBonusType.Freecount, m_FreeBonusInfo.addFreecount, 
                    m_FreeBonusInfo.gaugeFreecount, GetSymbolList(4096)));

                if (model.isExtraFreeSpinStart.Value)
                {
                    yield return new WaitForSeconds(0.5f);
                    // Unlike IdleState, this count does not subtract 1: freeSpins 15 with
                    // freeSpinCount 4 shows 11.
                    yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value - model.freeSpinCount.Value, true));
                }
            }
        }

        /// <summary>
        /// Collects every symbol object with the given ID across all reels, walking SymbolListCount
        /// slots rather than only the active rows.
        /// </summary>
        private List<Symbol> GetSymbolList(int symbolID)
        {
            List<Symbol> symbolList = new List<Symbol>();

            for(int i = 0; i < reelController.GetCount(); ++i)
            {
                var _reel = reelController.GetReel(i);

                for(int j = 0; j < _reel.SymbolListCount; ++j)
                {
                    var symbol = _reel.GetSymbol(j);
                    if(symbol.ID == symbolID)
                    {
                        symbolList.Add(symbol);
                    }
                }
            }
            return symbolList;
        }

        /// <summary>
        /// Reads the first 15 extras as a per-cell sticky flag grid, turns each newly flagged cell
        /// into symbol 0x4000 with a sticky object in front of it, and waits 1.5 seconds with a
        /// sound if any sticky was added.
        /// </summary>
        private IEnumerator ShowStickySymbol()
        {
            if(model.spinResult.Value.extras == null) yield break;

            bool isSticky = false;

            for (int i = 0; i < reelController.GetCount(); ++i)
            {
                Reel reel = reelController.GetReel(i);

                for (int j = 0; j < reel.activeSymbolCount; ++j)
                {
                    // Rows are read in reverse: on reel 1, row j = 0 gives reverseI 2 and reads
                    // extras[1 + 2 * 5] = extras[11], while row j = 2 reads extras[1].
                    int reverseI = Mathf.Abs(j - 2);

                    if (model.spinResult.Value.extras[i + (reverseI * 5)] > 0) // sticky wild symbol
                    {
                        // A cell that already holds a sticky is skipped, so repeat flags on later
                        // spins add no duplicate objects.
                        if (reel.IsStickySymbol(j) == false)
                        {
                            isSticky = true;

                            reel.SetSymbol(j, 0x4000); 

                            var symbol = reel.AddStickySymbol(j, 0x4000, true); // add sticky symbol object

                            // The sticky object is moved 5 units lower on Z, placing it in front
                            // of the reel symbol at that cell.
                            symbol.transform.localPosition = new Vector3(symbol.transform.localPosition.x, symbol.transform.localPosition.y, symbol.transform.localPosition.z - 5);

                            m_StickySymbols.Add(symbol);
                        }
                    }
                    else if (reel.GetSymbol(j).ID == 2048)
                    {
                        // An unflagged cell showing symbol 2048 is replaced by a random power of
                        // two from 1 to 512, since Random.Range with ints excludes its upper
                        // bound.
                        reel.SetSymbol(j, (int)Mathf.Pow(2f, Random.Range(0, 10)));
                    }
                }
            }

            if (isSticky)
            {
                PlayStickySFX();
                yield return new WaitForSeconds(1.5f);
            }
        }

        /// <summary>
        /// Highlights winning symbols and paylines, then shows the win either through the big win
        /// popup or through the instant win text, which on multiplied free spins first shows the
        /// win before the multiplier.
        /// </summary>
        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            // With NONE nothing is highlighted or shown, and ResultState goes straight to the
            // multiply step.
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE) 
                yield break;

            // PAYLINES restricts highlighting to reels on existing lines; the other type uses all
            // hit reels.
            var reelIndexListWithType = (hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES) ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;
            
            // False on normal spins and on the spin that starts free spins.
            if(model.isFreeSpin.Value == true && model.isFreeSpinStart.Value == false) // 연속 프리스핀에 wild 이팩트 표시 할 수 있게
            {
                IsWildHitOn = true;
            }
            else
            {
                IsWildHitOn = false;
            }

            if (reelIndexListWithType != null)
            {
                HitSymbols(reelIndexListWithType);
                DrawPaylinesAll();

                ulong winCoins = 0;
                ulong oriWinCoins = 0;

                // oriWinCoins is fixed to this spin's own win, final or before multiplication
                // depending on multiplyType, and it alone drives the big win check and the shown
                // amounts below.
                if (multiplyType == ResultMultiplyAnimationType.NONE)
                {
                    winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    oriWinCoins = winCoins;
                    
                    if (model.isFreeSpin.Value)
                    {
                        winCoins = model.totalFreespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                    }
                    else if (keepWinCoinWhileRespin && model.isRespin)
                    {
                        winCoins = model.totalRespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                    }
                }
                else
                {
                    winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
                    oriWinCoins = winCoins;
                    
                    if (model.isFreeSpin.Value)
                    {
                        var _winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                        winCoins = model.totalFreespinWinCoin.Value - _winCoins + winCoins;
                    }
                    else if (keepWinCoinWhileRespin && model.isRespin)
                    {
                        var _winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                        winCoins = model.totalRespinWinCoin.Value - _winCoins + winCoins;
                    }
                }

                // IsBigWin from the base class decides between the popup path and the instant win
                // text.
                if (IsBigWin(oriWinCoins))
                {
                    yield return new WaitForSeconds(1.5f);
                    ResetSymbols();

                    // The highlight sequence runs behind the popup and is stopped when the popup
                    // finishes, then the static highlights are redrawn.
                    var hitSymbolsAndDrawPaylinesSeq = StartCoroutine(HitSymbolsAndDrawPaylinesSequence(symbolAnimationTime,
                        hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES, true));

                    yield return StartCoroutine(OpenBigwinPopup(oriWinCoins));

                    StopCoroutine(hitSymbolsAndDrawPaylinesSeq);
                    ResetSymbols();
                    HitSymbols(reelIndexListWithType);
                    DrawPaylinesAll();

                    OnWinSpin(oriWinCoins);
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    // Example: oriWinCoins 600 with multiplier 3 shows 600 / 3 = 200 first, then
                    // after the win sound switches the display to 600 with the multiply sound.
                    if(m_IsFreeSpin && m_FreeBonusInfo.multiplier > 1)
                    {
                        var divWinCoins = oriWinCoins / (ulong)long.Parse((m_FreeBonusInfo.multiplier).ToString());

                        ShowInstantWinCoins(divWinCoins);
  
                        PlayWinAndStopSFXSequence();
                        yield return new WaitForSeconds(winSfxDurationTime);
                        yield return new WaitForSeconds(0.25f);
                        
                        SetInstantWinCoins(oriWinCoins);

                        OnWinSpin(oriWinCoins);
                        
                        GameObjectSingleton<SoundManager>.Instance.PlayFX(coinMultiSFX.id, coinMultiSFX.audioClip, 1.0f, 1, 0, 0, 0, false, 0.3f);
                        
                        yield return new WaitForSeconds(1.0f);

                        HideInstantWinCoinsText();
                    }
                    else
                    {
                        ShowInstantWinCoins(oriWinCoins);
                        
                        PlayWinAndStopSFXSequence();
                        OnWinSpin(oriWinCoins);
                        yield return new WaitForSeconds(1.3f);
                        
                        HideInstantWinCoinsText();
                    }
                }
            }
        }

        private void SetInstantWinCoins(ulong coins)
        {
            m_InstantWinCoinHUD.SetInstantWinCoins(coins);
        }

        /// <summary>
        /// Runs the base popup first, then picks the win tier from the win against the total bet
        /// and waits for this machine's win popup with the BGM paused.
        /// </summary>
        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));

            WinType winType = WinType.BIGWIN;

            // With totalBet 1000, a win of 100000 or more is EPIKWIN, 30000 up to 99999 is
            // MEGAWIN, and anything lower stays BIGWIN.
            if(coins >= model.totalBet.Value * 100)
            {
                winType = WinType.EPIKWIN;
            }
            else if(coins >= model.totalBet.Value * 30 && coins < model.totalBet.Value * 100) 
            {
                winType = WinType.MEGAWIN;
            }

            GameObjectSingleton<SoundManager>.Instance.PauseBGM();

            bool isDone = false;

            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot15_SlotWinPopup>("Slot15_SlotWinPopup", (a) =>
            {
                // The multiplier passed is the free-spin multiplier in free spins and 1 otherwise,
                // and may be 0 once FreeBonusInfo has been cleared.
                a.Init(coins, winType, m_IsFreeSpin ? m_FreeBonusInfo.multiplier : 1, () => { isDone = true; });
            });

            while (isDone == false)
            {
                yield return null;
            }

            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.ResumeBGM();
        }

        /// <summary>
        /// Dims the reels and fades out the bonus panel, opens the minigame with the parsed box
        /// sequence and pay, and waits for its completion callback to restore the reels, panel and
        /// music.
        /// </summary>
        private IEnumerator MinigameCoroutine()
        {
            bool isDone = false;

            reelController.SetSymbolsStateOnAllReels(SymbolState.ETC_2, false);
            bonusPanel.SetFadeUI(false, 1.0f);

            yield return new WaitForSeconds(1.0f);

            bonusPanel.OpenMinigame(m_BonusInfo.boxSequence, m_BonusInfo.pay, () => {

                isDone = true;

                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.ResumeBGM();
                PlayNormalBGM();

            });

            while (isDone == false)
            {
                yield return null;
            }

            // Bonus Resume
            reelController.SetSymbolsStateOnAllReels(SymbolState.ETC_1, false);
            bonusPanel.SetFadeUI(true, 1.0f);
            yield return new WaitForSeconds(1.0f);
            
            // The minigame pay is credited only after the panel has faded back in; m_BonusInfo is
            // cleared later in ResultState.
            EarnCoin((ulong)m_BonusInfo.pay);
        }

        /// <summary>
        /// Handles three cases: the spin that starts free spins, the spin that ends them, and any
        /// spin in between, which only turns IsWildOn off.
        /// </summary>
        protected override IEnumerator FreespinCoroutine(SpinResult spinData)
        {
            if (model.isFreeSpinStart.Value)
            {
                if (saveBeforeFreespinSymbols)
                {
                    SaveSymbols();
                }

                // Scatter symbols play before the mode changes, so they still show on the
                // normal-mode reels.
                yield return StartCoroutine(ShowScatterSymbols());

                SetMode(freespinMode);
                bonusPanel.SetFadeUI(false, 1.0f);

                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PauseBGM();

                yield return StartCoroutine(OpenFreeGamePopup());

                freeBonusPanel.SetActiveLayout(true, true);
                reelController.transform.DOLocalMoveX(0, 1); // wild 가려지지 않도록 위치 수정

                // Shows the display with the full awarded count, animated.
                yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value, true));

                bonusPanel.SetActiveLayout(false);

                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.ResumeBGM();

                PlayFreespinBGM();
            }
            else if(model.isFreeSpinEnd.Value)
            {
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PauseBGM();

                yield return StartCoroutine(OpenFreespinsResultPopup());

                yield return StartCoroutine(SetFreespins(false, 0, false));

                IsWildOn = true;
                IsWildHitOn = false;
                bonusPanel.SetActiveLayout(true);
                bonusPanel.SetFadeUI(true, 1.0f);

                // Moves the reels back to local X -0.6, undoing the move to 0 made at free-spin
                // start or reentry.
                reelController.transform.DOLocalMoveX(-0.6f, 1);

                yield return new WaitForSeconds(2.0f);

                // remove all sticky symbols with change gray sprite
                if (ContainsStickySymbols())
                {
                    // Stickies are greyed with STICKY argument 2, removed from the reels, then the
                    // list is emptied so the next round starts without them.
                    foreach(var sym in m_StickySymbols)
                    {
                        sym.SetState(SymbolState.STICKY, 2);
                    }
                    
                    RemoveAllStickySymbols();

                    m_StickySymbols.Clear();

                    ResetSymbols(); // sticky symbol이 섞여있는 상태에서 복구
                }

                // Loading the saved symbols after sticky removal restores the reels to how they
                // were before free spins began.
                if (saveBeforeFreespinSymbols)
                {
                    LoadSymbols();
                }

                SetMode(normalMode);
                PlayNormalBGM();

                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.ResumeBGM();
            }
            else
            {
                // Spins between start and end run with the wild effect off, matching IsWildHitOn
                // being on for these spins.
                IsWildOn = false;
            }
        }

        /// <summary>
        /// Opens the intro variant of the free spins popup and waits until its callback sets
        /// isDone.
        /// </summary>
        public override IEnumerator OpenFreeGamePopup()
        {
            bool isDone = false;

            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot15_FreespinsPopup>("Slot15_FreespinsPopup", (a) =>
            {
                a.Init(FreePopupType.INTRO, () => { isDone = true; });
            });

            while (isDone == false)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Chooses CONGRATULATION with the round total when anything was won and COMPLETED
        /// otherwise, hides the free bonus panel after 0.5 seconds, then waits for the popup's
        /// callback.
        /// </summary>
        public override IEnumerator OpenFreespinsResultPopup()
        {
            bool isDone = false;

            if(model.totalFreespinWinCoin.Value > 0)
            {
                GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot15_FreespinsPopup>("Slot15_FreespinsPopup", (a) =>
                {
                    a.Init(FreePopupType.CONGRATULATION, () => { isDone = true; }, model.totalFreespinWinCoin.Value);
                });
            }
            else
            {
                GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot15_FreespinsPopup>("Slot15_FreespinsPopup", (a) =>
                {
                    a.Init(FreePopupType.COMPLETED, () => { isDone = true; });
                });
            }

            yield return new WaitForSeconds(0.5f);
            freeBonusPanel.SetActiveLayout(false, true);

            while (isDone == false)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Replaces every symbol with symbolID by nextID on all reels, across all SymbolListCount
        /// slots.
        /// </summary>
        private void SwapSymbol(int symbolID, int nextID)
        {
            for (int i = 0; i < reelController.GetCount(); i++)
            {
                Reel reel = reelController.GetReel(i);

                for (int j = 0; j < reel.SymbolListCount; j++)
                {
                    Symbol symbol = reel.GetSymbol(j);

                    if (symbol.ID == symbolID)
                    {
                        reel.SetSymbol(j, nextID);
                    }
                }
            }
        }

        /// <summary>
        /// Counts a symbol ID either in the spin result's symbol lists (the default) or on the reel
        /// objects; the result lists are needed for stop sounds because the reels are still moving.
        /// </summary>
        private int GetSymbolCount(int symbolID, bool packetData = true)
        {
            int count = 0;

            if(packetData)
            {
                for(int i = 0; i < model.spinResult.Value.symbols.Count; ++i)
                {
                    List<int> list = model.spinResult.Value.symbols[i];

                    for(int j = 0; j < list.Count; ++j)
                    {
                        int id = list[j];

                        if(id == symbolID)
                        {
                            count++;
                        }
                    }  
                }
            }
            else
            {
                for (int i = 0; i < reelController.GetCount(); i++)
                {
                    Reel reel = reelController.GetReel(i);

                    for (int j = 0; j < reel.SymbolListCount; j++)
                    {
                        Symbol symbol = reel.GetSymbol(j);

                        if (symbol.ID == symbolID)
                        {
                            count++;
                        }
                    }
                }
            }
 
            return count;
        }

        /// <summary>
        /// Same count as GetSymbolCount but limited to one reel; with packetData the index selects
        /// the list in spinResult.symbols.
        /// </summary>
        private int GetSymbolCountInReel(int symbolID, int reelIndex, bool packetData = true)
        {
            int count = 0;

            if(packetData)
            {
                List<int> list = model.spinResult.Value.symbols[reelIndex];

                for(int j = 0; j < list.Count; ++j)
                {
                    int id = list[j];

                    if(id == symbolID)
                    {
                        count++;
                    }
                }
            }
            else
            {
                Reel reel = reelController.GetReel(reelIndex);

                for (int j = 0; j < reel.SymbolListCount; j++)
                {
                    Symbol symbol = reel.GetSymbol(j);

                    if (symbol.ID == symbolID)
                    {
                        count++;
                    }
                }  
            }

            return count;
        }

        /// <summary>
        /// Counts slots on one reel that hold a sticky object; PlayStopSFX subtracts it from the
        /// 16384 count.
        /// </summary>
        private int GetStickySymbolCountInReel(int reelIndex)
        {
            int count = 0;
            Reel reel = reelController.GetReel(reelIndex);
            
            for (int j = 0; j < reel.SymbolListCount; j++)
            {
                if (reel.IsStickySymbol(j) == true)
                {
                    count++;
                }
            }  
 
            return count;
        }

        // 스핀 중 stop
        public override void StopSpin(bool forceStop = false)
        {
            // Stored before the base call so slowdown handlers fired from there already see the
            // right value.
            m_IsForceStop = forceStop;
            base.StopSpin(forceStop);
        }

        // 릴이 속도를 늦출 때 체크
        protected override void OnReelSlowdownStartHandler(int reelIndex, Reel reel)
        {
            if(m_IsForceStop) // 스킵버튼 클릭시
            {
                if(m_IsForceStopSnd)
                    return;

                // The first reel to slow down plays one sound chosen from the whole result; later
                // reels return at the check above.
                PlayStopSFXAtOnce();
            }
            else
            {
                PlayStopSFX(reelIndex);
            }
        }

        /// <summary>
        /// Does not call the base handler, so nothing runs here when a reel finishes slowing.
        /// </summary>
        protected override void OnReelSlowdownEndHandler(int reelIndex, Reel reel)
        {
            
        }

        /// <summary>
        /// Checks the whole result in priority order: any 4096, 8192 or 16384 plays the wild sound,
        /// else 2048 the scatter sound, else 1024 the bonus sound, else the quiet plain stop.
        /// </summary>
        private void PlayStopSFXAtOnce()
        {
            m_IsForceStopSnd = true;

            if (GetSymbolCount(4096) > 0 || GetSymbolCount(8192) > 0 || GetSymbolCount(16384) > 0)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(wildStopSFX.id, wildStopSFX.audioClip, 1, 1, 0, 0, 0, false, 0.3f);
            }
            else if(GetSymbolCount(2048) > 0)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(scatterStopSFX.id, scatterStopSFX.audioClip, 1, 1, 0, 0, 0, false, 0.3f);
            }
            else if(GetSymbolCount(1024) > 0)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(bonusStopSFX.id, bonusStopSFX.audioClip, 1, 1, 0, 0, 0, false, 0.3f);
            }
            else
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(stopSFX.id, stopSFX.audioClip, 0.1f, 1, 0, 0, 0, false, 0.3f);
            }
        }

        private void PlayStopSFX(int reelIndex)
        {
            // Stickies already on the reel are subtracted from the 16384 count so held wilds do
            // not retrigger the wild sound; a reel with two 16384 symbols of which one is sticky
            // still plays it.
            if (GetSymbolCountInReel(4096, reelIndex) > 0 || GetSymbolCountInReel(8192, reelIndex) > 0 || GetSymbolCountInReel(16384, reelIndex) - GetStickySymbolCountInReel(reelIndex) > 0)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(wildStopSFX.id, wildStopSFX.audioClip, 1, 1, 0.1f, 0, 0, false, 0.3f);
            }
            else if(GetSymbolCountInReel(2048, reelIndex) > 0)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(scatterStopSFX.id, scatterStopSFX.audioClip, 1, 1, 0.1f, 0, 0, false, 0.3f);
            }
            else if(GetSymbolCountInReel(1024, reelIndex) > 0)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(bonusStopSFX.id, bonusStopSFX.audioClip, 1, 1, 0, 0, 0, false, 0.3f);
            }
            else
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(stopSFX.id, stopSFX.audioClip, 0.1f, 1, 0, 0, 0, false, 0.3f);
            }
        }

        /// <summary>
        /// Opens the cached pay table popup registered on enter.
        /// </summary>
        protected override void OnClickPayTable()
        {
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot15_PayTable>("Slot15_PayTable", (a) =>
            {
                a.Init();
            });
        }

        /// <summary>
        /// Brings the target reel forward to Z -2 when the sequence starts and back to Z 0 when it
        /// completes; the wait between comes from the first reelAccEffectInfoList entry's
        /// delayTime.
        /// </summary>
        public void ReelAccEvent(int targetReelIndex)
        {
            var seq = DOTween.Sequence();

            seq.OnStart(() =>
            {
                reelController.GetReel(targetReelIndex).transform.DOLocalMoveZ(-2, 0, true);
            });

            seq.Append(model.reelAccEffectInfoList[0].delayTime);

            seq.OnComplete(() =>
            {
                reelController.GetReel(targetReelIndex).transform.DOLocalMoveZ(0, 0, true);
            });
        }
    }
}
