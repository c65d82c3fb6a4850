/*
 * Customizes the shared SlotMachine flow for another machine. Each result is presented in order:
 * big-win popup, payline highlights and win counters, multiplier and bucks steps, coin award or
 * free spin, then a respin or mode reset before idle. Entry registers a pay table popup under a
 * key that the click and exit handlers reuse, and mutes music briefly. When a reel slows down, a
 * jackpot symbol in rows 1 to 3 plays the jackpot stop sound. Otherwise the normal stop sound
 * plays, unless StopSpin recorded a forced stop.
 */
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

#pragma warning disable 0414

namespace Caltador.Slot.Slot7
{
    public class Slot7 : SlotMachine
    {
        /// <summary>
        /// A stopped reel holding this ID in row 1, 2 or 3 plays the jackpot stop sound.
        /// </summary>
        private const int JACKPOT_SYMBOL_ID = 16;

        [Separator("Slot7")]
        [Header("Sound")]
        [SerializeField] private SFXAudioClipInfo jackpotStopSfx;
        [SerializeField] private SFXAudioClipInfo alertJackpotSFX;
        /// <summary>
        /// PlaySpinSFX picks index 0 or 1, so at least two clips are needed.
        /// </summary>
        [SerializeField] private SFXAudioClipInfo[] spinSound;

        [Header("Deco")]
        [SerializeField] private LcdMsgAni lcdmsgAni;
        /// <summary>
        /// Set by StopSpin so OnReelSlowdownEndHandler can skip per-reel stop sounds after a forced
        /// stop; it stays set until StopSpin is next called.
        /// </summary>
        private bool m_IsForceStop = false;
        [SerializeField] private SymbolPosition_Setting symbolPostionSetting;

        protected override void OnSlotMachineEnter()
        {
            // The key "Slot7_PayTable" must match the one used by OnClickPayTable and
            // OnSlotMachineExit.
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot7_PayTable>("Slot7_PayTable", PopupOptions.New(model.assetBundleName, "Slot7_PayTable", string.Empty, 0.75f, 0, false, string.Empty), true);

            base.OnSlotMachineEnter();

            symbolPostionSetting.SetSymbolPositionSetting();
        }

        protected override IEnumerator EnterState()
        {
            // Music stays muted for one second and then returns according to the music setting;
            // spins are allowed one second after that.
            GameObjectSingleton<SoundManager>.Instance.BgmVolume = 0;
            yield return new WaitForSeconds(1f); 
            GameObjectSingleton<SoundManager>.Instance.BgmVolume = Settings.music ? 1 : 0;

            yield return new WaitForSeconds(1f);
            m_State = SlotState.IdleState;
        }

        protected override IEnumerator ResultState()
        {
            m_CurrentSpinResult = model.spinResult.Value;
            SpinResult spinData = model.spinResult.Value;

            // Sticky symbols are removed only when no respin follows.
            if (removeAllStickySymbolsNoRespin == true && ContainsStickySymbols() && model.isRespinTrigger == false)
                RemoveAllStickySymbols();

            // Unless winCoinsType is ALL, wins on lines that do not exist are excluded from the
            // big-win check and from the award.
            ulong totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

            // The popup finishes before payline highlights begin.
            if (IsBigWin(totalWinCoin))
                yield return StartCoroutine(OpenBigwinPopup(totalWinCoin));

            yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));

            yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));
            yield return StartCoroutine(BucksCoroutine(spinData));

            ClearPaylines();

            // Free spins route coins through FreespinCoroutine; otherwise coins are earned only on
            // a win, followed by a one-second pause.
            if (model.isFreeSpin.Value == true)
                yield return StartCoroutine(FreespinCoroutine(spinData));
            else if (totalWinCoin > 0)
            {
                EarnCoin(model.spinResult.Value.totalEarnCoin);
                yield return new WaitForSeconds(1f);
            }

            // A respin skips both the mode reset and the looping highlights.
            if (model.isRespinTrigger == true)
                yield return StartCoroutine(RespinCoroutine(spinData));
            else
            {
                if (model.isFreeSpin.Value == true && model.isFreeSpinEnd.Value == false)
                    SetMode(freespinMode);
                else
                    SetMode(normalMode);

                // Highlights loop outside free spins, or when free spins end without restoring the
                // saved symbols, and never during auto spin.
                if (model.isFreeSpin.Value == false || (model.isFreeSpinEnd.Value == true && saveBeforeFreespinSymbols == false))
                    if (model.activateAutoSpin.Value == false)
                        StartLoopHitSymbolsAndDrawPaylines();
            }

            m_State = SlotState.IdleState;
        }

        protected override void OnSlotMachineExit()
        {
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache("Slot7_PayTable");

            base.OnSlotMachineExit();
        }

        protected override void PlaySpinSFX()
        {
            // Integer Random.Range excludes 2, so this gives 0 or 1.
            int typeValue = UnityEngine.Random.Range(0, 2);
            GameObjectSingleton<SoundManager>.Instance.PlayFX("SpinSound", spinSound[typeValue].audioClip, 1f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
        }

        protected override void StopSpinSFX()
        {
            GameObjectSingleton<SoundManager>.Instance.StopFX("SpinSound", false, 0.3f);
        }
        /// <summary>
        /// Left empty because stop sounds are played per reel in OnReelSlowdownEndHandler.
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
            // A forced stop gets one stop sound at full volume.
            GameObjectSingleton<SoundManager>.Instance.PlayFX(stopSFX.id, stopSFX.audioClip, 1f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
        }

        protected override void OnReelSlowdownEndHandler(int reelIndex, Reel reel)
        {
            // Base handling runs first, and the stop sound is chosen afterwards.
            base.OnReelSlowdownEndHandler(reelIndex, reel);

            // Rows 1, 2 and 3 are all checked, so a jackpot symbol in any of them gets the jackpot
            // sound even during a forced stop.
            if (reel.GetSymbol(1).ID == JACKPOT_SYMBOL_ID || reel.GetSymbol(2).ID == JACKPOT_SYMBOL_ID || reel.GetSymbol(3).ID == JACKPOT_SYMBOL_ID)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(jackpotStopSfx.id, jackpotStopSfx.audioClip, 1f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
            }
            else if (m_IsForceStop == false) // 잭팟 심볼이 있을 때는 잭팟 심볼의 효과음으로 대체한다.
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(stopSFX.id, stopSFX.audioClip, 0.3f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
            }
        }

        protected override void OnClickPayTable()
        {
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot7_PayTable>("Slot7_PayTable", a => a.Init());
            base.OnClickPayTable();
        }

        /// <summary>
        /// Runs the base big-win handling, picks the popup tier, and waits for the popup to finish.
        /// </summary>
        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));

            GameObjectSingleton<SoundManager>.Instance.PauseBGM();
            lcdmsgAni.BigWin();

            WinType winType = WinType.BIGWIN;
            // With totalBet 100, wins from 3000 to 9999 coins are MEGAWIN, 10000 or more is
            // EPIKWIN, and anything lower stays BIGWIN.
            if (coins >= model.totalBet.Value * 100) // EPIC
            {
                winType = WinType.EPIKWIN;
            }
            else if (coins >= model.totalBet.Value * 30 && coins < model.totalBet.Value * 100) // MEGA
            {
                winType = WinType.MEGAWIN;
            }

            // This check overrides the tier: with lineBet 10, any win of 10000 coins or more
            // becomes JACKPOT.
            if (coins >= model.lineBet.Value * 1000)
            {
                winType = WinType.JACKPOT;

                GameObjectSingleton<SoundManager>.Instance.PauseBGM();
                GameObjectSingleton<SoundManager>.Instance.PlayFX(alertJackpotSFX.id, alertJackpotSFX.audioClip, 1f, 1, 0f, 0.0f, 0.0f, false, 0.3f);
                // Started without waiting. After two seconds the highlights and paylines are
                // cleared and the alert sound stops.
                StartCoroutine(AlertJackpot(model.spinResult.Value));

                yield return new WaitForSeconds(2f);

                ResetSymbols(true);
                ClearPaylines();

                GameObjectSingleton<SoundManager>.Instance.StopFX(alertJackpotSFX.id, false, 0.3f);
            }
            
            bool isDone = false;
            // The callback sets isDone, and the loop below yields one frame at a time until it
            // does.
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID, a =>
            {
                a.Init(coins, winType, () => isDone = true);
            });

            while (isDone == false)
                yield return null;
            lcdmsgAni.bBigwin = false;
            GameObjectSingleton<SoundManager>.Instance.ResumeBGM();
        }

        /// <summary>
        /// Highlights the hits for the jackpot alert without sounds or coin counters.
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

        /// <summary>
        /// winCoins is the running total given to OnWinSpin, and oriWinCoins is this spin's own win
        /// shown as instant coins; both include jackpot coins.
        /// </summary>
        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE) yield break;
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

                // In free spin, a total win of 500, an existing-line win of 400 and a free-spin
                // total of 2000 show 2000 - 100 = 1900. With ALL the running total is shown
                // unchanged.
                if (model.isFreeSpin.Value == true)
                    winCoins = model.totalFreespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                else if (keepWinCoinWhileRespin == true && model.isRespin == true)
                    winCoins = model.totalRespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
            }
            else
            {
                // Pre-multiply amounts are shown here, and the multiplier step in ResultState runs
                // after this.
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value == true)
                {
                    ulong totalWin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    // Example: pre-multiply 200, multiplied 600 and a free-spin total of 3000 give
                    // 3000 - 600 + 200 = 2600.
                    winCoins = model.totalFreespinWinCoin.Value - totalWin + winCoins;
                }
                else if (keepWinCoinWhileRespin == true && model.isRespin == true)
                {
                    ulong totalWin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    winCoins = model.totalRespinWinCoin.Value - totalWin + winCoins;
                }
            }

            winCoins += spinData.totalJackpotCoin;
            oriWinCoins += spinData.totalJackpotCoin;
            if (winCoins > 0)
            {
                // In free spin the counter updates only when this spin itself won.
                if (model.isFreeSpin.Value == false || (model.isFreeSpin.Value == true && oriWinCoins > 0))
                    OnWinSpin(winCoins);
            }
            if (oriWinCoins > 0)
            {
                ShowInstantWinCoins(oriWinCoins);
            }

            // The pause happens only when hits were shown.
            if (data != null)
                yield return new WaitForSeconds(1.3f);
        }
    }


}
