/*
 * Drives one slot machine's presentation on top of the SlotMachine base class by overriding its
 * state coroutines (enter, idle, spin, result) and reel event hooks. A spin flows from IdleState
 * into SpinState, which stops the reels when a new result arrives. ResultState then plays the wild
 * and high-symbol change, win lines, big-win popup, payout and free-spin steps in a fixed order.
 * Scatter counts, the changed-symbol grid and the last handled spin result are kept in fields
 * between reel callbacks and states, and a free-spin LCD and a game UI controller show the
 * results.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALNEDOR;
using JALNEDOR.Slot;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using Caltador.Popup;
using Caltador.Util;

namespace Caltador.Slot.Slot12
{
    public class Slot12 : SlotMachine
    {
        /// <summary>
        /// Trigger and bool names passed to the game UI controller's animators; each string must
        /// match a parameter name in those animators or the call has no visible effect.
        /// </summary>
        public const string TRIGGER_SPINNING = "Spinning";
        public const string TRIGGER_WIN = "Win";
        public const string TRIGGER_EXIT = "Exit";
        public const string TRIGGER_START = "Start";
        public const string TRIGGER_CONG = "Cong";

        /// <summary>
        /// Cache keys for the two popups; AddPopups registers them and RemovePopups drops them, so
        /// they can only be opened while the machine is entered.
        /// </summary>
        private const string POPUP_FREESPIN_INTRO = "Slot12_FreeSpinIntroPopup";
        private const string POPUP_PAYTABLE = "Slot12_PayTable";

        /// <summary>
        /// Seconds before the free-game intro popup closes by itself.
        /// </summary>
        private const float SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME = 3.5f;

        [Separator("Slot12")]
        
        public SFXAudioClipInfo[] spinSFXs;
        public SFXAudioClipInfo scatter;
        public SFXAudioClipInfo scatterPush;
        public SFXAudioClipInfo freeStart;
        public SFXAudioClipInfo freeStartMsg;
        public SFXAudioClipInfo freeUpCount;
        public SFXAudioClipInfo popupDown;
        public SFXAudioClipInfo wildStop;
        public SFXAudioClipInfo wildExplosion;
        [SerializeField]
        private Slot12_GameUIController m_GameUIController;
        [SerializeField]
        private FreeSpinLCD m_FreeSpinLCD;

        /// <summary>
        /// Rows per reel whose high symbols turn into wilds on a free spin. ResultState fills it
        /// from the "changepos" extra and sets it to null when there are no extras;
        /// IsChangableHighSymbol reads it.
        /// </summary>
        private List<List<int>> m_changeHiSymbol;

        public GameObject padTitle;
        public bool isPad;

        /// <summary>
        /// Number of scatter symbols seen so far in the current spin. It is reset when reel 0
        /// starts spinning and grows as each reel slows down.
        /// </summary>
        [SerializeField]
        private int scatterCount = 0;

        [SerializeField]
        private SymbolPosition_Setting symbolpostionSetting;

        [SerializeField]
        private Transform t_machineUI;
        [SerializeField]
        private Transform t_reelController;
        [SerializeField]
        private Transform t_mask;

        /// <summary>
        /// Registers the popups before calling the base enter so both cached popups exist before
        /// anything can open them. Then it prepares the free-spin LCD and, for pad screens,
        /// rescales and moves the machine layout.
        /// </summary>
        protected override void OnSlotMachineEnter()
        {
            AddPopups();

            base.OnSlotMachineEnter();

            m_FreeSpinLCD.Init();

            // As the last sibling the LCD is drawn after its siblings, so it appears over them.
            m_FreeSpinLCD.transform.SetAsLastSibling();

            // Integer division gives a 4:3 check. For example, 2048x1536 gives 2048/4 = 512, and
            // 512*3 = 1536 matches, so the pad layout is used; isPad forces it at any resolution.
            int check = 0;
            check = Screen.currentResolution.width / 4;
            if (check * 3 == Screen.currentResolution.height || isPad)
            {
                t_machineUI.localScale = new Vector3(0.85f, 0.85f, 0.85f);
                t_reelController.localScale = new Vector3(0.85f, 0.85f, 0.85f);

                t_machineUI.transform.localPosition = new Vector3(0, -0.43f);
                t_reelController.transform.localPosition = new Vector3(0, -0.77f);
                t_mask.transform.localPosition = new Vector3(t_mask.transform.localPosition.x, -0.02f);
                padTitle.gameObject.SetActive(true);
            }
            symbolpostionSetting.SetSymbolPositionSetting();
        }

        protected override void OnSlotMachineExit()
        {
            base.OnSlotMachineExit();

            RemovePopups();
        }

        /// <summary>
        /// Opens the cached paytable popup and initialises it in the open callback before the base
        /// handler runs.
        /// </summary>
        protected override void OnClickPayTable()
        {
            PopupManager.Instance.OpenCachedPopup<PayTable>(POPUP_PAYTABLE, a =>
            {
                a.Init();
            });

            base.OnClickPayTable();
        }

        private void AddPopups()
        {
            PopupManager.Instance.AddPopupCache<PayTable>(POPUP_PAYTABLE, PopupOptions.New(model.assetBundleName, fileName: POPUP_PAYTABLE));
            PopupManager.Instance.AddPopupCache<Slot12_FreespinPopup>(POPUP_FREESPIN_INTRO, PopupOptions.New(model.assetBundleName, fileName: POPUP_FREESPIN_INTRO));
        }

        private void RemovePopups()
        {
            PopupManager.Instance.RemovePopupCache(POPUP_PAYTABLE);
            PopupManager.Instance.RemovePopupCache(POPUP_FREESPIN_INTRO);
        }

        /// <summary>
        /// Only reel 0 starting marks the start of a spin. That is when the scatter count is
        /// cleared, the pending idle callback is cancelled and the spinning animations begin.
        /// </summary>
        protected override void OnReelSpinHandler(int reelIndex, Reel reel)
        {
            if(reelIndex == 0)
            {
                scatterCount = 0;
                ResetCheckPlayIdle();
                m_GameUIController.ChangeReelDiaTrigger(TRIGGER_SPINNING);
                m_GameUIController.ChangeInfoPanelBool(TRIGGER_SPINNING, true);
            }
        }

        /// <summary>
        /// Counts scatters on the reel that just slowed down, then decides the anticipation
        /// ("Lock") animation and the stop sound for it.
        /// </summary>
        protected override void OnReelSlowdownEndHandler(int reelIndex, Reel reel)
        {
            for (int i = 0; i < reel.activeSymbolCount; i++)
            {
                if(reel.GetSymbol(i, false).ID == SymbolType.SCATTER)
                {
                    scatterCount++;
                }
            }

            // At the fourth reel (index 3) the anticipation effects are hidden unless at least
            // three scatters have landed; scatterCount counts symbols, not reels.
            if(reelIndex == 3 && scatterCount < 3)
            {
                m_GameUIController.HideAllAccAnimator();
            }

            // Only inner reels can show "Lock", never the first or last. With five reels that
            // means indexes 1 to 3, and index 3 also needs three or more scatters so far.
            if(reelIndex > 0 && reelIndex < model.reelColumn - 1 && reel.ContainSymbol(SymbolType.SCATTER))
            {
                if (reelIndex == 3)
                {
                    if(scatterCount >= 3)
                    {
                        m_GameUIController.ShowAccAnimator(reelIndex, "Lock");
                    }
                }
                else
                {
                    m_GameUIController.ShowAccAnimator(reelIndex, "Lock");
                }
            }

            // Only one stop sound plays per reel: wild wins over scatter, and scatter wins over
            // the plain stop sound.
            if(reel.ContainSymbol(SymbolType.WILD))
            {
                SoundManager.Instance.PlayFX(wildStop.id, wildStop.audioClip, 0.7f);
            }
            else if(reel.ContainSymbol(SymbolType.SCATTER))
            {
                SoundManager.Instance.PlayFX(scatter.id, scatter.audioClip);
            }
            else
            {
                SoundManager.Instance.PlayFX(stopSFX.id, stopSFX.audioClip, 0.4f);
            }
        }

        /// <summary>
        /// When the last reel ends, the anticipation effects are hidden unless free spins just
        /// started. In that case FreespinReelBlinkShow reuses and then hides them.
        /// </summary>
        protected override void OnReelEndHandler(int reelIndex, Reel reel)
        {
            if (reelIndex == model.reelColumn - 1 && !model.isFreeSpinStart.Value)
            {
                m_GameUIController.HideAllAccAnimator();
            }
            if(reelIndex == model.reelColumn - 1)
            {
                m_GameUIController.ChangeReelDiaTrigger(TRIGGER_EXIT);
            }
        }

        /// <summary>
        /// Builds, for each reel, the list of row indexes whose symbol has the scatter flag. It
        /// sets those symbols to HIT and all others to NO_HIT, then waits one symbol animation
        /// length.
        /// </summary>
        protected override IEnumerator ShowScatterSymbols()
        {
            ResetSymbols(false);

            List<List<int>> indexList = new List<List<int>>();

            for (int i = 0; i < reelController.GetCount(); i++) {
                List<int> list = new List<int>();
                indexList.Add(list);

                Reel reel = reelController.GetReel(i);
                for (int j = 0; j < reel.activeSymbolCount; j++) {
                    if (reel.GetSymbol(j, true).scatter) {
                        list.Add(j);
                    }
                }
            }

            ShowHighlightPanel();
            reelController.SetSymbolsStateOnAllReels(indexList, SymbolState.HIT, SymbolState.NO_HIT);
            yield return new WaitForSeconds(symbolAnimationTime);
        }

        /// <summary>
        /// Waits half a second, plays the intro, picks the BGM that matches whether a free-spin
        /// session is running, then hands over to IdleState.
        /// </summary>
        protected override IEnumerator EnterState()
        {
            yield return new WaitForSeconds(0.5f);
            yield return StartCoroutine(IntroAnimation());

            if (!model.isFreeSpin.Value) {
                PlayNormalBGM();
            } else {
                PlayFreespinBGM();
            }

            m_State = SlotState.IdleState;

            yield break;
        }

        /// <summary>
        /// Schedules CheckPlayIdle after 3 seconds; OnReelSpinHandler cancels it when a new spin
        /// starts. The loop keeps calling Spin for a respin, a running free-spin session or auto
        /// spin until the reels report spinning, then moves to SpinState.
        /// </summary>
        protected override IEnumerator IdleState()
        {
            Invoke("CheckPlayIdle", 3f);
            while (m_State == SlotState.IdleState) {
                if (model.isRespinTrigger) {
                    Spin();
                } else if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value) {
                    // If the model still holds the result that was already handled, only the
                    // decremented count is shown. Otherwise the old count is shown first and then
                    // the decremented one; for example, freeSpins 10 and freeSpinCount 3 shows 7
                    // and then 6.
                    if (m_CurrentSpinResult != null && m_CurrentSpinResult == model.spinResult)
                    {
                        yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value - model.freeSpinCount.Value - 1, model.freeSpins.Value));
                    } else
                    {
                        yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value - model.freeSpinCount.Value, model.freeSpins.Value));
                        yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value - model.freeSpinCount.Value - 1, model.freeSpins.Value));
                    }
                    Spin();
                } else if (model.activateAutoSpin.Value) {
                    // When auto spin runs out of coins, the more-coin flow opens and auto spin is
                    // switched off so the loop does not keep retrying.
                    if (CheckCoin()) {
                        Spin();
                    } else {
                        MoreCoin();
                        model.activateAutoSpin.Value = false;
                    }    
                }

                if (reelController.IsSpin()) {
                    m_State = SlotState.SpinState;
                }

                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Clears everything left from the previous result (win text, paylines, looping hits, win
        /// display) before the reels run. Symbols are fully reset only when no sticky symbols need
        /// to stay.
        /// </summary>
        protected override IEnumerator SpinState()
        {
            PlaySpinSFX();
            HideInstantWinCoinsText();
            ClearPaylines();
            StopLoopHitSymbolsAndDrawPaylines();
            OnWinSpin(0);

            ResetSymbols(!ContainsStickySymbols());

            var isForceStop = false;
            var isStop = false;

            while (m_State == SlotState.SpinState) {
                // The flag makes the force-stop handler run at most once per spin, even though the
                // loop checks every frame.
                if (!isForceStop && reelController.IsForceStop()) {
                    isForceStop = true;

                    OnForceStopHandler();
                }

                if (!reelController.IsSpin()) {
                    m_State = SlotState.EndSpinState;
                }

                if (!isStop) {
                    // A result counts as new only when it differs from m_CurrentSpinResult, which
                    // ResultState sets. Each spin then stops the reels once, after the server
                    // result arrives.
                    if (model.spinResult != null && (m_CurrentSpinResult == null || m_CurrentSpinResult.Value != model.spinResult.Value)) {
                        StopSpin();

                        isStop = true;
                        OnStopHandler();
                    }
                }

                yield return null;
            }

            yield break;
        }

        /// <summary>
        /// Saves the result as handled first so IdleState and SpinState can tell it from the next
        /// one. It then runs the presentation steps in order: symbol change, win lines,
        /// multipliers, bucks, payout, free spins, and then respin or mode selection.
        /// </summary>
        protected override IEnumerator ResultState()
        {
            m_CurrentSpinResult = model.spinResult.Value;
            var spinData = model.spinResult.Value;

            if (removeAllStickySymbolsNoRespin && ContainsStickySymbols() && !model.isRespinTrigger) {
                RemoveAllStickySymbols();
            }

            // Runs only on free spins after the triggering one. The packed "changepos" value
            // (default 0) is turned into per-reel row lists, and the wild-to-high-symbol change
            // plays before any win lines are shown.
            if (model.isFreeSpin.Value && !model.isFreeSpinStart.Value) {
                if ((model as CaltadorSlotModel).caltadorExtras != null)
                {
                    int changePos = JsonWrapper.GetInt((model as CaltadorSlotModel).caltadorExtras, "changepos", 0);
                    m_changeHiSymbol = Util.Utils.ConvertPosition(changePos, model.reelColumn, model.reelRow);
                    yield return StartCoroutine(ChangeSymbolCoroutine());
                }
                else
                {
                    m_changeHiSymbol = null;
                }
            }

            // The win shown here follows winCoinsType: with ALL every line counts; otherwise lines
            // that do not exist are left out.
            ulong totalWinCoin = winCoinsType == SlotMachine.ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

            if (totalWinCoin > 0)
            {
                m_GameUIController.ChangeReelDiaTrigger(TRIGGER_WIN);
            }

            yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));
            yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));
            yield return StartCoroutine(BucksCoroutine(spinData));

            ClearPaylines();

            if (totalWinCoin > 0)
            {
                EarnCoin(model.spinResult.Value.totalWinCoin);
                yield return new WaitForSeconds(1.0f);
                m_GameUIController.ChangeReelDiaTrigger(TRIGGER_EXIT);
            }

            if (model.isFreeSpin.Value) {
                yield return StartCoroutine(FreespinCoroutine(spinData));
            }

            if (model.isRespinTrigger) {
                yield return StartCoroutine(RespinCoroutine(spinData));
            } else {
                if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value) {
                    SetMode(freespinMode);
                } else {
                    SetMode(normalMode);
                }

                // Win lines loop again only outside free spins, or at the end of free spins when
                // the pre-free-spin symbols are not restored, and never during auto spin.
                if (!model.isFreeSpin.Value || (model.isFreeSpinEnd.Value && !saveBeforeFreespinSymbols)) {
                    if (!model.activateAutoSpin.Value) {
                        StartLoopHitSymbolsAndDrawPaylines();
                    }
                }
            }

            m_State = SlotState.IdleState;

            yield break;
        }

        /// <summary>
        /// Works out two amounts. oriWinCoins is this spin's win and decides big win, instant text
        /// and sounds. winCoins is the figure for the win display and becomes a running session
        /// total during free spins or kept respins.
        /// </summary>
        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE) {
                yield break;
            }

            // PAYLINES uses only the hits on lines that exist; any other type uses all hit
            // positions.
            List<List<int>> data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (data != null) {
                HitSymbols(data);
                DrawPaylinesAll();
            }

            ulong winCoins = 0;
            ulong oriWinCoins = 0;

            if (multiplyType == ResultMultiplyAnimationType.NONE) {
                winCoins = winCoinsType == SlotMachine.ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value) {
                    // Example with ALL: totalWinCoin 500 and a session total of 2000 gives 2000 -
                    // 0 = 2000. With lines left out, a spin total of 500 but 400 counted gives
                    // 2000 - 100 = 1900.
                    winCoins = model.totalFreespinWinCoin.Value - (spinData.totalWinCoin - winCoins);   //지난 프리게임에서 획득한 코인 + 현재 얻은 코인 계산
                } else if (keepWinCoinWhileRespin && model.isRespin) {
                    winCoins = model.totalRespinWinCoin.Value - (spinData.totalWinCoin - winCoins); //~위에 내용과 유사
                }
            } else {
                winCoins = winCoinsType == SlotMachine.ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                // With multiplier animation this spin's coins are taken before the multiplier. For
                // example, a session total of 2000, 600 after the multiplier and 200 before gives
                // 2000 - 600 + 200 = 1600, so the multiplier animation can add the rest.
                if (model.isFreeSpin.Value) {
                    var tmpCoin = winCoinsType == SlotMachine.ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    winCoins = model.totalFreespinWinCoin.Value - tmpCoin + winCoins;
                } else if (keepWinCoinWhileRespin && model.isRespin) {
                    var oriCoin = winCoinsType == SlotMachine.ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    winCoins = model.totalRespinWinCoin.Value - oriCoin + winCoins;
                }
            }

            // Jackpot coins are added to both amounts, so a jackpot alone can trigger the big win
            // and the win display.
            winCoins += spinData.totalJackpotCoin;
            oriWinCoins += spinData.totalJackpotCoin;

            // For a big win the hits play once and then the symbols clear. A follow-up hit
            // sequence runs only while the big-win popup is open and is stopped when it closes,
            // and all hits and paylines are then redrawn at once.
            if (IsBigWin(oriWinCoins)) {
                m_GameUIController.ChangeInfoPanelTrigger(TRIGGER_CONG);
                yield return new WaitForSeconds(symbolAnimationTime);
                ResetSymbols(true);                                             //Symbol 사라지기
                var hitSymbolsAndDrawPaylinesSeq = StartCoroutine(HitSymbolsAndDrawPaylinesSequence(symbolAnimationTime, hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES, true));   // 사라진 후 후속 Effect
                yield return StartCoroutine(OpenBigwinPopup(oriWinCoins));      // Bigwin popup 발생
                StopCoroutine(hitSymbolsAndDrawPaylinesSeq);                    //후속 Effect 중지
                ResetSymbols(true);
                HitSymbols(data);                                               //한번에 표시
                DrawPaylinesAll();                                              //한번에 표시
            }

            if (winCoins > 0) {
                // This reduces to: outside free spins any display total above zero, and inside
                // free spins only when this spin itself won.
                if (!model.isFreeSpin.Value || (model.isFreeSpin.Value && oriWinCoins > 0)) {
                    OnWinSpin(oriWinCoins);
                }
            }

            if (oriWinCoins > 0) {
                ShowInstantWinCoins(oriWinCoins);
                PlayWinAndStopSFXSequence();
            }

            // The pause happens only when there were hit positions to show.
            if (data != null)
                yield return new WaitForSeconds(1.3f);
        }

        /// <summary>
        /// Handles three separate cases in priority order: free spins starting, free spins ending,
        /// and extra free spins added. A spin that is none of these passes straight through.
        /// </summary>
        protected override IEnumerator FreespinCoroutine(SpinResult spinData) {
            if (model.isFreeSpinStart.Value) {
                if (saveBeforeFreespinSymbols) {
                    SaveSymbols();
                }
                SoundManager.Instance.PlayFX(scatterPush.id, scatterPush.audioClip);
                yield return StartCoroutine(ShowScatterSymbols());

                yield return StartCoroutine(FreespinReelBlinkShow());

                SetMode(freespinMode);
                SoundManager.Instance.PauseBGM();

                yield return StartCoroutine(OpenFreeGamePopup());
                PlayFreespinBGM();

                // The LCD starts at the full number of free spins, with the count-up sound and
                // animation.
                yield return StartCoroutine(SetFreespins(true, model.freeSpins.Value, model.freeSpins.Value, true));

                yield return new WaitForSeconds(1.0f);
            } else if (model.isFreeSpinEnd.Value) {
                // The LCD is set to 0 and hidden with animation before the results popup opens.
                yield return StartCoroutine(SetFreespins(false, 0, model.freeSpins.Value, true));

                SoundManager.Instance.PauseBGM();
                yield return StartCoroutine(OpenFreespinsResultPopup());

                SetFreespins(false);
                SetMode(normalMode);

                // Saved reel symbols are restored only when they were saved at the start, and the
                // highlight panel from the scatter display is hidden with them.
                if (saveBeforeFreespinSymbols) {
                    LoadSymbols();
                    HideHighlightPanel();
                }
                PlayNormalBGM();
                SoundManager.Instance.ResumeBGM();
            } else if (model.isExtraFreeSpinStart.Value) {
                ResetSymbols(true);

                if (extraSymbolType == ResultExtraSymbolAnimationType.SCATTER) {
                    yield return StartCoroutine(ShowScatterSymbols());

                    yield return StartCoroutine(SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value));
                } else {
                    yield return StartCoroutine(ShowExtraSymbols());
                }

                yield return StartCoroutine(OpenExtraPopup());
            }

            yield break;
        }

        protected override void OnChangeMode(string mode)
        {
            if (string.Equals(mode, normalMode)) {

            } else if (string.Equals(mode, freespinMode)) {

            }
        }

        /// <summary>
        /// Hides the LCD and shows the session total of free-spin winnings. It waits until the
        /// popup's close callback runs, whether the player closes it or the auto-close fires.
        /// </summary>
        public override IEnumerator FreeSpinsResultPopupCoroutine()
        {
            m_FreeSpinLCD.Show(false, true);

            bool isDone = false;
            PopupManager.Instance.OpenCachedPopup<FreeResultPopup>(DEF.CACHED_FREERESULT_POPUP_ID, a =>
            {
                a.Init(model.totalFreespinWinCoin.Value, FreePopupType.CONGRATULATION, Constants.SLOT_FREESPINSRESULT_POPUP_AUTOCLOSE_TIME, closeType =>
                {
                    isDone = true;
                });
            });

            while (!isDone) {
                yield return null;
            }

            yield break;
        }

        protected override void PlaySpinSFX()
        {
            // Integer Random.Range leaves out its upper bound, so only spinSFXs[0] or spinSFXs[1]
            // is played and the array needs at least two entries.
            var index = UnityEngine.Random.Range(0, 2);
            // The fixed id "SpinSoundSFX" lets StopSpinSFX stop whichever of the two clips is
            // playing.
            SoundManager.Instance.PlayFX("SpinSoundSFX", spinSFXs[index].audioClip);
        }

        protected override void StopSpinSFX()
        {
            SoundManager.Instance.StopFX("SpinSoundSFX");
        }

        /// <summary>
        /// The caterpillar mode of the UI is tied to the BGM: on with the free-spin music, off with
        /// the normal music.
        /// </summary>
        protected override void PlayFreespinBGM()
        {
            SoundManager.Instance.PlayBGM(freespinBGM);
            m_GameUIController.ChangeCaterpillarMode(true);
        }
        protected override void PlayNormalBGM()
        {
            SoundManager.Instance.PlayBGM(normalBGM);
            m_GameUIController.ChangeCaterpillarMode(false);
        }

        private IEnumerator IntroAnimation() {
            m_GameUIController.ChangeInfoPanelTrigger(TRIGGER_START);

            yield return StartCoroutine(m_GameUIController.RunIntroAnimation());
        }

        /// <summary>
        /// Shows the LCD when turning on, adding a 1 second wait only the first time it appears, or
        /// hides it when turning off, then sets the count. With bAnim and isOn the count-up sound
        /// plays for 0.7 seconds.
        /// </summary>
        private IEnumerator SetFreespins(bool isOn, int freeCount, int totalCount, bool bAnim = false) {
            if (isOn) {
                if (!m_FreeSpinLCD.IsShow) {
                    m_FreeSpinLCD.Show(true, bAnim);
                    yield return new WaitForSeconds(1.0f);
                }
            } else {
                m_FreeSpinLCD.Show(false, bAnim);
            }

            if (bAnim && isOn) {
                SoundManager.Instance.PlayFX(freeUpCount.id, freeUpCount.audioClip);
            }
            m_FreeSpinLCD.SetFreeSpinCount(freeCount, bAnim);

            if (bAnim && isOn) {
                yield return new WaitForSeconds(0.7f);
                SoundManager.Instance.StopFX(freeUpCount.id);
            }
        }

        /// <summary>
        /// Blinks every reel's anticipation effect for 2.5 seconds, hides them, then waits 0.5
        /// seconds, 3 seconds in all.
        /// </summary>
        private IEnumerator FreespinReelBlinkShow()
        {
            SoundManager.Instance.PlayFX(freeStart.id, freeStart.audioClip);

            for (int i = 0; i < model.reelColumn; i++) {
                m_GameUIController.ShowAccAnimator(i, "Blink");
            }

            yield return new WaitForSeconds(2.5f);

            m_GameUIController.HideAllAccAnimator();

            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// Opens the intro popup with the awarded spin count and waits for its close callback. It
        /// then plays the popup-down sound and waits 0.5 seconds before free spins continue.
        /// </summary>
        public override IEnumerator OpenFreeGamePopup()
        {
            bool isDone = false;
            SoundManager.Instance.PlayFX(freeStartMsg.id, freeStartMsg.audioClip);
            PopupManager.Instance.OpenCachedPopup<Slot12_FreespinPopup>(POPUP_FREESPIN_INTRO, a =>
            {
                a.Init((ulong)(model.freeSpins.Value), FreePopupType.INTRO, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, closeType =>
                {
                    isDone = true;
                });
            });

            while(!isDone)
            {
                yield return null;
            }

            SoundManager.Instance.PlayFX(popupDown.id, popupDown.audioClip);
            yield return new WaitForSeconds(0.5f);

            yield break;
        }

        /// <summary>
        /// Wilds are highlighted first and the high symbols change after them; both use the same
        /// explosion sound.
        /// </summary>
        private IEnumerator ChangeSymbolCoroutine()
        {
            yield return StartCoroutine(ShowWildSymbols());
            yield return StartCoroutine(ChangeHiSymbols());
        }

        /// <summary>
        /// Highlights every wild on screen and plays the explosion 0.5 seconds in, taking 1.5
        /// seconds in all.
        /// </summary>
        private IEnumerator ShowWildSymbols()
        {
            ResetSymbols(false);

            List<List<int>> indexList = new List<List<int>>();

            for (int i = 0; i < reelController.GetCount(); i++)
            {
                List<int> list = new List<int>();
                indexList.Add(list);

                Reel reel = reelController.GetReel(i);
                for (int j = 0; j < reel.activeSymbolCount; j++)
                {
                    if (reel.GetSymbol(j, true).wild)
                    {
                        list.Add(j);
                    }
                }
            }

            reelController.SetSymbolsStateOnAllReels(indexList, SymbolState.HIT, SymbolState.NO_HIT, true, 1);

            yield return new WaitForSeconds(0.5f);
            SoundManager.Instance.PlayFX(wildExplosion.id, wildExplosion.audioClip);
            yield return new WaitForSeconds(1.0f);
            yield break;
        }

        /// <summary>
        /// Highlights the positions listed in m_changeHiSymbol. After 1 second, together with the
        /// explosion sound, it sets HitWild on each symbol's display component so they show as
        /// changed.
        /// </summary>
        private IEnumerator ChangeHiSymbols()
        {
            ResetSymbols(false);

            List<Symbol> tmpWildHits = new List<Symbol>();
            List<List<int>> indexList = new List<List<int>>();

            for (int i = 0; i < reelController.GetCount(); i++)
            {
                List<int> list = new List<int>();
                indexList.Add(list);

                Reel reel = reelController.GetReel(i);
                for (int j = 0; j < reel.activeSymbolCount; j++)
                {
                    if (IsChangableHighSymbol(i, j))
                    {
                        tmpWildHits.Add(reel.GetSymbol(j, true));
                        list.Add(j);
                    }
                }
            }

            reelController.SetSymbolsStateOnAllReels(indexList, SymbolState.HIT, SymbolState.NO_HIT, true, 1);
            yield return new WaitForSeconds(1.0f);

            SoundManager.Instance.PlayFX(wildExplosion.id, wildExplosion.audioClip);

            foreach (var item in tmpWildHits)
            {
                item.GetComponent<Slot12_SymbolStateDisplay>().HitWild = true;
            }

            yield return new WaitForSeconds(1.0f);

            yield break;
        }

        /// <summary>
        /// Returns false when no change data was received. Otherwise reelIndex must be below the
        /// number of lists ConvertPosition built, which is asked for with model.reelColumn.
        /// </summary>
        private bool IsChangableHighSymbol(int reelIndex, int rowIndex)
        {
            int index = rowIndex;

            if (m_changeHiSymbol == null)
                return false;

            if (m_changeHiSymbol[reelIndex].Contains(index))
                return true;

            return false;
        }

        /// <summary>
        /// Runs the base big-win handling first, then shows this machine's win popup with the
        /// model's win type. BGM stays paused until the popup's callback runs.
        /// </summary>
        public override IEnumerator OpenBigwinPopup(ulong coins)
        {
            yield return StartCoroutine(base.OpenBigwinPopup(coins));

            // The model is cast to CaltadorSlotModel, so the win type comes from that model.
            var winType = (WinType)(model as CaltadorSlotModel).winType;
            var isDone = false;
            SoundManager.Instance.PauseBGM();
            PopupManager.Instance.OpenCachedPopup<SlotWinPopup>(DEF.CACHED_SLOT_WIN_POPUP_ID, a =>
            {
                a.Init(coins, winType, () => {
                    isDone = true;
                });
            });

            while (!isDone)
            {
                yield return null;
            }
            SoundManager.Instance.ResumeBGM();

            yield break;
        }

        /// <summary>
        /// Called by name through Invoke from IdleState 3 seconds after idle starts, turning off
        /// the spinning state of the info panel.
        /// </summary>
        private void CheckPlayIdle()
        {
            m_GameUIController.ChangeInfoPanelBool(TRIGGER_SPINNING, false);
        }

        /// <summary>
        /// CancelInvoke uses the same method name string, so renaming CheckPlayIdle means changing
        /// both strings.
        /// </summary>
        private void ResetCheckPlayIdle()
        {
            CancelInvoke("CheckPlayIdle");
        }

        /// <summary>
        /// Opens the free-game intro popup with a fixed count of 20 and no sounds, waits for it to
        /// close and then waits 0.5 seconds.
        /// </summary>
        public IEnumerator DebugOpenFreeGamePopup()
        {
            bool isDone = false;
            PopupManager.Instance.OpenCachedPopup<Slot12_FreespinPopup>(POPUP_FREESPIN_INTRO, a =>
            {
                a.Init(20, FreePopupType.INTRO, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, closeType =>
                {
                    isDone = true;
                });
            });

            while (!isDone)
            {
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);

            yield break;
        }
    }
}
