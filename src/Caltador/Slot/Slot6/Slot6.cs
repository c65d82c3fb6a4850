/*
 * Customizes the shared SlotMachine flow for one machine. Entry registers a pay table popup and
 * scales the UI on exact 4:3 displays. ResultState then presents each spin in a fixed order:
 * big-win popup, payline highlights with win counters, multiplier and bucks steps, coin award or
 * free spin, and finally a respin or a mode reset before returning to idle. While reels slow down,
 * a jackpot symbol in row 2 of the first or second reel extends the next reel's spin and turns on
 * acceleration effects. The stop sound depends on that symbol and on the force-stop flag that
 * StopSpin stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using JALNEDOR.Sound;

namespace Caltador.Slot.Slot6
{
    public class Slot6 : SlotMachine
    {
        /// <summary>
        /// Symbol ID compared against row 2 of each stopped reel, both for extending the next reel
        /// and for choosing the jackpot stop sound.
        /// </summary>
        private const int JACKPOT_SYMBOL_ID = 32;

        [Header("Sound")]
        [SerializeField] private SFXAudioClipInfo[] spinSoundSfx;
        [SerializeField] private SFXAudioClipInfo jackpotStopSfx;
        [SerializeField] private SFXAudioClipInfo alertJackpotSFX;
        /// <summary>
        /// Tension sound that plays while a later reel is extended; it stops when reel index 2
        /// slows down.
        /// </summary>
        [SerializeField] private SFXAudioClipInfo reel_HT_SfX;

        [Header("Deco")]
        [SerializeField] private LcdMsgAni lcdmsgAni;
        [SerializeField] private SymbolPosition_Setting symbolPostionSetting;
        /// <summary>
        /// Indices 0 to 2 are switched on and off together, so this array needs at least three
        /// entries.
        /// </summary>
        [SerializeField] private GameObject[] reelAccelObj;
        /// <summary>
        /// Set by StopSpin and read in OnReelSlowdownEndHandler to skip per-reel stop sounds after
        /// a forced stop; it keeps its value until StopSpin is called again.
        /// </summary>
        private bool m_IsForceStop = false;

        [SerializeField] private Transform t_machineUI;

        protected override void OnSlotMachineEnter()
        {
            // The pay table popup is registered under the key "Slot6_PayTable", which
            // OnClickPayTable and OnSlotMachineExit reuse, so all three strings must match.
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot6_PayTable>("Slot6_PayTable", PopupOptions.New(model.assetBundleName, "Slot6_PayTable", string.Empty, 0.75f, 0, false, string.Empty), true);

            base.OnSlotMachineEnter();

            //화면비 체크 
            int screenRatio;
            // Integer division detects an exact 4:3 resolution. 1024x768 gives 1024/4 = 256 and
            // 256*3 = 768, so the UI and reels shrink to 90%. 1920x1080 gives 480*3 = 1440, so the
            // full size is kept.
            screenRatio = Screen.currentResolution.width / 4;
            if (screenRatio * 3 == Screen.currentResolution.height)
            {
                t_machineUI.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                reelController.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }

            symbolPostionSetting.SetSymbolPositionSetting();
        }

        protected override IEnumerator EnterState()
        {
            // Music stays muted for two seconds after entering, then returns according to the
            // player's music setting before spins are allowed.
            GameObjectSingleton<SoundManager>.Instance.BgmVolume = 0;
            yield return new WaitForSeconds(2f);
            GameObjectSingleton<SoundManager>.Instance.BgmVolume = Settings.music ? 1 : 0;
            m_State = SlotState.IdleState;
        }

        protected override IEnumerator ResultState()
        {
            m_CurrentSpinResult = model.spinResult.Value;
            SpinResult spinData = model.spinResult.Value;

            // Sticky symbols are removed only when the setting asks for it and this spin does not
            // trigger a respin, so a respin keeps them in place.
            if (removeAllStickySymbolsNoRespin == true && ContainsStickySymbols() && model.isRespinTrigger == false)
                RemoveAllStickySymbols();

            // This amount drives both the big-win check and the coin award; unless winCoinsType is
            // ALL, wins on lines that do not exist are left out.
            ulong totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

            // The big-win popup runs to completion before paylines are highlighted.
            if (IsBigWin(totalWinCoin))
                yield return StartCoroutine(OpenBigwinPopup(totalWinCoin));

            yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));

            yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));
            yield return StartCoroutine(BucksCoroutine(spinData));

            // Paylines are cleared before the coin award or free spin step, so that stage starts
            // without highlighted lines.
            ClearPaylines();

            // During free spins, coins go through FreespinCoroutine. Otherwise coins are earned
            // only when this spin won, followed by a one-second pause.
            if (model.isFreeSpin.Value == true)
                yield return StartCoroutine(FreespinCoroutine(spinData));
            else if (totalWinCoin > 0)
            {
                EarnCoin(model.spinResult.Value.totalEarnCoin);
                yield return new WaitForSeconds(1f);
            }

            // A respin trigger skips the mode reset and the looping highlights. Otherwise the mode
            // goes back to free spin while free spins remain, or to normal mode.
            if (model.isRespinTrigger == true)
                yield return StartCoroutine(RespinCoroutine(spinData));
            else
            {
                if (model.isFreeSpin.Value == true && model.isFreeSpinEnd.Value == false)
                    SetMode(freespinMode);
                else
                    SetMode(normalMode);

                // Highlights loop only outside free spins, or when free spins end without
                // restoring the saved symbols, and never while auto spin is on.
                if (model.isFreeSpin.Value == false || (model.isFreeSpinEnd.Value == true && saveBeforeFreespinSymbols == false))
                    if (model.activateAutoSpin.Value == false)
                        StartLoopHitSymbolsAndDrawPaylines();
            }

            m_State = SlotState.IdleState;
        }

        /// <summary>
        /// Highlights hit symbols and reports two amounts: winCoins is the running total passed to
        /// OnWinSpin, and oriWinCoins is this spin's own win shown as instant coins.
        /// </summary>
        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE) yield break;
            // PAYLINES uses only hits on existing lines; any other type except NONE uses every
            // hit.
            var data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (data != null)
            {
                HitSymbols(data);
                DrawPaylinesAll();
                PlayWinAndStopSFXSequence();
            }

            ulong winCoins = 0;
            ulong oriWinCoins = 0;

            if (multiplyType == ResultMultiplyAnimationType.NONE)
            {
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value == true)
                    winCoins = model.totalFreespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                else if (keepWinCoinWhileRespin == true && model.isRespin == true)
                    winCoins = model.totalRespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
            }
            else
            {
                // With a multiply animation, the pre-multiply amounts are shown here, ahead of the
                // multiplier step that ResultState runs next.
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value == true)
                {
                    ulong totalWin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    // Swaps the multiplied win for the pre-multiply win: pre-multiply 200,
                    // multiplied 600 and a free-spin total of 3000 give 3000 - 600 + 200 = 2600.
                    winCoins = model.totalFreespinWinCoin.Value - totalWin + winCoins;
                }
                else if (keepWinCoinWhileRespin == true && model.isRespin == true)
                {
                    ulong totalWin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    winCoins = model.totalRespinWinCoin.Value - totalWin + winCoins;
                }
            }

            // Jackpot coins are added to both amounts whichever branch ran.
            winCoins += spinData.totalJackpotCoin;
            oriWinCoins += spinData.totalJackpotCoin;
            if (winCoins > 0)
            {
                // In free spin the counter updates only if this spin itself won, so an empty free
                // spin does not report the running total again.
                if (model.isFreeSpin.Value == false || (model.isFreeSpin.Value == true && oriWinCoins > 0))
                    OnWinSpin(winCoins);
            }
            if (oriWinCoins > 0)
            {
                ShowInstantWinCoins(oriWinCoins);
            }

            // The pause happens only when there were hits to show.
            if (data != null)
                yield return new WaitForSeconds(1.3f);
        }

        protected override void PlaySpinSFX()
        {
            // Random.Range with int arguments excludes the upper bound, so this yields 0 or 1.
            int typeValue = UnityEngine.Random.Range(0, 2);
            // The sound plays under the fixed id "SpinSound" so that StopSpinSFX can stop it by
            // the same id.
            GameObjectSingleton<SoundManager>.Instance.PlayFX("SpinSound", spinSoundSfx[typeValue].audioClip, 1f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
        }

        protected override void StopSpinSFX()
        {
            GameObjectSingleton<SoundManager>.Instance.StopFX("SpinSound", false, 0.3f);
        }

        /// <summary>
        /// Left empty because per-reel stop sounds are played from OnReelSlowdownEndHandler.
        /// </summary>
        protected override void PlayStopSFX()
        {
        }

        public override void StopSpin(bool forceStop)
        {
            m_IsForceStop = forceStop;
            base.StopSpin(forceStop);
        }

        protected override void OnForceStopHandler()
        {
            // A forced stop gets one stop sound at volume 0.3, while the per-reel stop sounds are
            // skipped because m_IsForceStop is set.
            GameObjectSingleton<SoundManager>.Instance.PlayFX(stopSFX.id, stopSFX.audioClip, 0.3f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
        }

        /// <summary>
        /// Handles near misses on the jackpot symbol in row 2. A hit on reel 0 extends reel 1, a
        /// hit on reel 0 or reel 1 extends reel 2, and reel 2 ends the effect.
        /// </summary>
        protected override void OnReelSlowdownEndHandler(int reelIndex, Reel reel)
        {
            if (reelIndex == 0) // 첫 번째 릴의 2번째 심볼
            {
                if (reel.GetSymbol(2).ID == JACKPOT_SYMBOL_ID)
                {
                    // Asks for 2.5 extra seconds on reel 1, then shows the acceleration objects
                    // and starts the tension sound.
                    m_ReelController.SetAdditionalDurationTimeOnce(1, 2.5f);
                    reelAccelObj[0].gameObject.SetActive(true);
                    reelAccelObj[1].gameObject.SetActive(true);
                    reelAccelObj[2].gameObject.SetActive(true);
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(reel_HT_SfX.id, reel_HT_SfX.audioClip, 1f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
                }
            }
            else if (reelIndex == 1) // 두 번째 릴의 2번째 심볼
            {
                if (reelController.GetReel(0).GetSymbol(2).ID == JACKPOT_SYMBOL_ID || reel.GetSymbol(2).ID == JACKPOT_SYMBOL_ID)
                {
                    m_ReelController.SetAdditionalDurationTimeOnce(2, 2.5f);
                    reelAccelObj[0].gameObject.SetActive(true);
                    reelAccelObj[1].gameObject.SetActive(true);
                    reelAccelObj[2].gameObject.SetActive(true);
                    // The running tension sound is stopped before it restarts, so the two do not
                    // overlap.
                    GameObjectSingleton<SoundManager>.Instance.StopFX(reel_HT_SfX.id, reel_HT_SfX.audioClip != null ? true : false, 0.3f);
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(reel_HT_SfX.id, reel_HT_SfX.audioClip, 1f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
                }
            }
            else if (reelIndex == 2) // 세 번째 릴의 2번째 심볼
            {
                // Reel 2 always ends the effect, whether or not an extension happened.
                GameObjectSingleton<SoundManager>.Instance.StopFX(reel_HT_SfX.id, reel_HT_SfX.audioClip != null ? true : false, 0.3f);
                reelAccelObj[0].gameObject.SetActive(false);
                reelAccelObj[1].gameObject.SetActive(false);
                reelAccelObj[2].gameObject.SetActive(false);
            }

            // Base handling runs after the near-miss setup and before the stop sound is chosen.
            base.OnReelSlowdownEndHandler(reelIndex, reel);

            if (reel.GetSymbol(2).ID == JACKPOT_SYMBOL_ID)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(jackpotStopSfx.id, jackpotStopSfx.audioClip, 1f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
            }
            else if(m_IsForceStop == false) // 잭팟 심볼이 있을 때는 잭팟 심볼의 효과음으로 대체한다.
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(stopSFX.id, stopSFX.audioClip, 0.3f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
            }
        }

        protected override void OnSlotMachineExit()
        {
            // This is the same key that OnSlotMachineEnter registered.
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot6_PayTable");

            base.OnSlotMachineExit();
        }

        /// <summary>
        /// Runs the base big-win handling, picks the tier shown in the win popup, and waits until
        /// the popup reports that it is done.
        /// </summary>
        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));

            GameObjectSingleton<SoundManager>.Instance.PauseBGM();
            lcdmsgAni.BigWin();

            WinType winType = WinType.BIGWIN;
            // Tiers use multiples of the total bet. With totalBet 100, 3500 coins gives MEGAWIN,
            // 12000 gives EPIKWIN, and anything below 3000 stays BIGWIN.
            if (coins >= model.totalBet.Value * 100) // EPIC
            {
                winType = WinType.EPIKWIN;
            }
            else if (coins >= model.totalBet.Value * 30 && coins < model.totalBet.Value * 100) // MEGA
            {
                winType = WinType.MEGAWIN;
            }

            // The line-bet check overrides any tier: with lineBet 5, any win of 5000 or more
            // becomes JACKPOT.
            if (coins >= model.lineBet.Value * 1000)
            {
                winType = WinType.JACKPOT;

                GameObjectSingleton<SoundManager>.Instance.PauseBGM();
                GameObjectSingleton<SoundManager>.Instance.PlayFX(alertJackpotSFX.id, alertJackpotSFX.audioClip, 1f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
                // This coroutine is not awaited. The highlights show while the alert sound plays
                // for two seconds, then symbols and paylines are reset before the popup opens.
                StartCoroutine(AlertJackpot(model.spinResult.Value));

                yield return new WaitForSeconds(2f);

                ResetSymbols(true);
                ClearPaylines();

                GameObjectSingleton<SoundManager>.Instance.StopFX(alertJackpotSFX.id, false, 0.3f);
            }
          
            bool isDone = false;
            // The popup's completion callback sets isDone, and the loop below polls it once per
            // frame, so the coroutine stays suspended until the popup finishes.
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID, a =>
            {
                a.Init(coins, winType, () => isDone = true);
            });

            while (isDone == false)
                yield return null;
            // The LCD big-win flag is reset and the music resumes only after the popup closes.
            lcdmsgAni.bBigwin = false;
            GameObjectSingleton<SoundManager>.Instance.ResumeBGM();
        }

        protected override void OnClickPayTable()
        {
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot6_PayTable>("Slot6_PayTable", a => a.Init());
            base.OnClickPayTable();
        }

        /// <summary>
        /// Highlights hits and paylines for the jackpot alert without the win sounds or coin
        /// counters that HitSymbolsAndDrawPaylinesCoroutine adds.
        /// </summary>
        private IEnumerator AlertJackpot(SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE) yield break;
            var data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (data != null)
            {
                HitSymbols(data);
                DrawPaylinesAll();
            }
        }
    }
}
