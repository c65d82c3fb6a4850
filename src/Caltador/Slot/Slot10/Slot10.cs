/*
 * Customises a slot machine built on JALNEDOR.Slot.SlotMachine. Entering the machine caches its
 * pay-table popup, scales three UI roots to 0.9 on 4:3 screens and places symbols for the screen
 * shape; exit removes the cache again. As each of the first three reels finishes slowing,
 * ChangeStateEtc1 reads the symbol at position 2 and either marks it ETC_1 with a matching special
 * sound or plays that reel's normal stop sound. ResultState runs the big-win popup first, then
 * symbol highlighting and win-coin reporting, multiplier, bucks, free-spin or payout and respin
 * steps, and finishes by setting m_State to IdleState.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Caltador.Slot.Slot10
{
	public class Slot10 : JALNEDOR.Slot.SlotMachine
	{
        /// <summary>
        /// SpinSfx picks index 0 or 1 at random, so this array needs at least two entries.
        /// </summary>
        public JALNEDOR.SFXAudioClipInfo[] spinSfx;
        /// <summary>
        /// ChangeStateEtc1 indexes this by reel number 0 to 2 and SpinStopSfx by its argument, so
        /// it needs an entry for every index passed in.
        /// </summary>
        public JALNEDOR.SFXAudioClipInfo[] stopSfx;
        /// <summary>
        /// Entries 0, 1 and 2 are paired with symbol IDs 64, 128 and 256 in ChangeStateEtc1, so all
        /// three must be assigned.
        /// </summary>
        public JALNEDOR.SFXAudioClipInfo[] wildstopSfx;
        /// <summary>
        /// Played only when OpenBigwinPopup reaches the jackpot threshold, after the background
        /// music has been paused.
        /// </summary>
        [SerializeField] private JALNEDOR.SFXAudioClipInfo alertJackpotSFX;

        public LedMsgAni ledinfoAni;
        /// <summary>
        /// OpenBigwinPopup starts its BigWin animation and sets its bBigwin flag back to false once
        /// the win popup has closed.
        /// </summary>
        public LcdMsgAni lcdmsgAni;	//LCD 및 LED 애니 관련 스크립트

        [SerializeField] private SymbolPosition_Setting symbolPositionSetting;  //해상도별 심볼 위치 세팅 상속 클래스

        /// <summary>
        /// t_machineUI, t_reelController and t_payLine are scaled together to 0.9 on 4:3 screens;
        /// on any other shape their scene scale is left as it is.
        /// </summary>
        [SerializeField] private Transform t_machineUI;
        [SerializeField] private Transform t_reelController;
        [SerializeField] private Transform t_payLine;

        //방지턱에의한 일부 그림 가림 방지
        protected override void OnSlotMachineEnter()
        {
            // Registering the cache before base entry lets OnClickPayTable open it at any time
            // while the machine is entered; OnSlotMachineExit removes the same key, so enter and
            // exit must stay paired.
            GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.AddPopupCache<Slot10_PayTable>(
                        CACHED_SLOT10_PAY_TABLE, JALNEDOR.Popup.PopupOptions.New(model.assetBundleName, "Slot10_PayTable", string.Empty));

            base.OnSlotMachineEnter();
            /*
             * 해상도비에 따른 UI스케일 변경
            */
            int phoneChk = 0;
            // Integer test for a 4:3 screen: for 1024x768, 1024/4 = 256 and 256*3 = 768, so the UI
            // is scaled; for 1920x1080, 480*3 = 1440, which is not 1080, so it is not. Division
            // truncates, so 1026x768 also gives 256 and passes.
            phoneChk = Screen.currentResolution.width / 4;
            if (phoneChk * 3 == Screen.currentResolution.height)
            {
                t_machineUI.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                t_reelController.localScale = new Vector3(0.9f, 0.9f, 0.9f);
                t_payLine.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
            symbolPositionSetting.SetSymbolPositionSetting();  // symbolPositionSetting 클래스를 상속받아 8:5, 4:3, 16:9 상황에 따른 심볼 위치 변경
        }
        protected override void OnSlotMachineExit()
        {
            GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.RemovePopupCache(CACHED_SLOT10_PAY_TABLE);
            base.OnSlotMachineExit();
        }
        #region override

        /// <summary>
        /// Keeps the machine in its entering state for a fixed two seconds, then moves to IdleState
        /// without checking anything else.
        /// </summary>
        protected override System.Collections.IEnumerator EnterState()
        {
            yield return new WaitForSeconds(2);
            m_State = JALNEDOR.Slot.SlotState.IdleState;
        }

        protected override void OnClickPayTable()
        {
            // Init runs in the open callback, so the pay table is re-initialised on each open;
            // base.OnClickPayTable is called after the open request.
            GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.OpenCachedPopup<Slot10_PayTable>(CACHED_SLOT10_PAY_TABLE, x => {
                x.Init();
            });

            base.OnClickPayTable();
        }

        /// <summary>
        /// Cache key shared by OnSlotMachineEnter, OnClickPayTable and OnSlotMachineExit; its value
        /// equals the asset name passed to PopupOptions.New.
        /// </summary>
        protected static readonly string CACHED_SLOT10_PAY_TABLE = "Slot10_PayTable";


        protected override void PlayNormalBGM()
        {
            base.PlayNormalBGM();
        }

        public void SpinSfx()
        {
            // The int overload of Random.Range excludes its upper bound, so rnd is 0 or 1.
            int rnd = Random.Range(0, 2);
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(spinSfx[rnd].id                          //spin SFX 입력
                                                                , spinSfx[rnd].audioClip
                                                                , 1f
                                                                , 1
                                                                , 0f
                                                                , 0f
                                                                , 0f
                                                                , false
                                                                , 0.3f);



        }

        public void SpinStopSfx(int n)
        {

            // n is used as a direct index into stopSfx, so callers must pass a value within the
            // array.
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(stopSfx[n].id           //stop SFX 입력
            , stopSfx[n].audioClip
            , 0.2f
            , 1
            , 0f
            , 0f
            , 0f
            , false
            , 0.3f);
        }



        /// <summary>
        /// The base big-win popup runs to completion first; only then do the LCD banner, tier
        /// selection, optional jackpot alert and the shared win popup follow.
        /// </summary>
        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));
            //빅윈 Start + ing + End 구현
            lcdmsgAni.BigWin();	//LCD 및 LED Bigwin 배너 애니 실행


            // Tier example with totalBet 50: 1,400 coins stays BIGWIN, 1,500 to 4,999 gives
            // MEGAWIN and 5,000 or more gives EPIKWIN.
            WinType winType = WinType.BIGWIN;
            if (coins >= model.totalBet.Value * 100)
            {
                winType = WinType.EPIKWIN;
            }
            else if (coins >= model.totalBet.Value * 30 && coins < model.totalBet.Value * 100)
            {
                winType = WinType.MEGAWIN;
            }

            // The jackpot test uses the line bet, not the total bet, and runs after the tiers, so
            // it overrides any of them: with lineBet 2, any win of 2,000 coins or more becomes
            // JACKPOT.
            if (coins >= model.lineBet.Value * 1000)
            {
                winType = WinType.JACKPOT;
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PauseBGM();
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(alertJackpotSFX.id
                                                                , alertJackpotSFX.audioClip
                                                                , 1f
                                                                , 1
                                                                , 0f
                                                                , 0f
                                                                , 0f
                                                                , false
                                                                , 0.3f);
                // StartCoroutine runs AlertJackpot synchronously up to its first yield, and it has
                // none after drawing, so the highlights and paylines appear at once; they stay for
                // the 3-second wait and are then cleared by ResetSymbols and ClearPaylines before
                // the win popup opens.
                StartCoroutine(AlertJackpot(model.spinResult.Value));
                yield return new WaitForSeconds(3f);
                ResetSymbols(true);
                ClearPaylines();
            }

            // The music is paused for every big-win tier, not only the jackpot, and is resumed
            // only after the popup's completion callback.
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PauseBGM();
            bool isDone = false;
            GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.OpenCachedPopup<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID, x =>
            {
                x.Init(coins, winType, () =>
                {
                    isDone = true;
                });
            });

            // Polls once per frame until the popup's Init callback sets isDone; ResultState, which
            // yields on this coroutine, stays blocked until then.
            while (isDone == false)
                yield return null;
            GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.ResumeBGM();
            lcdmsgAni.bBigwin = false;
        }

        protected override void OnReelSlowdownEndHandler(int reelIndex, JALNEDOR.Slot.Reel reel)
        {
            // Reels 0 to 2 each route to ChangeStateEtc1, which plays the stop sound; any other
            // index gets no sound here and goes straight to base.OnReelSlowdownEndHandler.
            switch (reelIndex) //정지 SFX,  정지 시  effecter의 심볼의 id를 받아 보너스는 슬롯스크립트와 별도로 출력되는 캔버스의 sfx_1일 경우 출력되지 않도록 출력 변경
            {
                case 0:
                    ChangeStateEtc1(reelIndex);
                    break;
                case 1:
                    ChangeStateEtc1(reelIndex);
                    break;
                case 2:
                    ChangeStateEtc1(reelIndex);
                    break;
            }

            base.OnReelSlowdownEndHandler(reelIndex, reel);
        }

        /// <summary>
        /// Reads the symbol at position 2 of the stopped reel: IDs 64, 128 and 256 switch that
        /// symbol to SymbolState.ETC_1 and play wildstopSfx entry 0, 1 or 2 respectively, and any
        /// other ID plays stopSfx[reelIndex] instead, so exactly one sound plays per reel stop.
        /// </summary>
        private void ChangeStateEtc1(int reelIndex)
        {
            if (reelController.GetReel(reelIndex).GetSymbol(2, false).ID == 64)
            {
                reelController.GetReel(reelIndex).GetSymbol(2, false).SetState(JALNEDOR.Slot.SymbolState.ETC_1, 0);
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX("wildstopSfx1"                                           //wild stop sfx
                                                                , wildstopSfx[0].audioClip
                                                                , 1f
                                                                , 1
                                                                , 0f
                                                                , 0f
                                                                , 0f
                                                                , false
                                                                , 0.3f);

            }
            else if (reelController.GetReel(reelIndex).GetSymbol(2, false).ID == 128)
            {
                reelController.GetReel(reelIndex).GetSymbol(2, false).SetState(JALNEDOR.Slot.SymbolState.ETC_1, 0);
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX("wildstopSfx2"
                                                                 , wildstopSfx[1].audioClip
                                                                 , 1f
                                                                 , 1
                                                                 , 0f
                                                                 , 0f
                                                                 , 0f
                                                                 , false
                                                                 , 0.3f);
            }

            else if (reelController.GetReel(reelIndex).GetSymbol(2, false).ID == 256)
            {
                reelController.GetReel(reelIndex).GetSymbol(2, false).SetState(JALNEDOR.Slot.SymbolState.ETC_1, 0);
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX("wildstopSf3"
                                                                 , wildstopSfx[2].audioClip
                                                                 , 1f
                                                                 , 1
                                                                 , 0f
                                                                 , 0f
                                                                 , 0f
                                                                 , false
                                                                 , 0.3f);
            }

            else
                GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(stopSfx[reelIndex].id
                                                                 , stopSfx[reelIndex].audioClip
                                                                 , 0.2f
                                                                 , 1
                                                                 , 0f
                                                                 , 0f
                                                                 , 0f
                                                                 , false
                                                                 , 0.3f);
        }

        private IEnumerator AlertJackpot(JALNEDOR.Slot.SpinResult spinData)
        {
            // With highlighting set to NONE, the jackpot alert shows nothing.
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
                yield break;

            // PAYLINES mode uses the hit list that leaves out non-existent lines; any other mode
            // that is not NONE uses the full hit list.
            List<List<int>> insResultData = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (insResultData != null)
            {
                HitSymbols(insResultData, true, 0, 0, false);
                DrawPaylinesAll();
            }
        }

        protected override IEnumerator ResultState()
        {
            m_CurrentSpinResult = model.spinResult.Value;

            JALNEDOR.Slot.SpinResult spinData = model.spinResult.Value;

            // Sticky symbols are cleared only when the option is on, some are present, and this
            // spin does not trigger a respin.
            if (removeAllStickySymbolsNoRespin && ContainsStickySymbols() && !model.isRespinTrigger)
            {
                RemoveAllStickySymbols();
            }

            // winCoinsType chooses between the full win and the win that leaves out non-existent
            // lines; the same value decides the big-win test and whether a payout happens below.
            ulong totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

            // The big-win popup is shown before the winning symbols are highlighted, and
            // ResultState waits until it closes.
            if (IsBigWin(totalWinCoin))
            {
                yield return StartCoroutine(OpenBigwinPopup(totalWinCoin));
            }

            yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));

            yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));

            yield return StartCoroutine(BucksCoroutine(spinData));

            ClearPaylines();

            // During free spins FreespinCoroutine takes over; EarnCoin is called only outside free
            // spins, crediting totalEarnCoin rather than totalWinCoin, followed by a one-second
            // pause.
            if (model.isFreeSpin.Value)
            {
                yield return StartCoroutine(FreespinCoroutine(spinData));
            }
            else
            {
                if (totalWinCoin > 0)
                {
                    EarnCoin(model.spinResult.Value.totalEarnCoin);
                    yield return new WaitForSeconds(1f);
                }
            }

            if (model.isRespinTrigger)
            {
                yield return StartCoroutine(RespinCoroutine(spinData));
            }
            else
            {
                if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
                    SetMode(freespinMode);
                else
                    SetMode(normalMode);

                // The looping highlight starts outside free spins, or when free spins have just
                // ended and saveBeforeFreespinSymbols is false, and in either case only while auto
                // spin is off.
                if (!model.isFreeSpin.Value || (model.isFreeSpinEnd.Value && !saveBeforeFreespinSymbols))
                {
                    if (!model.activateAutoSpin.Value)
                        StartLoopHitSymbolsAndDrawPaylines();
                }
            }

            // Set only after every awaited step above has finished, so the machine becomes idle
            // once the whole result sequence is done.
            m_State = JALNEDOR.Slot.SlotState.IdleState;
        }

        /// <summary>
        /// Highlights the hit symbols with their win and stop sounds, then works out two amounts:
        /// winCoins, passed to OnWinSpin and turned into a running total during free spins or kept
        /// respins, and oriWinCoins, this spin's own win shown by ShowInstantWinCoins.
        /// </summary>
        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(JALNEDOR.Slot.SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
                yield break;

            List<List<int>> insResultData = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (insResultData != null)
            {
                HitSymbols(insResultData, true, 0, 0, false);
                DrawPaylinesAll();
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
                    // With winCoinsType ALL the bracket is zero, so winCoins equals the free-spin
                    // total; otherwise it subtracts the excluded part, e.g. totalWinCoin 500,
                    // excluded-line figure 400 and free-spin total 3,000 give 3,000 - 100 = 2,900.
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
                    ulong restWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

                    // Swaps this spin's multiplied win for its pre-multiplier win inside the
                    // running total: free-spin total 3,000, multiplied win 600 and pre-multiplier
                    // win 200 give 2,400 + 200 = 2,600.
                    winCoins = (model.totalFreespinWinCoin.Value - restWinCoin) + winCoins;
                }
                else if (keepWinCoinWhileRespin && model.isRespin)
                {
                    ulong restWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

                    winCoins = (model.totalRespinWinCoin.Value - restWinCoin) + winCoins;
                }
            }

            // Jackpot coins are added to both amounts, so a jackpot alone still triggers OnWinSpin
            // and ShowInstantWinCoins.
            winCoins += spinData.totalJackpotCoin;
            oriWinCoins += spinData.totalJackpotCoin;

            if (winCoins > 0)
            {
                // Equivalent to being outside free spins or this spin winning something itself; a
                // free spin with no win of its own does not report the running total again.
                if (!model.isFreeSpin.Value || (model.isFreeSpin.Value && oriWinCoins > 0))
                {
                    OnWinSpin(winCoins);
                }
            }

            if (oriWinCoins > 0)
            {
                ShowInstantWinCoins(oriWinCoins);
            }

            if (insResultData != null)
            {
                // The 1.3-second pause happens only when hit data was highlighted.
                yield return new WaitForSeconds(1.3f);
            }
        }
        #endregion
	}
}
