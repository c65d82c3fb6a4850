/*
 * Slot1 drives one slot machine through coroutine states that hand control to each other through
 * m_State. IdleState starts a free spin or an auto spin and moves to SpinState once the reels
 * turn. SpinState stops the reels when a new spinResult arrives and moves to EndSpinState when
 * they halt. ResultState then plays the win popups, hit symbols, paylines, coin earning and
 * free-spin or respin steps before returning to IdleState. ResultState records the shown result in
 * m_CurrentSpinResult, and IdleState and SpinState compare it with model.spinResult to tell a new
 * result from one already shown. wildCount and m_SpinSFXIndex carry sound choices across reel-stop
 * and spin calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using JALNEDOR;
using JALNEDOR.Slot;
using JALNEDOR.Popup;
using JALNEDOR.Sound;


using Caltador.Popup;

namespace Caltador.Slot.Slot1
{
    public class Slot1 : SlotMachine
    {
        /// <summary>
        /// Cache key used by AddPopupCache, OpenCachedPopup and RemovePopupCache, so all three
        /// calls refer to the same cached popup.
        /// </summary>
        private const string POPUP_FREESPIN_INTRO = "Slot1_FreeSpinIntroPopUp";
        /// <summary>
        /// Seconds passed to the free-spin intro popup as its auto-close delay.
        /// </summary>
        private const float SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME = 3.5f;

        [SerializeField]
        private UnityEngine.GameObject freeBgObj;
        public LcdMsgAni lcdmsgAni;
        public Slot1_Deco deco;

        [SerializeField]
        FreeSpinLCD m_FreeSpinLCD = null;

        [SerializeField]
        private SFXAudioClipInfo freeStartMsg = null;
        [SerializeField]
        private SFXAudioClipInfo freeUpCount = null;
        [SerializeField]
        private SFXAudioClipInfo popupDown = null;
        [SerializeField]
        private SFXAudioClipInfo[] spinSoundSfx = null;
        [SerializeField]
        private SFXAudioClipInfo[] stopSoundSfx = null;
        [SerializeField]
        private SFXAudioClipInfo freeIntroPopupOpenSfx = null;
        [SerializeField]
        private SFXAudioClipInfo alertJackpotSFX = null;

        [SerializeField]
        private SymbolPosition_Setting symbolPositionSetting;

        /// <summary>
        /// Counts reels stopped with an ID 64 symbol during the current spin, and picks which
        /// stopSoundSfx entry plays next.
        /// </summary>
        int wildCount = 0;

        /// <summary>
        /// Remembers which spin sound PlaySpinSFX started, so StopSpinSFX stops that same clip.
        /// </summary>
        int m_SpinSFXIndex = 0;

        // The sound fade time the calls below pass; declared nowhere, set to the 0.3 s the other slots pass.
        private float fadeTime = 0.3f;

        [SerializeField]
        private bool isPad;

        /// <summary>
        /// Candidate screen sizes. SetResolutionDeco applies only the first entry that matches.
        /// </summary>
        [SerializeField]
        private Resolution_BgDeco[] bgdecoArray;

        /// <summary>
        /// Registers both popup caches before base enter runs. OnSlotMachineExit removes them by
        /// the same keys.
        /// </summary>
        protected override void OnSlotMachineEnter()
        {
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot1_PayTable>("Slot1_PayTable", PopupOptions.New(this.model.assetBundleName, "Slot1_PayTable", string.Empty));
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot1_FreeSpinPopup>(POPUP_FREESPIN_INTRO, PopupOptions.New(this.model.assetBundleName, POPUP_FREESPIN_INTRO, string.Empty));
            
            base.OnSlotMachineEnter();
            m_FreeSpinLCD.Init();
            ((Component)m_FreeSpinLCD).transform.SetAsLastSibling();
            SetResolutionDeco();

            symbolPositionSetting.SetSymbolPositionSetting();
        }

        /// <summary>
        /// Keeps the machine in the enter state for a fixed two seconds, then switches m_State to
        /// IdleState.
        /// </summary>
        protected override IEnumerator EnterState()
        {
            yield return new WaitForSeconds(2f);
            m_State = SlotState.IdleState;
        }

        /// <summary>
        /// Matches the display's current resolution against each entry. Width is divided by the
        /// entry width and truncated, and the entry matches when that integer times its height
        /// equals the screen height. For example, entry 1280x720 on 2560x1440 gives 2, and
        /// 2×720=1440 matches. On 1920x1080 it gives 1, and 720≠1080, so it does not match. With no
        /// match, nothing moves.
        /// </summary>
        private void SetResolutionDeco()
        {
            for (int i = 0; i < bgdecoArray.Length; i++)
            {
                int iquotient = 0;
                iquotient = (int)(Screen.currentResolution.width / bgdecoArray[i].width);
                if ((int)(iquotient * bgdecoArray[i].height) == Screen.currentResolution.height)
                {
                    for (int k = 0; k < bgdecoArray[i].obj.Length; k++)
                    {
                        bgdecoArray[i].obj[k].transform.localPosition = bgdecoArray[i].pos[k];
                    }

                    // Stops at the first matching entry, so later entries for the same size are
                    // never applied.
                    break;
                }
            }
        }

        protected override void HandlingReentryFreespins()
        {
            base.HandlingReentryFreespins();
            // A resumed free-spin session shows the free-spin background just as a fresh start
            // does.
            freeBgObj.SetActive(true);
        }

        protected override void OnReelSpinHandler(int reelIndex, Reel reel)
        {

            base.OnReelSpinHandler(reelIndex, reel);
        }

        /// <summary>
        /// Left empty. This slot plays its stop sounds per reel in OnReelSlowdownEndHandler
        /// instead.
        /// </summary>
        protected override void PlayStopSFX()
        {
        }
        
        /// <summary>
        /// Checks rows 1 to 3 of the stopped reel for symbol ID 64. The first hit is put in ETC_1
        /// state and plays stopSoundSfx[wildCount] at full volume. Because of the break, each reel
        /// counts at most once. A reel with no hit plays the plain stopSFX at volume 0.3.
        /// </summary>
        protected override void OnReelSlowdownEndHandler(int reelIndex, Reel reel)
        {
            bool isWildPlay = false;
            for (int i = 1; i < 4; i++)
            {
                if(reel.GetSymbol(i).ID == 64)
                {
                    reel.GetSymbol(i).SetState(SymbolState.ETC_1);
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(stopSoundSfx[wildCount].id, stopSoundSfx[wildCount].audioClip, 1f, 1, 0, 0f, 0f, false, fadeTime);
                    wildCount++;
                    isWildPlay = true;
                    break;
                }
                
            }

            if(!isWildPlay)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(stopSFX.id, stopSFX.audioClip, 0.3f, 1, 0, 0f, 0f, false, fadeTime);
            }

            // Resets the counter after reel index 2 stops, so the next spin starts again at the
            // first stop sound. For example, hits on reels 0 and 2 play entries 0 and 1, and then
            // the counter returns to 0.
            if (reelIndex == 2)
            {
                wildCount = 0;
            }

            base.OnReelSlowdownEndHandler(reelIndex, reel);
        }

        protected override void OnSlotMachineExit()
        {
            // Removes the caches added in OnSlotMachineEnter, using the same keys.
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot1_PayTable");
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache(POPUP_FREESPIN_INTRO);
            base.OnSlotMachineExit();
        }

        protected override void OnClickPayTable()
        {
            // Init runs in the open callback, so each opening of the cached paytable is
            // initialized again.
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot1_PayTable>("Slot1_PayTable", (popup) => {
                popup.Init();
            });
            base.OnClickPayTable();
        }

        protected override void PlayFreespinBGM()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayBGM(freespinBGM, 1f, 0f, 0f, 0f, false, fadeTime);
        }

        /// <summary>
        /// Runs once per frame while idle. During active free spins it updates the LCD count and
        /// spins on its own. Otherwise, with auto spin on, it spins when CheckCoin passes. If coins
        /// run short it calls MoreCoin and turns auto spin off. The move to SpinState happens only
        /// once the reels report spinning.
        /// </summary>
        protected override IEnumerator IdleState()
        {
            while(m_State == SlotState.IdleState)
            {
                if( model.isFreeSpin.Value == true &&
                    model.isFreeSpinEnd.Value == false )
                {
                    // If the current result is the one ResultState already recorded, the LCD only
                    // needs the count after this spin.
                    if( m_CurrentSpinResult != null &&
                        m_CurrentSpinResult == model.spinResult )
                    {
                        yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value - model.freeSpinCount.Value - 1, model.freeSpins.Value));
                    }
                    else
                    {
                        // For a result not yet recorded, the LCD first shows the count before the
                        // spin and then after it. For example, freeSpins 10 and freeSpinCount 3
                        // show 7 and then 6. The first call may also wait 1.5 s while the LCD
                        // appears.
                        yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value - model.freeSpinCount.Value, model.freeSpins.Value));
                        yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value - model.freeSpinCount.Value - 1, model.freeSpins.Value));
                    }
                    Spin();
                }
                else if(model.activateAutoSpin.Value == true)
                {
                    // Check coin
                    if (CheckCoin())
                    {
                        Spin();
                    }
                    else
                    {
                        // Coin 부족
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

        /// <summary>
        /// Starts a spin sound and clears the previous win's text, paylines, looping hits and win
        /// amount. Symbols are reset only when no sticky symbols remain. The loop then handles a
        /// force stop once and stops the reels once.
        /// </summary>
        protected override IEnumerator SpinState()
        {

            PlaySpinSFX();
            
            HideInstantWinCoinsText();
            ClearPaylines();
            StopLoopHitSymbolsAndDrawPaylines();
            OnWinSpin(0);
            ResetSymbols(ContainsStickySymbols() == false);

            bool isForceStop = false;
            bool isStop = false;

            while (m_State == SlotState.SpinState)
            {
                if (!isForceStop && reelController.IsForceStop())
                {
                    isForceStop = true;
                    OnForceStopHandler();
                }

                // The state changes when the reels halt, and the loop ends at the next check.
                if (!reelController.IsSpin())
                {
                    m_State = SlotState.EndSpinState;
                }

                if (!isStop)
                {
                    // A result counts as new when it is non-null and differs from the one
                    // ResultState last recorded. The isStop flag keeps StopSpin to a single call
                    // per spin.
                    if (model.spinResult != null && (m_CurrentSpinResult == null || m_CurrentSpinResult != model.spinResult))
                    {
                        StopSpin();
                        isStop = true;
                        OnStopHandler();
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Highlights winning symbols and paylines, then works out two amounts. oriWinCoins is this
        /// spin's own win. winCoins is the running total the player has seen, used only to decide
        /// whether OnWinSpin fires. With hitSymbolsAllType NONE it exits before any coin display.
        /// </summary>
        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
            {
                yield break;
            }

            // PAYLINES uses the hit list that leaves out non-existent lines. Every other type uses
            // the full list.
            List<List<int>> data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (data != null)
            {
                HitSymbols(data);

                DrawPaylinesAll();
            }

            ulong winCoins = 0;
            ulong oriWinCoins = 0;

            // 심볼 배수가 없을 때,
            if (multiplyType == ResultMultiplyAnimationType.NONE)
            {
                // winCoinsType picks either the full total or the total without non-existent
                // lines.
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                // 프리스핀일 경우,
                if (model.isFreeSpin.Value)
                {
                    // WinCoins = 토탈프리스핀당첨 - 오직이번플레이에대한추가금액(이전 토탈당첨)
                    winCoins = model.totalFreespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                }
                // Respin일 경우,
                else if (keepWinCoinWhileRespin && model.isRespin)
                {
                    // WinCoins = 토탈리스핀당첨 - 오직이번플레이에대한추가금액(이전 토탈당첨)
                    winCoins = model.totalRespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                }
            }
            // 심볼 배수가 있을 때, 
            else
            {
                // Starts from the total before the multiplier.
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                // 프리스핀일 경우,
                if (model.isFreeSpin.Value)
                {
                    ulong tempWinCoins = (winCoinsType == ResultWincoinsType.ALL
                        ? spinData.totalWinCoin
                        : spinData.totalWinCoinExceptNotExistLine);
                    // WinCoins = 토탈프리스핀당첨 - WinCoinType에 따른 당첨PayOut - MulTiplyType에 따른 배수적용된 당첨Payout
                    winCoins = model.totalFreespinWinCoin.Value - tempWinCoins + winCoins;
                }
                // Respin일 경우,
                else if (keepWinCoinWhileRespin && model.isRespin)
                {
                    ulong tempWinCoins = (winCoinsType == ResultWincoinsType.ALL
                        ? spinData.totalWinCoin
                        : spinData.totalWinCoinExceptNotExistLine);
                    // WinCoins = 토탈리스핀당첨 - WinCoinType에 따른 당첨PayOut - MulTiplyType에 따른 배수적용된 당첨Payout
                    winCoins = model.totalRespinWinCoin.Value - tempWinCoins + winCoins;
                }
            }

            // Jackpot coins are added to both amounts, so a jackpot-only spin still counts as a
            // win.
            winCoins += spinData.totalJackpotCoin;
            oriWinCoins += spinData.totalJackpotCoin;

            if (winCoins > 0)
            {
                // During free spins, OnWinSpin only fires when this spin itself won. A running
                // total alone does not trigger it.
                if ((!model.isFreeSpin.Value) || (model.isFreeSpin.Value && oriWinCoins > 0))
                    OnWinSpin(oriWinCoins);
            }

            if (oriWinCoins > 0)
            {
                ShowInstantWinCoins(oriWinCoins);

                PlayWinAndStopSFXSequence();

                // Holds for 1.3 s so the instant win text and sounds can play before ResultState
                // continues.
                yield return new WaitForSeconds(1.3f);
            }

        }

        /// <summary>
        /// Draws each payline recorded in the current result. It does nothing without a paylines
        /// object or a result.
        /// </summary>
        protected override void DrawPaylinesAll()
        {
            if (paylines == null || !model.spinResult.HasValue)
            {
                return;
            }

            for (int i = 0; i < model.spinResult.Value.paylineHitDataList.Count; i++)
            {
                PaylineHitInfo data = model.spinResult.Value.paylineHitDataList[i];

                // Entries with a negative line index have no line to draw and are skipped.
                if (data.line < 0)
                {
                    continue;
                }

                paylines.Draw(data.line, data.length);
            }
        }

        /// <summary>
        /// Records the result first, so IdleState and SpinState treat it as already shown. Big wins
        /// open the win popup, while smaller non-zero wins switch the decoration to hit mode. Hits,
        /// multipliers and bucks then play in order, followed by coin earning, free-spin steps and
        /// either a respin or the return to normal play.
        /// </summary>
        protected override IEnumerator ResultState()
        {
            m_CurrentSpinResult = model.spinResult.Value;
            SpinResult spinData = model.spinResult.Value;

            ulong totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

            if (IsBigWin(totalWinCoin))
            {
                yield return StartCoroutine(OpenBigwinPopup(totalWinCoin));
            }

            if( totalWinCoin > 0 && IsBigWin(totalWinCoin) == false)
                deco.HitMode();

            yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));

            yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));

            yield return StartCoroutine(BucksCoroutine(spinData));

            if (totalWinCoin > 0)
            {
                // The amount earned is the result's full totalWinCoin, even when the win check
                // above used the amount without non-existent lines.
                EarnCoin(model.spinResult.Value.totalWinCoin);
                yield return new WaitForSeconds(1);
            }

            if (model.isFreeSpin.Value)
            {
                yield return StartCoroutine(FreespinCoroutine(spinData));
            }
            if (model.isRespinTrigger)
            {
                yield return StartCoroutine(RespinCoroutine(spinData));
            }
            else
            {
                // freespin 끝나면 다시 돌려주기로 함.
                if (model.isFreeSpin.Value && model.isFreeSpinEnd.Value == false)
                {
                    SetMode(freespinMode);
                }
                else
                {
                    SetMode(normalMode);
                }

                // Looping hit display starts outside free spins, or at their end when the
                // pre-free-spin symbols were not saved. When they were saved, FreespinCoroutine
                // restores those symbols with LoadSymbols.
                if (!model.isFreeSpin.Value ||
                    (model.isFreeSpin.Value && model.isFreeSpinEnd.Value &&
                        saveBeforeFreespinSymbols == false))
                {    

                    StartLoopHitSymbolsAndDrawPaylines();
                }
            }

            // Returns to IdleState, which on the next frame checks for free spins or auto spin.
            m_State = SlotState.IdleState;
        }
        
        protected override void PlayIntroSFX()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayFX(introSFX.id, introSFX.audioClip, 0.7f, 1, 0, 0f, 0f, false, fadeTime);
        }

        /// <summary>
        /// Runs the base popup first, then picks a win type. At least 100× totalBet is EPIKWIN, at
        /// least 30× is MEGAWIN, and anything lower is BIGWIN. At least 2000× lineBet overrides all
        /// of these with JACKPOT. For example, totalBet 50, lineBet 1 and 3000 coins give MEGAWIN,
        /// then JACKPOT. The coroutine waits until the win popup reports that it is done, then
        /// resumes the BGM.
        /// </summary>
        public override IEnumerator OpenBigwinPopup (ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));

            GameObjectSingleton<SoundManager>.Instance.PauseBGM();
            
            WinType winType = WinType.BIGWIN;
            if (coins >= (model.totalBet.Value * 100))
            {
                winType = WinType.EPIKWIN;
            }
            else if (coins >= (model.totalBet.Value * 30) && coins < (model.totalBet.Value * 100))
            {
                winType = WinType.MEGAWIN;
            }
            
            if (coins >= (model.lineBet.Value * 2000))
            {
                winType = WinType.JACKPOT;

                GameObjectSingleton<SoundManager>.Instance.PauseBGM();

                GameObjectSingleton<SoundManager>.Instance.PlayFX(alertJackpotSFX.id, alertJackpotSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, fadeTime);
                
                // Started without waiting. It highlights the hits during the fixed 2 s alert,
                // after which symbols and paylines are cleared.
                StartCoroutine(AlertJackpot(model.spinResult.Value));
                yield return new WaitForSeconds(2f);
                ResetSymbols(true);
                ClearPaylines();

                GameObjectSingleton<SoundManager>.Instance.StopFX(alertJackpotSFX.id, false, fadeTime);
            }

            bool isDone = false;

            deco.WinMode();
            lcdmsgAni.BigWin();
            // The win popup's completion callback sets isDone, and the loop below waits on that
            // flag.
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID, (popup) => {
                popup.Init(coins, winType, () => {
                    isDone = true;
                });
            });

            while (isDone == false)
            {
                yield return null;
            }

            lcdmsgAni.bBigwin = false;
            GameObjectSingleton<SoundManager>.Instance.ResumeBGM();
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Pauses the BGM and shows the LCD intro message while the cached intro popup shows the
        /// awarded spin count. It waits for the popup's close callback, then plays the close sound,
        /// stops the start message and switches to the free-spin BGM after half a second.
        /// </summary>
        public override IEnumerator OpenFreeGamePopup()
        {
            GameObjectSingleton<SoundManager>.Instance.PauseBGM();

            lcdmsgAni.SetFreeIntro(true);

            bool isDone = false;

            GameObjectSingleton<SoundManager>.Instance.PlayFX(freeStartMsg.id, freeStartMsg.audioClip, 1f, 1, 0f, 0f, 0f, false, fadeTime);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(freeIntroPopupOpenSfx.id, freeIntroPopupOpenSfx.audioClip, 1f, 1, 0.4f, 0f, 0f, false, fadeTime);
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot1_FreeSpinPopup>(POPUP_FREESPIN_INTRO, (popup) =>
            {
                popup.Init((ulong)model.freeSpins.Value, FreePopupType.INTRO, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, (closeType) =>
                {
                    // 팝업 종료 후
                    isDone = true;

                });
            });

            while (isDone == false)
            {
                yield return null;
            }

            GameObjectSingleton<SoundManager>.Instance.PlayFX(popupDown.id, popupDown.audioClip, 1f, 1, 0f, 0f, 0f, false, fadeTime);
            GameObjectSingleton<SoundManager>.Instance.StopFX(freeStartMsg.id, true, fadeTime);

            yield return new WaitForSeconds(0.5f);
            GameObjectSingleton<SoundManager>.Instance.ResumeBGM();

            PlayFreespinBGM();
            lcdmsgAni.SetFreeIntro(false);
        }

        /// <summary>
        /// Shows or hides the free-spin LCD and sets its count. Showing a hidden LCD waits 1.5 s
        /// first. With bAnim and isOn, a count-up sound plays for 0.7 s and then fades out over
        /// 0.05 s. The count is set even when hiding.
        /// </summary>
        private IEnumerator SetFreespins(bool isOn, int freeCount, int totalCount, bool bAnim = false)
        {
            if (isOn)
            {
                if (false == m_FreeSpinLCD.IsShow)
                {
                    m_FreeSpinLCD.Show(true, bAnim);
                    yield return new WaitForSeconds(1.5f);
                }
            }
            else
            {
                m_FreeSpinLCD.Show(false, bAnim);
            }

            if (bAnim && isOn)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(freeUpCount.id, freeUpCount.audioClip, 1f, 1, 0f, 0f, 0f, false, fadeTime);
            }
            
            m_FreeSpinLCD.SetFreeSpinCount(freeCount, bAnim);
            if (bAnim && isOn)
            {
                yield return new WaitForSeconds(0.7f);

                GameObjectSingleton<SoundManager>.Instance.StopFX(freeUpCount.id, true, 0.05f);
            }
        }

        /// <summary>
        /// The branches are exclusive, checked in order: start, end, extra free spins. Start shows
        /// the intro popup, the background and the full count. End shows the result popup, restores
        /// normal mode and BGM and, if symbols were saved, reloads them. Extra resets symbols,
        /// plays the scatter or extra symbols and then the extra popup.
        /// </summary>
        protected override IEnumerator FreespinCoroutine(SpinResult spinData)
        {
            if (model.isFreeSpinStart.Value)
            {
                SetMode(freespinMode);
                yield return StartCoroutine(OpenFreeGamePopup());
                freeBgObj.SetActive(true);

                yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value, model.freeSpins.Value, true));
                yield return new WaitForSeconds(1f);
            }
            else if (model.isFreeSpinEnd.Value)
            {
                yield return StartCoroutine(SetFreespins(false, 0, model.freeSpins.Value, true));
                lcdmsgAni.BigWin();
                yield return StartCoroutine(OpenFreespinsResultPopup());
                // Calls the base SetFreespins overload, which is separate from this class's
                // coroutine of the same name.
                base.SetFreespins(false, 0, 0);

                SetMode(normalMode);

                if (saveBeforeFreespinSymbols)
                {
                    LoadSymbols();
                    HideHighlightPanel();
                }

                PlayNormalBGM();
                GameObjectSingleton<SoundManager>.Instance.ResumeBGM();

                lcdmsgAni.bBigwin = false;
                freeBgObj.SetActive(false);

            }

            else if (model.isExtraFreeSpinStart.Value)
            {
                ResetSymbols(true);

                if (extraSymbolType == ResultExtraSymbolAnimationType.SCATTER)
                {
                    yield return StartCoroutine(ShowScatterSymbols());
                    // Passes freeSpinCount itself, not a remaining count as IdleState does.
                    yield return StartCoroutine(SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value));
                }
                else
                {
                    yield return StartCoroutine(ShowExtraSymbols());
                }

                yield return StartCoroutine(OpenExtraPopup());
            }
        }

        /// <summary>
        /// Hides the LCD and shows the cached result popup with the total free-spin win. The BGM
        /// stays paused until the popup's close callback fires.
        /// </summary>
        public override IEnumerator FreeSpinsResultPopupCoroutine( )
        {
            GameObjectSingleton<SoundManager>.Instance.PauseBGM();

            m_FreeSpinLCD.Show(false, true);

            bool isDone = false;

            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<FreeResultPopup>(DEF.CACHED_FREERESULT_POPUP_ID, (popup) =>
            {
                popup.Init(model.totalFreespinWinCoin.Value, FreePopupType.CONGRATULATION, Constants.SLOT_FREESPINSRESULT_POPUP_AUTOCLOSE_TIME, (closeType) =>
                {
                    // 팝업 종료 후
                    isDone = true;

                });
            });

            while (isDone == false)
            {
                yield return null;
            }

            GameObjectSingleton<SoundManager>.Instance.ResumeBGM();
        }

        protected override void PlaySpinSFX()
        {
            // Random.Range with int bounds excludes the upper bound, so the index always falls in
            // 0 to Length-1.
            m_SpinSFXIndex = UnityEngine.Random.Range(0,spinSoundSfx.Length);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(spinSoundSfx[m_SpinSFXIndex].id, spinSoundSfx[m_SpinSFXIndex].audioClip, 1f, 1, 0f, 0f, 0f, false, fadeTime);
        }
        
        protected override void StopSpinSFX()
        {
            // Stops the clip PlaySpinSFX picked, using the stored index.
            GameObjectSingleton<SoundManager>.Instance.StopFX(spinSoundSfx[m_SpinSFXIndex].id, false, fadeTime);
        }

        /// <summary>
        /// Repeats the hit and payline drawing of HitSymbolsAndDrawPaylinesCoroutine, without any
        /// coin handling, for the jackpot alert.
        /// </summary>
        private IEnumerator AlertJackpot(SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
            {
                yield break;
            }

            List<List<int>> data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (data != null)
            {
                HitSymbols(data);

                DrawPaylinesAll();
            }
        }
    }
}
