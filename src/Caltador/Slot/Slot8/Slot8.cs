/*
 * Runs one slot machine's round cycle on top of the shared SlotMachine base. SpinState plays a
 * spin sound, resets the win display and polls the reel controller every frame until a new result
 * appears in model.spinResult, then stops the reels. As each reel slows, OnReelSlowdownEndHandler
 * picks a stop sound from its row-2 symbol and sets isWild for symbol IDs 512 or 64. ResultState
 * then, when isWild is set, swaps the background and nudges the neighbouring reels, shows the
 * big-win popup, highlights hits, runs the multiply and bucks steps, and pays out. Symbols moved
 * by a nudge stay in moveSymbolList until the result finishes, so they can be shown as hits.
 */
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using DG.Tweening;
using Caltador.Popup;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Caltador.Slot.Slot8
{
    public class Slot8 : JALNEDOR.Slot.SlotMachine
    {
        //FORCED STOP
        private bool m_IsForceStop = false;

        [Header("Sound")]
        [SerializeField] private JALNEDOR.SFXAudioClipInfo[] spinSfx;
        [SerializeField] private JALNEDOR.SFXAudioClipInfo jackpotStopSfx;
        [SerializeField] private JALNEDOR.SFXAudioClipInfo solarlunarSfx;
        [SerializeField] private JALNEDOR.SFXAudioClipInfo solarlunarStopSfx;
        [SerializeField] private JALNEDOR.SFXAudioClipInfo nudgeSfx;
        [SerializeField] private JALNEDOR.SFXAudioClipInfo alertJackpotSFX;

        [Header("BgAniObj")]
        [SerializeField] private SpriteRenderer reelBg;
        [SerializeField] private Sprite[] bgSprite;
        /// <summary>
        /// Index 0 is shown with the sun background and index 1 with the lunar one.
        /// </summary>
        [SerializeField] private GameObject[] bgObj;

        [Header("Var")]
        [SerializeField] private LcdMsgAni lcdmsgAni;
        [SerializeField] private Slot8_DecoAni decoAni;
        /// <summary>
        /// Set when any reel stops on ID 512 or 64 in row 2, and cleared only at the end of
        /// ChangeCoroutine.
        /// </summary>
        [SerializeField] private bool isWild = false;
        /// <summary>
        /// Entry 0 belongs to reel 0 and entry 1 to reel 2; each holds an up effect and a down
        /// effect.
        /// </summary>
        [SerializeField] private NudgeEffectItem[] nudgeEffect;
        /// <summary>
        /// Filled by Nudge, set to HIT by ResultState and AlertJackpot, and cleared at the end of
        /// ResultState.
        /// </summary>
        [SerializeField] private List<JALNEDOR.Slot.Symbol> moveSymbolList = new List<JALNEDOR.Slot.Symbol>();
        [SerializeField] private SymbolPosition_Setting symbolPosition_Setting;


        protected override void OnSlotMachineEnter()
        {
            // The pay table is cached under the key "Slot8_PayTable", which OnClickPayTable opens
            // and OnSlotMachineExit removes.
            PopupManager.Instance.AddPopupCache<Slot8_PayTable>(
                "Slot8_PayTable",
                PopupOptions.New(
                    model.assetBundleName,
                    "Slot8_PayTable",
                    string.Empty,
                    0.75f,
                    0,
                    false,
                    string.Empty));

            base.OnSlotMachineEnter();
            // Runs after the base enter logic, once the base setup for the machine is done.
            symbolPosition_Setting.SetSymbolPositionSetting();
        }

        protected override void OnSlotMachineExit()
        {
            PopupManager.Instance.RemovePopupCache(
                "Slot8_PayTable");

            base.OnSlotMachineExit();
        }

        protected override IEnumerator EnterState()
        {
            // Holds the machine in its entry state for a fixed 2.5 seconds before it accepts
            // spins.
            yield return new WaitForSeconds(2.5f);
            m_State = JALNEDOR.Slot.SlotState.IdleState;
        }

        protected override void OnReelSlowdownEndHandler(int reelIndex, JALNEDOR.Slot.Reel reel)
        {
            //SUN,MOON
            if (reel.GetSymbol(2).ID == 512 || reel.GetSymbol(2).ID == 64)
            {
                isWild = true;
                SoundManager.Instance.PlayFX(
                solarlunarStopSfx.id,
                solarlunarStopSfx.audioClip,
                1f,
                1,
                0,
                0,
                0,
                false,
                0.3f);
            }
            //JACKPOT
            else if (reel.GetSymbol(2).ID > 32 && reel.GetSymbol(2).ID != 32768)
            {
                SoundManager.Instance.PlayFX(
                jackpotStopSfx.id,
                jackpotStopSfx.audioClip,
                1f,
                1,
                0,
                0,
                0,
                false,
                0.3f);
            }
            else
            {
                // During a forced stop, StopSpin has already played a single stop sound for all
                // reels.
                if (!m_IsForceStop)
                {
                    SoundManager.Instance.PlayFX(
                    stopSFX.id,
                    stopSFX.audioClip,
                    0.5f,
                    1,
                    0,
                    0,
                    0,
                    false,
                    0.3f);
                }
            }


            base.OnReelSlowdownEndHandler(reelIndex, reel);
        }

        public override void StopSpin(bool forceStop)
        {
            m_IsForceStop = forceStop;

            // One sound up front covers every reel, because the per-reel plain stop sound is
            // skipped while m_IsForceStop is true.
            if (forceStop)
            {
                SoundManager.Instance.PlayFX(
                stopSFX.id,
                stopSFX.audioClip,
                0.5f,
                1,
                0,
                0,
                0,
                false,
                0.3f);
            }

            base.StopSpin(forceStop);
        }

        /// <summary>
        /// Empty: stop sounds here come from StopSpin and OnReelSlowdownEndHandler.
        /// </summary>
        protected override void PlayStopSFX()
        {
        }

        /// <summary>
        /// Empty, so the call made right after StopSpin in SpinState does nothing extra here.
        /// </summary>
        protected override void OnStopHandler()
        {
        }


        protected override IEnumerator SpinState()
        {
            // The int overload excludes the upper bound, so r is 0 or 1.
            int r = UnityEngine.Random.RandomRange(0, 2);
            SoundManager.Instance.PlayFX(
            spinSfx[r].id,
            spinSfx[r].audioClip,
            1f,
            1,
            0,
            0,
            0,
            false,
            0.3f);

            HideInstantWinCoinsText(); // 이겼던 코인 출력 지우기

            ClearPaylines();
            StopLoopHitSymbolsAndDrawPaylines();

            if (keepWinCoinWhileRespin)
            {
                // Resets the shown win to 0 on a base spin, the last free spin, or the last
                // respin; free-spin and respin rounds in between keep their running total.
                if ((!model.isFreeSpin.Value && !model.isRespinTrigger) || //기본스핀
                    (model.isFreeSpinEnd.Value && !model.isRespinTrigger) || //프리스핀 마지막 스핀 
                    (model.isRespinEnd && (!model.isFreeSpin.Value || model.isFreeSpinEnd.Value)) || // 리스핀 마지막 스핀 
                    (model.isFreeSpinEnd.Value && model.isRespinTrigger)) // 프리스핀이 끝나고 리스핀 마지막 스핀 
                {
                    // 기본 스핀 or 프리스핀 첫번째 스핀 또는 마지막 스핀
                    OnWinSpin(0);
                }
            }
            else
            {
                // Without keepWinCoinWhileRespin, the display is reset on every spin outside free
                // spins.
                if (!model.isFreeSpin.Value) // 프리스핀이 아닐때
                    OnWinSpin(0);
            }

            bool isForceStop = false;
            bool isStop = false;
            // The loop keeps looping until the state changes; the yield at the bottom gives one
            // pass per frame.
            while (m_State == JALNEDOR.Slot.SlotState.SpinState)
            {
                // 강제정지
                if (!isForceStop)
                {
                    // Checked before the stop-packet test, so a force request seen in the same
                    // frame reaches StopSpin as true.
                    if (reelController.IsForceStop())
                    {
                        isForceStop = true;
                        OnForceStopHandler();
                    }
                }

                // 모든 릴을 정지했을 때
                if (!reelController.IsSpin())
                {
                    // The rest of this pass still runs, and the loop ends at the next state check.
                    m_State = JALNEDOR.Slot.SlotState.EndSpinState;
                }

                // 정지 패킷을 받았을 때
                if (!isStop)
                {
                    if (model.spinResult != null)
                    {
                        // ResultState stores the last shown result in m_CurrentSpinResult, so a
                        // leftover result from the previous round does not stop the reels; isStop
                        // makes StopSpin run once per spin.
                        if (m_CurrentSpinResult == null || (m_CurrentSpinResult != null && m_CurrentSpinResult.Value != model.spinResult.Value))
                        {
                            StopSpin(isForceStop);
                            isStop = true;

                            OnStopHandler();
                        }
                    }
                }

                yield return null;
            }
        }

        protected override IEnumerator ResultState()
        {
            // Recorded first so that SpinState can tell the next round's result apart from this
            // one.
            m_CurrentSpinResult = model.spinResult.Value;
            JALNEDOR.Slot.SpinResult spinData = model.spinResult.Value;

            if (isWild)
            {
                // The background swap and the nudge run only after all reels have stopped, and in
                // this order.
                yield return StartCoroutine(ChangeCoroutine());
                yield return StartCoroutine(NudgeEffectCoroutine());
                yield return new WaitForSeconds(0.3f);
            }


            // winCoinsType selects between the full total and the total that leaves out lines
            // marked as not existing.
            ulong totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

            if (totalWinCoin > 0)
                decoAni.CongLightAni();

            // The big-win popup, including the jackpot alert, finishes before the regular hit
            // animation below.
            if (IsBigWin(totalWinCoin))
                yield return StartCoroutine(OpenBigwinPopup(totalWinCoin));


            if (totalWinCoin > 0)
            {
                for (int i = 0; i < moveSymbolList.Count; i++)
                {
                    // Symbols shifted into place by Nudge are marked HIT alongside the normal hit
                    // symbols.
                    moveSymbolList[i].SetState(JALNEDOR.Slot.SymbolState.HIT, 0);
                }
            }

            yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));
            yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));
            yield return StartCoroutine(BucksCoroutine(spinData));

            // Cleared here, after every hit routine has used it, so the next round's nudges start
            // from an empty list.
            moveSymbolList.Clear();

            if (totalWinCoin > 0)
            {
                // Pays model.spinResult's full totalWinCoin, whichever winCoinsType was used for
                // the checks above.
                EarnCoin(model.spinResult.Value.totalWinCoin);
                yield return new WaitForSeconds(1f);
            }

            decoAni.EndLedAni();
            m_State = JALNEDOR.Slot.SlotState.IdleState;
        }

        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(JALNEDOR.Slot.SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
                yield break;

            // PAYLINES uses only hits on existing lines; any other type uses every hit reel index.
            List<List<int>> data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (data != null)
            {
                HitSymbols(data);
                DrawPaylinesAll();

                // The win and stop sounds play only when there is hit data to show.
                PlayWinAndStopSFXSequence();
            }

            ulong winCoins = 0;
            ulong oriWinCoins = 0;

            if (multiplyType == ResultMultiplyAnimationType.NONE)
            {
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value)
                {
                    // Worked example: in a free spin with totalWinCoin 500, an existing-line total
                    // of 400 and a free-spin total of 1500, the shown win is 1500 - (500 - 400) =
                    // 1400; with type ALL the gap is 0, so the shown win is the free-spin total.
                    winCoins = model.totalFreespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                }
                else
                {
                    if (keepWinCoinWhileRespin && model.isRespin)
                    {
                        winCoins = model.totalRespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                    }
                }
            }
            else
            {
                // With a multiply animation, the counts start from the pre-multiply totals.
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value)
                {
                    ulong tempWinCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    // Worked example: with a pre-multiply total of 100, a multiplied total of 300
                    // and a free-spin total of 900, the shown win is 900 - 300 + 100 = 700.
                    winCoins = (model.totalFreespinWinCoin.Value - tempWinCoins + winCoins);
                }
                else
                {
                    if (keepWinCoinWhileRespin && model.isRespin)
                    {
                        ulong tempWinCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                        winCoins = (model.totalRespinWinCoin.Value - tempWinCoins + winCoins);
                    }
                }
            }

            // Jackpot coins count toward both the running display and the instant-win amount.
            winCoins += spinData.totalJackpotCoin;
            oriWinCoins += spinData.totalJackpotCoin;

            if (winCoins > 0)
            {
                // In free spins, the running total is only pushed when this spin itself won
                // something.
                if (!model.isFreeSpin.Value || (model.isFreeSpin.Value && oriWinCoins > 0))
                {
                    OnWinSpin(winCoins);
                }
            }

            // The instant-win text shows only this spin's own amount, never a running total.
            if (oriWinCoins > 0)
                ShowInstantWinCoins(oriWinCoins);

            if (data != null)
            {
                // The pause applies only when hits were drawn.
                yield return new WaitForSeconds(1.3f);
            }
        }

        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));
            lcdmsgAni.BigWin();

            WinType winType = WinType.BIGWIN;

            // Tiers are measured against total bet: 100x or more is EPIKWIN, 30x up to 100x is
            // MEGAWIN, and anything lower stays BIGWIN.
            if (coins >= (model.totalBet.Value * 100))
            {
                winType = WinType.EPIKWIN;
            }
            else if (coins >= (model.totalBet.Value * 30) && coins < (model.totalBet.Value * 100))
            {
                winType = WinType.MEGAWIN;
            }

            // This check is on line bet and overrides the tier above; for example, with total bet
            // 50 and line bet 1, a win of 2000 is MEGAWIN at first and then becomes JACKPOT
            // because 2000 >= 1000.
            if (coins >= model.lineBet.Value * 1000)
            {
                winType = WinType.JACKPOT;
                SoundManager.Instance.PauseBGM();
                SoundManager.Instance.PlayFX(
                alertJackpotSFX.id,
                alertJackpotSFX.audioClip,
                1f,
                1,
                0,
                0,
                0,
                false,
                0.3f);

                // Started without waiting, so the hits are drawn while the alert sound plays; the
                // paylines are cleared after the fixed 3 seconds.
                StartCoroutine(AlertJackpot(model.spinResult.Value));
                yield return new WaitForSeconds(3f);
                ClearPaylines();
            }
            SoundManager.Instance.PauseBGM();

            bool isDone = false;

            PopupManager.Instance.OpenCachedPopup<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID,
            (popup) =>
            {
                popup.Init(coins, winType,
                () =>
                {
                    isDone = true;
                });
            });

            // Polls each frame until the popup's completion callback sets isDone; only after that
            // does the background music resume.
            while (!isDone)
            {
                yield return null;
            }

            SoundManager.Instance.ResumeBGM();
            // Resets the LCD big-win flag once the popup has closed.
            lcdmsgAni.bBigwin = false;
        }


        private IEnumerator ChangeCoroutine()
        {
            SoundManager.Instance.PlayFX(
            solarlunarSfx.id,
            solarlunarSfx.audioClip,
            1f,
            1,
            0,
            0,
            0,
            false,
            0.3f);

            //SUN,MOON
            if (m_ReelController.GetReel(1).GetSymbol(2).ID == 512)
            {
                ShowSunBg();
            }
            else if (m_ReelController.GetReel(1).GetSymbol(2).ID == 64)
            {
                ShowLunarBg();
            }
            //MOON,SUN symbol hit 
            m_ReelController.GetReel(1).GetSymbol(2).SetState(JALNEDOR.Slot.SymbolState.ETC_1);


            yield return new WaitForSeconds(1f);
            // Clearing the flag here means the next round's wild detection starts from false.
            isWild = false;
        }

        private IEnumerator NudgeEffectCoroutine()
        {
            bool bSolar = false;
            List<int> nudgeReelList = new List<int> { };
            // With 64 in the middle, neighbours showing 32768 get the up effect and move by +y;
            // with 512 they get the down effect and move by -y.
            if (m_ReelController.GetReel(1).GetSymbol(2).ID == 64)
            {
                if (m_ReelController.GetReel(0).GetSymbol(2).ID == 32768)
                {
                    nudgeEffect[0].upNudgeEffect.gameObject.SetActive(true);
                    bSolar = false;
                    nudgeReelList.Add(0);
                }
                if (m_ReelController.GetReel(2).GetSymbol(2).ID == 32768)
                {
                    nudgeEffect[1].upNudgeEffect.gameObject.SetActive(true);
                    bSolar = false;
                    nudgeReelList.Add(2);
                }
            }
            else if (m_ReelController.GetReel(1).GetSymbol(2).ID == 512)
            {
                if (m_ReelController.GetReel(0).GetSymbol(2).ID == 32768)
                {
                    nudgeEffect[0].downNudgeEffect.gameObject.SetActive(true);
                    bSolar = true;
                    nudgeReelList.Add(0);
                }
                if (m_ReelController.GetReel(2).GetSymbol(2).ID == 32768)
                {
                    nudgeEffect[1].downNudgeEffect.gameObject.SetActive(true);
                    bSolar = true;
                    nudgeReelList.Add(2);
                }
            }

            // If no neighbour qualifies, no sound or effect plays and the coroutine ends at once.
            if (nudgeReelList.Count > 0)
            {
                SoundManager.Instance.PlayFX(
                nudgeSfx.id,
                nudgeSfx.audioClip,
                1f,
                1,
                0.8f,
                0,
                0,
                false,
                0.3f);
                yield return new WaitForSeconds(0.5f);

                // Starts after a 0.5 second lead-in; the 0.7 second wait below covers the 0.3
                // second tweens before the effects are hidden.
                for (int i = 0; i < nudgeReelList.Count; i++)
                {
                    Nudge(m_ReelController.GetReel(nudgeReelList[i]), bSolar);
                }

                yield return new WaitForSeconds(0.7f);

                // All four effects are hidden, whichever ones were shown.
                nudgeEffect[0].upNudgeEffect.gameObject.SetActive(false);
                nudgeEffect[0].downNudgeEffect.gameObject.SetActive(false);

                nudgeEffect[1].upNudgeEffect.gameObject.SetActive(false);
                nudgeEffect[1].downNudgeEffect.gameObject.SetActive(false);
            }
        }

        protected override void OnClickPayTable()
        {
            PopupManager.Instance.OpenCachedPopup<Slot8_PayTable>("Slot8_PayTable",
            (popup) =>
            {
                popup.Init();
            });

            base.OnClickPayTable();
        }


        /// <summary>
        /// Restores sprite 0 and hides both overlays, undoing ShowSunBg and ShowLunarBg.
        /// </summary>
        public void ShowIdleBg()
        {
            reelBg.sprite = bgSprite[0];
            bgObj[0].SetActive(false);
            bgObj[1].SetActive(false);
        }

        private void ShowSunBg()
        {
            reelBg.sprite = bgSprite[1];
            bgObj[0].SetActive(true);
            bgObj[1].SetActive(false);
        }

        private void ShowLunarBg()
        {
            reelBg.sprite = bgSprite[2];
            bgObj[0].SetActive(false);
            bgObj[1].SetActive(true);
        }


        /// <summary>
        /// Shifts every symbol of a reel, including extra slots 0 to 6, by 0.9 local units up or
        /// down over 0.3 seconds. It records the symbol that ResultState and AlertJackpot later
        /// mark as HIT.
        /// </summary>
        private void Nudge(JALNEDOR.Slot.Reel nudgeReel, bool bSolar)
        {
            float effectMoveY;
            if (bSolar)
            {
                effectMoveY = -1f;
            }
            else
            {
                effectMoveY = 1f;
            }

            if (effectMoveY == 1f)
            {
                // Moving +y records visible symbol 1; moving -y records visible symbol 3.
                moveSymbolList.Add(nudgeReel.GetSymbol(1));
                if (nudgeReel.GetSymbolIncludeExtraSymbols(0).ID == 32768)
                {
                    // When the extra slot about to come into view holds 32768, its ID is replaced
                    // by the ID from another slot of the same reel.
                    nudgeReel.SetSymbolIncludeExtraSymbols(0, nudgeReel.GetSymbolIncludeExtraSymbols(4).ID);
                }
            }
            else
            {
                moveSymbolList.Add(nudgeReel.GetSymbol(3));
                if (nudgeReel.GetSymbolIncludeExtraSymbols(6).ID == 32768)
                {
                    nudgeReel.SetSymbolIncludeExtraSymbols(6, nudgeReel.GetSymbolIncludeExtraSymbols(2).ID);
                }
            }

            for (int i = 0; i < 7; i++)
            {
                // The two-argument Vector3 sets local z to 0 as the target of each tween.
                nudgeReel.GetSymbolIncludeExtraSymbols(i).transform.DOLocalMove(new Vector3(
                    nudgeReel.GetSymbolIncludeExtraSymbols(i).transform.localPosition.x,
                    nudgeReel.GetSymbolIncludeExtraSymbols(i).transform.localPosition.y + (effectMoveY * 0.9f)), 0.3f);
            }
        }

        /// <summary>
        /// Repeats the hit marking and payline drawing of HitSymbolsAndDrawPaylinesCoroutine, with
        /// no sounds, coin counting or wait.
        /// </summary>
        private IEnumerator AlertJackpot(JALNEDOR.Slot.SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
                yield break;

            List<List<int>> data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (data != null)
            {
                for (int i = 0; i < moveSymbolList.Count; i++)
                {
                    moveSymbolList[i].SetState(JALNEDOR.Slot.SymbolState.HIT, 0);
                }
                HitSymbols(data);
                DrawPaylinesAll();
            }
        }
    }
}
