/*
 * Runs the fourth Caltador slot machine on top of the shared SlotMachine state flow (idle, spin,
 * result), adding its own sounds, reel decorations, jackpot-letter scoring and a free-spin
 * feature. While reels slow down, jackpot letters and scatters are counted into per-spin fields.
 * ResultState and OpenBigwinPopup read those counts, and ResultState resets them to zero at its
 * end. When a result reports freeGame 2, the player picks a multiplier option in a popup, the
 * choice goes to the server through RequestSlotChoice, and the returned JSON sets the free-spin
 * totals before the first free spin runs inline. The chosen multiplier (choiceNum) later decides
 * how free-spin wins are split and scaled up on screen.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using JALNEDOR;
using JALNEDOR.Slot;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using Caltador.Scene;
using Caltador.Model;
using Caltador.Popup;

namespace Caltador.Slot.Slot4
{
    public class Slot4 : JALNEDOR.Slot.SlotMachine
    {
        // Popup
        private const string POPUP_PAYTABLE = "Slot4_PayTable";
        private const string POPUP_FREESPIN_INTRO = "Slot4_FreeSpinIntroPopUp";
        private const string POPUP_FREESPIN_ANI = "Slot4_FreePopup";

        /// <summary>
        /// Sets the symbol positions for the reels; applied once on entry through
        /// SetSymbolPositionSetting.
        /// </summary>
        [SerializeField] SymbolPosition_Setting symbolPositionSetting;
        [SerializeField] Slot4_TopLcdInfo topLcdInfo;
        [SerializeField] Slot4_UIManager uiManager;
        /// <summary>
        /// Two spin sounds; PlaySpinSFX picks index 0 or 1 at random, so this array needs at least
        /// two entries.
        /// </summary>
        [SerializeField] SFXAudioClipInfo[] spin_Sfx;
        [SerializeField] SFXAudioClipInfo alertJackpotSFX;
        /// <summary>
        /// Indexed 0, 1, 2 for the J, A and T jackpot letters in OnReelSlowdownEndHandler.
        /// </summary>
        [SerializeField] SFXAudioClipInfo[] jackpotStopSFX;
        /// <summary>
        /// Indexed by scatterCount / 2, so entries 0, 1 and 2 match scatters on reels 0, 2 and 4.
        /// </summary>
        [SerializeField] SFXAudioClipInfo[] scatterStopSfx;
        [SerializeField] SFXAudioClipInfo freeStartSfx;
        [SerializeField] SFXAudioClipInfo freeChoiceSfx;
        [SerializeField] SFXAudioClipInfo freeUpCount;
        [SerializeField] SFXAudioClipInfo freeMsgSfx;
        [SerializeField] SFXAudioClipInfo multipleSFX;
        /// <summary>
        /// Filled in reverse from the five progressive values in Init, so m_Texts[0] shows
        /// progs[4].
        /// </summary>
        [SerializeField] Text[] m_Texts;

        private CaltadorSlotModel m_CaltadorSlotModel;
        private BaseSlotModel m_SlotModel;
        private bool m_IsFirst;

        /// <summary>
        /// Number of reels that stopped with a jackpot-range symbol during the current spin; reset
        /// in ResultState.
        /// </summary>
        private int jackPotCount;
        /// <summary>
        /// Weighted letter score for the current spin (J adds 1, A adds 2, T adds 3); 9 marks a
        /// jackpot in OpenBigwinPopup, and 5 or more shows the top LCD win effect.
        /// </summary>
        private int jackpotNumCount;
        /// <summary>
        /// Next reel index that may count a scatter, stepping 0, 2, 4; also gives twice the index
        /// into scatterStopSfx.
        /// </summary>
        private int scatterCount;

        /// <summary>
        /// Set by ChoiceClick and polled by ChoicePopupCoroutine, which clears it once the choice
        /// is sent.
        /// </summary>
        private bool bClick;
        /// <summary>
        /// Chosen free-spin option; 2 or 3 makes HitSymbolsAndDrawPaylinesCoroutine divide the
        /// displayed win and then scale it back up.
        /// </summary>
        private int choiceNum;
        /// <summary>
        /// Total free spins awarded so far; IdleState subtracts the used count from it to get the
        /// remaining spins, and FreespinCoroutine compares it with model.freeSpins to detect a
        /// retrigger.
        /// </summary>
        private int m_FreespinTotalCount;

        [SerializeField] Slot4_FreePopupAni freePopup;
        [SerializeField] Slot4_FreeSpinLCD m_FreeSpinLCD;
        [SerializeField] GameObject freeBg;
        /// <summary>
        /// Forces the pad layout in SetResolutionDeco whatever the screen size.
        /// </summary>
        [SerializeField] bool testPad;
        [SerializeField] GameObject padUI;

        // Deco
        [SerializeField] GameObject machineObj;
        [SerializeField] GameObject reelConObj;
        [SerializeField] GameObject titleObj;
        [SerializeField] GameObject bgBackObj;
        [SerializeField] GameObject[] payLineObj;
        [SerializeField] GameObject lcdObj;

        //Gojo
        [SerializeField] Animator[] gojoAni;

        // Control the saved data of choice freespins
        private JsonData tempJson;

        /// <summary>
        /// Running game scene, used to reach the bottom win-coin HUD when free-spin wins are
        /// multiplied.
        /// </summary>
        private GameScene scene;

        protected override void OnSlotMachineEnter()
        {
            // The model is cast before base entry, so the Caltador extras are ready for any
            // callbacks the base class runs.
            m_CaltadorSlotModel = (model as CaltadorSlotModel);
            base.OnSlotMachineEnter();

            // Subscribes to the progressive values; needs model already set by the base entry.
            Init(model);
            AddPopups();

            freePopup.Init();
            m_FreeSpinLCD.Init();
            // Moving the free-spin LCD to last sibling draws it above its sibling UI.
            m_FreeSpinLCD.transform.SetAsLastSibling();

            this.symbolPositionSetting.SetSymbolPositionSetting();

            SetResolutionDeco();
            // Taken at the end of entry; HitSymbolsAndDrawPaylinesCoroutine reads scene.slotUI, so
            // it is needed before any multiplied free-spin win.
            scene = Caltador.Scene.Scene.runningScene as Caltador.Scene.GameScene;
        }

        protected override void OnSlotMachineExit()
        {
            // Clears the popup caches by the same keys used when opening them.
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache(POPUP_PAYTABLE);
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache(POPUP_FREESPIN_INTRO);

            base.OnSlotMachineExit();
        }

        /// <summary>
        /// On re-entering an active free-spin session, shows the free background and restores the
        /// total so IdleState can compute remaining spins.
        /// </summary>
        protected override void HandlingReentryFreespins()
        {
            base.HandlingReentryFreespins();
            freeBg.gameObject.SetActive(true);
            m_FreespinTotalCount = model.freeSpins.Value;
        }

        /// <summary>
        /// Detects a 4:3 screen by integer division: for 2048x1536, 2048 / 4 = 512 and 512 * 3 =
        /// 1536, so the pad layout is used; for 1920x1080, 480 * 3 = 1440, so the layout is left as
        /// is.
        /// </summary>
        private void SetResolutionDeco()
        {
            int normal = 0;

            normal = Screen.currentResolution.width / 4;

            if (normal * 3 == Screen.currentResolution.height || testPad == true) // Pad view
            {
                padUI.SetActive(true);
                machineObj.transform.localPosition = new Vector3(0.0f, -0.5f, 0.0f);
                reelConObj.transform.localPosition = new Vector3(0.0f, -0.65f, -5.5f);
                machineObj.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
                reelConObj.transform.localScale = new Vector3(0.85f, 0.85f, 1.0f);
                titleObj.transform.localPosition = new Vector3(0.0f, 220.0f, titleObj.transform.localPosition.z);
                padUI.transform.localPosition = new Vector3(0.0f, -55.0f, padUI.transform.localPosition.z);
                bgBackObj.transform.localPosition = new Vector3(0.0f, -0.65f, -1.0f);
                payLineObj[0].transform.localPosition = new Vector3(-3.7f, 0.0f, -10.0f);
                payLineObj[1].transform.localPosition = new Vector3(3.7f, 0.0f, -10.0f);
                lcdObj.transform.localPosition = new Vector3(0.0f, -235.0f);
                lcdObj.transform.localScale = new Vector3(0.9f, 0.9f);
            }
        }

        /// <summary>
        /// Mirrors the model's progressive values into the five text fields and the top LCD each
        /// time they change.
        /// </summary>
        public void Init(BaseSlotModel model)
        {
            m_SlotModel = model;
            m_IsFirst = true;

            // One array is reused for every update, so ChangeEarnCoinArray receives the same
            // instance each time with new contents.
            string[] earnArray = new string[5];

            m_SlotModel.progs.AsObservable()
            .DistinctUntilChanged()
            .Subscribe((val) =>
            {
                // Reads progs indices 4 down to 0 into slots 0 to 4, so val must hold at least
                // five entries.
                for (int i = 4; i >= 0; i--)
                {
                    m_Texts[4 - i].text = val[i].ToString("n0");
                    earnArray[4 - i] = val[i].ToString("n0");
                }

                topLcdInfo.ChangeEarnCoinArray(earnArray);

                if (m_IsFirst)
                {
                    m_IsFirst = false;
                }

            }).AddTo(this.gameObject);
        }

        protected override void OnClickPayTable()
        {
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Caltador.Popup.PayTable>(POPUP_PAYTABLE,
            (popup) =>
            {
                popup.Init();
            });
        }

        public void AddPopups()
        {
            // Registers the pay table popup from this machine's asset bundle so OnClickPayTable
            // can open it from the cache.
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Caltador.Popup.PayTable>(POPUP_PAYTABLE, PopupOptions.New(model.assetBundleName, POPUP_PAYTABLE,
            string.Empty, 0.75f, 0, false, string.Empty), true);
        }

        protected override void PlaySpinSFX()
        {
            int i = 0;
            // The int overload excludes the upper bound, so i is 0 or 1.
            i = Random.RandomRange(0, 2);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(spin_Sfx[i].id, spin_Sfx[i].audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
        }

        /// <summary>
        /// Scores one stopped reel by scanning its three visible rows and handling only the first
        /// jackpot or scatter symbol it finds.
        /// </summary>
        protected override void OnReelSlowdownEndHandler(int reelIndex, Reel reel)
        {
            bool bStop = false;
            for (int i = 0; i < 3; i++)
            {
                // IDs at or above the J letter count as jackpot symbols; each one raises
                // jackPotCount, but only J, A and T add to jackpotNumCount. Example: reels
                // stopping on T, T and T give 3 + 3 + 3 = 9, which is a jackpot.
                if (reel.GetSymbol(i).ID >= Caltador.Slot.Slot4.SymbolType.JACKPOT_LETTER_J.GetHashCode())
                {
                    reel.GetSymbol(i).SetState(SymbolState.ETC_1);
                    switch (reel.GetSymbol(i).ID)
                    {
                        case (int)Caltador.Slot.Slot4.SymbolType.JACKPOT_LETTER_J:
                            {
                                jackpotNumCount++;
                                GameObjectSingleton<SoundManager>.Instance.PlayFX
                                    (jackpotStopSFX[0].id, jackpotStopSFX[0].audioClip,
                                    1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
                            }
                            break;
                        case (int)Caltador.Slot.Slot4.SymbolType.JACKPOT_LETTER_A:
                            {
                                jackpotNumCount += 2;
                                GameObjectSingleton<SoundManager>.Instance.PlayFX
                                    (jackpotStopSFX[1].id, jackpotStopSFX[1].audioClip,
                                    1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
                            }
                            break;
                        case (int)Caltador.Slot.Slot4.SymbolType.JACKPOT_LETTER_T:
                            {
                                jackpotNumCount += 3;
                                GameObjectSingleton<SoundManager>.Instance.PlayFX
                                    (jackpotStopSFX[2].id, jackpotStopSFX[2].audioClip,
                                    1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
                            }
                            break;
                        default:
                            break;
                    }
                    jackPotCount++;
                    bStop = true;
                    // Leaves the row loop, so a reel adds at most one letter to the score.
                    break;
                }
                else
                {
                    // A scatter counts only when this reel is the next expected one. Example: a
                    // scatter on reel 0 plays scatterStopSfx[0] and sets scatterCount to 2, and
                    // then reel 2 plays [1]. If reel 0 has no scatter, scatterCount stays 0 and no
                    // later reel can match.
                    if (reel.GetSymbol(i).ID == Caltador.Slot.Slot4.SymbolType.FREE_SPIN.GetHashCode() &&
                        scatterCount == reelIndex)
                    {
                        int num = scatterCount / 2;
                        reel.GetSymbol(i).SetState(SymbolState.ETC_1);
                        GameObjectSingleton<SoundManager>.Instance.PlayFX
                            (scatterStopSfx[num].id, scatterStopSfx[num].audioClip,
                            1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);

                        scatterCount += 2;
                        bStop = true;
                        break;
                    }
                }
            }

            base.OnReelSlowdownEndHandler(reelIndex, reel);
        }

        /// <summary>
        /// Polls each frame, starts the next spin for respins, free spins or auto spin, and moves
        /// to SpinState once the reels report spinning.
        /// </summary>
        protected override IEnumerator IdleState()
        {
            while (m_State == SlotState.IdleState)
            {
                if (model.isRespinTrigger)
                {
                    Spin();
                }
                else if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
                {
                    // Remaining spins shown on the LCD before the next free spin. Example: a total
                    // of 10 with freeSpinCount 3 shows 10 - 3 - 1 = 6.
                    if (m_CurrentSpinResult != null && m_CurrentSpinResult.Value == model.spinResult)
                    {
                        yield return StartCoroutine(SetFreespins(true, m_FreespinTotalCount - model.freeSpinCount.Value - 1, m_FreespinTotalCount));
                    }
                    else
                    {
                        yield return StartCoroutine(SetFreespins(true, m_FreespinTotalCount - model.freeSpinCount.Value - 1, m_FreespinTotalCount, false));
                    }
                    Spin();
                }
                else if (model.activateAutoSpin.Value)
                {
                    // Auto spin keeps going only while CheckCoin passes; otherwise the more-coin
                    // flow opens and auto spin is switched off.
                    if (CheckCoin() == true)
                    {
                        StopLoopHitSymbolsAndDrawPaylines();
                        Spin();
                    }
                    else
                    {
                        MoreCoin();
                        model.activateAutoSpin.Value = false;
                    }
                }

                // Spin starts the reels, and the state changes only when the reel controller
                // confirms it.
                if (reelController.IsSpin() == true)
                {
                    m_State = SlotState.SpinState;
                }

                yield return null;
            }
        }

        /// <summary>
        /// Starts spin visuals and sound, clears the last win, then waits each frame until a new
        /// server result arrives, stops the reels once, and leaves when they stop.
        /// </summary>
        protected override IEnumerator SpinState()
        {
            uiManager.ReelLightSpinAni();
            uiManager.ReelDiaSpinAni();

            if (topLcdInfo.isWinEffect == true)
            {
                topLcdInfo.DiableWinEffect();
            }
            PlaySpinSFX();
            HideInstantWinCoinsText();
            ClearPaylines();
            StopLoopHitSymbolsAndDrawPaylines();
            OnWinSpin(0);

            if (keepWinCoinWhileRespin)
            {
                if ((!model.isFreeSpin.Value && !model.isRespinTrigger) ||
                    (model.isFreeSpinEnd.Value && !model.isRespinTrigger) ||
                    (model.isRespinEnd && (!model.isFreeSpin.Value || model.isFreeSpinEnd.Value)) ||
                    (model.isFreeSpinEnd.Value && model.isRespinTrigger))
                {
                    OnWinSpin(0);
                }
            }
            else
            {
                if (!model.isFreeSpin.Value)
                {
                    OnWinSpin(0);
                }
            }

            // Symbols are reset only when no sticky symbols are on the reels.
            ResetSymbols(!ContainsStickySymbols());

            bool isForceStop = false;
            bool isStop = false;
            while (m_State == SlotState.SpinState)
            {
                // The force-stop handler runs at most once per spin.
                if (!isForceStop && reelController.IsForceStop() == true)
                {
                    isForceStop = true;
                    OnForceStopHandler();
                }

                if (!reelController.IsSpin())
                {
                    m_State = SlotState.EndSpinState;
                }

                if (!isStop)
                {
                    if (model.spinResult != null)
                    {
                        // A result equal to the one already handled is ignored, so the reels keep
                        // spinning until a new result value arrives.
                        if (m_CurrentSpinResult == null || m_CurrentSpinResult.Value != model.spinResult.Value)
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
        /// Presents one finished spin: big win popup, hit lines, multipliers, bucks and coin
        /// payout, and then the free-spin choice flow when the result asks for it. It ends by
        /// picking the next mode and resetting the per-spin counters.
        /// </summary>
        protected override IEnumerator ResultState()
        {
            m_CurrentSpinResult = model.spinResult.Value;
            var spinData = model.spinResult.Value;

            if (removeAllStickySymbolsNoRespin && ContainsStickySymbols() && !model.isRespinTrigger)
            {
                RemoveAllStickySymbols();
            }

            // The ALL setting pays every win; otherwise wins on lines that are not present are
            // left out.
            ulong totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

            if (IsBigWin(totalWinCoin))
            {
                yield return StartCoroutine(OpenBigwinPopup(totalWinCoin));
            }

            if (totalWinCoin > 0)
            {
                uiManager.ReelLightWinAni();
                uiManager.ReelDiaWinAni();
            }

            yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));
            yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));
            yield return StartCoroutine(BucksCoroutine(spinData));
            ClearPaylines();

            if (totalWinCoin > 0)
            {
                EarnCoin(model.spinResult.Value.totalEarnCoin);
                yield return new WaitForSeconds(1.0f);
            }

            // freeGame 2 starts the choice-based free-spin feature. The Gojo animators blink
            // during the 2.5 second sound, then they are hidden before the choice popup.
            if (m_CurrentSpinResult != null && m_CurrentSpinResult.Value.freeGame == 2)
            {
                ReelGojoBlink();
                GameObjectSingleton<SoundManager>.Instance.PlayFX
                    (freeStartSfx.id, freeStartSfx.audioClip,
                    1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
                yield return new WaitForSeconds(2.5f);
                freeBg.SetActive(true);

                for(int i = 0; i < 3; i++)
                {
                    gojoAni[i].gameObject.SetActive(false);
                    gojoAni[i].StopPlayback();
                }

                // After this returns, tempJson holds the server reply to the choice, or null if
                // none came.
                yield return StartCoroutine(ChoicePopupCoroutine());
                {
                    // The "freespin" value becomes the session total, and "freeindx" is treated as
                    // spins already used.
                    m_FreespinTotalCount = JsonWrapper.GetInt(tempJson, "freespin", 0);
                    int freespinCount = JsonWrapper.GetInt(tempJson, "freeindx", 0);

                    // The LCD first shows the full total with animation, then waits 0.1 s per free
                    // spin plus 0.5 s (10 spins wait 1.5 s) before showing the remaining count.
                    yield return StartCoroutine(SetFreespins(true, m_FreespinTotalCount, m_FreespinTotalCount, true));
                    yield return new WaitForSeconds(model.freeSpins.Value * 0.1f + 0.5f);
                    yield return StartCoroutine(SetFreespins(true, m_FreespinTotalCount - freespinCount, m_FreespinTotalCount));
                    // The first free spin uses the choice reply, and SpinState runs inline here,
                    // so the reels stop inside this coroutine.
                    Spin(false, tempJson);
                    m_State = SlotState.SpinState;
                    yield return StartCoroutine(SpinState());

                    { // copy from slot machine result state
                        m_CurrentSpinResult = model.spinResult.Value;
                        var spinData2 = model.spinResult.Value;

                        ulong totalWinCoin2 = winCoinsType == ResultWincoinsType.ALL ? spinData2.totalWinCoin : spinData2.totalWinCoinExceptNotExistLine;

                        if (IsBigWin(totalWinCoin2))
                        {
                            yield return StartCoroutine(OpenBigwinPopup(totalWinCoin2));
                        }

                        if (totalWinCoin2 > 0)
                        {
                            uiManager.ReelLightWinAni();
                            uiManager.ReelDiaWinAni();
                        }

                        yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData2));
                        yield return StartCoroutine(MultiplySymbolsCoroutine(spinData2));
                        yield return StartCoroutine(BucksCoroutine(spinData2));

                        if (totalWinCoin2 > 0)
                        {
                            EarnCoin(model.spinResult.Value.totalEarnCoin);
                            yield return new WaitForSeconds(1.0f);
                        }
                    }
                }
            }

            // Runs after any choice flow, so a free-spin start, retrigger or end in this result is
            // handled next.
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
                // Stay in free-spin mode while a session is still running; otherwise go back to
                // normal mode.
                if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
                {
                    SetMode(freespinMode);
                }
                else
                {
                    SetMode(normalMode);
                }

                // Looping win lines restart after normal spins, and after a free-spin end when the
                // pre-free symbols are not restored.
                if (!model.isFreeSpin.Value || (model.isFreeSpinEnd.Value && !saveBeforeFreespinSymbols))
                {
                    StartLoopHitSymbolsAndDrawPaylines();
                }
            }

            m_State = SlotState.IdleState;
            // The counters are cleared here, after OpenBigwinPopup has read jackpotNumCount, so
            // the next spin's reel stops start from zero.
            jackpotNumCount = 0;
            jackPotCount = 0;
            scatterCount = 0;

            if (!model.activateAutoSpin.Value)
            {
                uiManager.ReelLightIdleAni();
                uiManager.ReelDiaIdleAni();
            }
        }

        /// <summary>
        /// Highlights winning symbols and paylines and works out two values: winCoins, a running
        /// total used only to decide whether a win happened, and oriWinCoins, this spin's win plus
        /// jackpot coins, which is shown to the player.
        /// </summary>
        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
            {
                yield break;
            }

            var data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (data != null)
            {
                HitSymbols(data);
                DrawPaylinesAll();
            }

            ulong winCoins = 0;
            ulong oriWinCoins = 0;

            if (multiplyType == ResultMultiplyAnimationType.NONE)
            {
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value)
                {
                    // During free spins the running value is the session total with this spin's
                    // excluded lines taken out.
                    winCoins = model.totalFreespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                }
                else if (keepWinCoinWhileRespin && model.isRespin)
                {
                    winCoins = model.totalRespinWinCoin.Value - (spinData.totalWinCoin - winCoins);
                }
            }
            else
            {
                // With a multiply animation the win starts from the pre-multiplier amount, and the
                // session total is shifted by the gap between the two.
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;

                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value)
                {
                    ulong totalWinCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

                    winCoins = (model.totalFreespinWinCoin.Value - totalWinCoins) + winCoins;
                }
                else if (keepWinCoinWhileRespin && model.isRespin)
                {
                    ulong totalWinCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

                    winCoins = (model.totalRespinWinCoin.Value - totalWinCoins) + winCoins;
                }
            }

            winCoins += spinData.totalJackpotCoin;
            oriWinCoins += spinData.totalJackpotCoin;

            // With option 2 or 3 the shown win is first divided by that factor and later
            // multiplied back on the HUD. Example: choice 3 and a 900-coin win shows 300, and then
            // the HUD is set to 900.
            if (model.isFreeSpin.Value)
            {
                switch (choiceNum)
                {
                    case 2:
                        oriWinCoins = oriWinCoins / 2;
                        break;
                    case 3:
                        oriWinCoins = oriWinCoins / 3;
                        break;
                }
            }

            if (winCoins > 0)
            {
                // In free spins the win is reported only when this spin has its own win, not when
                // only the session total is above zero.
                if (!model.isFreeSpin.Value ||
                    (model.isFreeSpin.Value && oriWinCoins > 0))
                {
                    OnWinSpin(oriWinCoins);
                }
            }

            if (oriWinCoins > 0)
            {
                ShowInstantWinCoins(oriWinCoins);
                PlayWinAndStopSFXSequence();
                // Waits for the win sound plus 0.2 s before any multiplier step.
                yield return new WaitForSeconds(winSfxDurationTime + 0.2f);
            }

            // The multiplier step runs only for a free-spin win with option 2 or 3, and it writes
            // straight to the scene's win-coin HUD.
            if(model.isFreeSpin.Value && oriWinCoins > 0 && choiceNum > 1)
            {
                yield return new WaitForSeconds(0.5f);
                switch (choiceNum)
                {
                    case 2:
                        scene.slotUI.bottomUI.winCoinHUD.SetWinCoins(oriWinCoins * 2);
                        break;
                    case 3:
                        scene.slotUI.bottomUI.winCoinHUD.SetWinCoins(oriWinCoins * 3);
                        break;
                    default:
                        break;
                }

                GameObjectSingleton<SoundManager>.Instance.PlayFX
                    (multipleSFX.id, multipleSFX.audioClip,
                    1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);

                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// Shows or hides the free-spin LCD and then sets its counter. The 1.5 second wait happens
        /// only when the LCD was hidden, so later updates set the count at once.
        /// </summary>
        IEnumerator SetFreespins(bool isOn, int freeCount, int totalCount, bool bAnim = false)
        {
            if (isOn)
            {
                if (m_FreeSpinLCD.IsShow == false)
                {
                    m_FreeSpinLCD.Show(true, bAnim);

                    yield return new WaitForSeconds(1.5f);
                }
            }
            else
            {
                m_FreeSpinLCD.Show(false, bAnim);
            }

            m_FreeSpinLCD.SetFreeSpinCount(freeCount, bAnim);
        }

        /// <summary>
        /// Handles a free-spin start, end or retrigger. A retrigger is found when the model's total
        /// is larger than the stored total.
        /// </summary>
        protected override IEnumerator FreespinCoroutine(SpinResult spinData)
        {
            if (model.isFreeSpinStart.Value)
            {
                if (saveBeforeFreespinSymbols) SaveSymbols();

                yield return StartCoroutine(ShowScatterSymbols());
                SetMode(freespinMode);
            }
            else if (model.isFreeSpinEnd.Value)
            {
                // At the end the LCD hides and the result popup closes before the stored total is
                // cleared, so the next session's retrigger check starts from zero.
                yield return StartCoroutine(SetFreespins(false, 0, model.freeSpins.Value, true));
                yield return StartCoroutine(OpenFreespinsResultPopup());
                m_FreespinTotalCount = 0;
                freeBg.SetActive(false);
                SetMode(normalMode);

                if (saveBeforeFreespinSymbols)
                {
                    LoadSymbols();
                    HideHighlightPanel();
                }
            }
            else if (model.freeSpins.Value > m_FreespinTotalCount)
            {
                // Stores the larger total first, so this branch runs once for each retrigger.
                m_FreespinTotalCount = model.freeSpins.Value;

                yield return StartCoroutine(ShowScatterSymbols());
                yield return StartCoroutine(ShowRetriggerPopupCoroutine());
                // Shows the remaining spins with the new total, then waits 0.1 s per free spin
                // plus 0.5 s.
                yield return StartCoroutine(SetFreespins(true,m_FreespinTotalCount - model.freeSpinCount.Value, m_FreespinTotalCount, true));
                yield return new WaitForSeconds(model.freeSpins.Value * 0.1f + 0.5f);
            }
        }

        /// <summary>
        /// Builds one list per reel with the row index of every scatter symbol in the active rows,
        /// and puts all of them in the HIT state behind the highlight panel.
        /// </summary>
        protected override IEnumerator ShowScatterSymbols()
        {
           ResetSymbols(hideHighlightSymbols: false);

            List<List<int>> indexList = new List<List<int>>();
            for (int i = 0; i < reelController.GetCount(); ++i)
            {
                var list = new List<int>();
                indexList.Add(list);

                var reel = reelController.GetReel(i);
                for (int j = 0; j < reel.activeSymbolCount; ++j)
                {
                    if (reel.GetSymbol(j, true).scatter)
                    {
                        list.Add(j);
                    }
                }
            }

            ShowHighlightPanel();
            reelController.SetSymbolsStateOnAllReels(indexList, SymbolState.HIT);

            PlayScatterHitSFX();

            yield return new WaitForSeconds(symbolAnimationTime);
        }

        /// <summary>
        /// Shows the retrigger popup for 4 seconds. choiceNum is read from the Caltador extras when
        /// they are present; otherwise it keeps its earlier value.
        /// </summary>
        public IEnumerator ShowRetriggerPopupCoroutine()
        {
            freePopup.gameObject.SetActive(true);

            if (m_CaltadorSlotModel.caltadorExtras != null)
            {
                choiceNum = JsonWrapper.GetInt(m_CaltadorSlotModel.caltadorExtras, "choice", 0);
            }

            freePopup.ShowRetriggerPopup(choiceNum);

            GameObjectSingleton<SoundManager>.Instance.PlayFX
                    (freeStartSfx.id, freeStartSfx.audioClip,
                    1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
            yield return new WaitForSeconds(4.0f);

            freePopup.gameObject.SetActive(false);
        }

        /// <summary>
        /// Clears the earlier choice, shows the choice popup and waits frame by frame for
        /// ChoiceClick, then plays the end animation, sends the choice and clears bClick so the
        /// next popup can take input.
        /// </summary>
        public IEnumerator ChoicePopupCoroutine()
        {
            choiceNum = 0;
            freePopup.gameObject.SetActive(true);
            freePopup.Show(true);

            while (!bClick)
            {
                yield return null;
            }

            freePopup.choiceBody.Play("FreePopupEndAni");

            yield return new WaitForSeconds(1.0f);
            freePopup.Show(false);
            yield return StartCoroutine(SendChoiceNum(choiceNum));

            freePopup.gameObject.SetActive(false);
            bClick = false;
        }

        /// <summary>
        /// Sends the choice and waits until the callback runs; if it never runs, this coroutine
        /// never ends.
        /// </summary>
        public IEnumerator SendChoiceNum(int choiceNum)
        {
            bool isDone = false;
            // Cleared first, so a null reply leaves tempJson null rather than keeping an old
            // reply.
            tempJson = null;

            RequestSlotChoice(choiceNum, (jsonData) =>
            {
                isDone = true;

                if (jsonData != null)
                {
                    tempJson = jsonData;
                }
            }
            );

            while (!isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Called from the choice UI. Only the first click counts until ChoicePopupCoroutine resets
        /// bClick.
        /// </summary>
        public void ChoiceClick(int num)
        {
            if (!bClick)
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX
                    (freeChoiceSfx.id, freeChoiceSfx.audioClip,
                    1.0f, 1, 0.25f, 0.0f, 0.0f, false, 0.3f);

                choiceNum = num;
                bClick = true;
            }
        }

        public void ChangeMode(bool bFree)
        {
            if (bFree) SetMode(freespinMode);
        }

        /// <summary>
        /// Turns on and plays the blink on the first three Gojo animators; ResultState hides them
        /// again after the free start sound.
        /// </summary>
        public void ReelGojoBlink()
        {
            for(int i = 0; i < 3; i++)
            {
                gojoAni[i].gameObject.SetActive(true);
                gojoAni[i].Play("04_GojoBlink");
            }
        }

        /// <summary>
        /// Picks the win popup type from the win size and the letter score, plays the jackpot alert
        /// when needed, and waits until the popup closes before resuming the music.
        /// </summary>
        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));
            GameObjectSingleton<SoundManager>.Instance.PauseBGM();

            if (jackpotNumCount >= 5)
            {
                topLcdInfo.ShowWinEffect(jackpotNumCount);
            }

            // Thresholds are multiples of the total bet. Example: with a bet of 100, 2000 is a big
            // win, 3000 a mega win and 10000 an epic win.
            WinType winType = WinType.BIGWIN;

            if (coins >= model.totalBet.Value * 100)
            {
                winType = WinType.EPIKWIN;
            }
            else if (coins >= model.totalBet.Value * 30 &&
                     coins < model.totalBet.Value * 100)
            {
                winType = WinType.MEGAWIN;
            }

            // A letter score of exactly 9 overrides the coin-based type. AlertJackpot is started
            // without waiting, and after 2 seconds the symbols and lines are cleared and the alert
            // sound stops.
            if (jackpotNumCount == 9)
            {
                topLcdInfo.ShowWinEffect(jackpotNumCount);
                winType = WinType.JACKPOT;

                GameObjectSingleton<SoundManager>.Instance.PauseBGM();
                GameObjectSingleton<SoundManager>.Instance.PlayFX
                    (alertJackpotSFX.id, alertJackpotSFX.audioClip,
                    1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);

                StartCoroutine(AlertJackpot(model.spinResult.Value));
                yield return new WaitForSeconds(2.0f);
                ResetSymbols();
                ClearPaylines();
                GameObjectSingleton<SoundManager>.Instance.StopFX(alertJackpotSFX.id);
            }

            bool isDone = false;

            // isDone is set by the popup's close callback; the loop below keeps the result flow
            // paused until then.
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID,
                (SlotWinPopup popup) =>
                {
                    popup.Init(coins, winType,
                        () =>
                        {
                            isDone = true;
                        });
                });

            while (!isDone)
            {
                yield return null;
            }

            GameObjectSingleton<SoundManager>.Instance.ResumeBGM();
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Shows the free-spin total win popup with the music paused, and waits until it closes,
        /// for any close type, before resuming.
        /// </summary>
        public override IEnumerator FreeSpinsResultPopupCoroutine()
        {
            GameObjectSingleton<SoundManager>.Instance.PauseBGM();

            bool isDone = false;

            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<FreeResultPopup>(DEF.CACHED_FREERESULT_POPUP_ID,
                (FreeResultPopup popup) =>
                {
                    popup.Init(model.totalFreespinWinCoin.Value, FreePopupType.CONGRATULATION, Constants.SLOT_FREESPINSRESULT_POPUP_AUTOCLOSE_TIME,
                        (AutoClosePopup.CloseType closeType) =>
                        {
                            isDone = true;
                        });
                });

            while (!isDone)
            {
                yield return null;
            }

            GameObjectSingleton<SoundManager>.Instance.ResumeBGM();
        }

        /// <summary>
        /// Highlights the jackpot result's hit symbols and paylines without showing coins, using
        /// the same data choice as HitSymbolsAndDrawPaylinesCoroutine.
        /// </summary>
        private IEnumerator AlertJackpot(SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
            {
                yield break;
            }

            var data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (data != null)
            {
                HitSymbols(data);
                DrawPaylinesAll();
            }
        }
    }
}
