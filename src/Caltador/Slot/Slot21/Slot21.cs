/*
 * Runs one slot machine's game flow on top of SlotMachine: EnterState shows an intro popup and
 * brings in the UI, then IdleState, SpinState and ResultState take turns, each ending by writing
 * m_State to hand control to the next. A free-spin mode, tracked in isFree, fades in extra
 * background sprites, lights up to three glove markers from the model's extras, plays fight
 * animations and turns wild symbols into sticky symbols that stay in stickySymbolList until the
 * free spins end. Wins are shown through hit symbols, paylines, an optional big-win popup and an
 * instant coin text. Coins are credited after each winning spin in normal mode, but as one total
 * when free spins end. Popups are cached by name on entry and awaited by polling a flag that their
 * close callback sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using System;
using DG.Tweening;
using JALNEDOR.Popup;
using Caltador.Popup;

namespace Caltador.Slot.Slot21
{
    public class Slot21 : SlotMachine
    {

        /// <summary>
        /// Each popup name is used twice: as the key in PopupManager's cache and as the asset name
        /// loaded from the model's asset bundle, so both must match the bundle contents. The
        /// 2.5-second value is passed as the auto-close time to every free-spin popup Init call.
        /// </summary>
        [Separator("Slot21")]
        private const float SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME = 2.5f;
        private const string POPUP_INTRO = "Slot21_IntroPopup";
        private const string POPUP_FREESPIN = "Slot21_FreeSpinPopup";
        private const string POPUP_PAYTABLE = "Slot21_PayTable";
        private const string POPUP_SLOTWIN = "Slot21_SlotWinPopup";

        /// <summary>
        /// Free-spin counter display; SetFreespins shows it and updates its count,
        /// OpenFreespinsResultPopup hides it, and ChangeMaxRound is called on it once the total
        /// passes 10.
        /// </summary>
        [SerializeField] private Slot21_FreeSpinLCD m_FreeSpinLCD;

        /// <summary>
        /// The four free-mode sprites are toggled together: NormalModeUI hides them and sets alpha
        /// to 0, FreeModeUI shows them and fades alpha to 1 over one second.
        /// </summary>
        [SerializeField] private SpriteRenderer freeBg;
        [SerializeField] private SpriteRenderer freeReelBg;
        [SerializeField] private SpriteRenderer freeTopBg;
        /// <summary>
        /// Code indexes only elements 0 and 1, so at least two entries are needed.
        /// </summary>
        [SerializeField] private SpriteRenderer[] freeDeco;

        [SerializeField] private GameObject freeGloveObj;
        [SerializeField] private GameObject bgFx_FreeSpin;
        /// <summary>
        /// Active only while the big-win popup is open; it replaces bgFx_FreeSpin for that time.
        /// </summary>
        [SerializeField] private GameObject bgFx_FreeSpin_Win;

        /// <summary>
        /// Elements 0 to 2 are accessed by index in NormalModeUI, Glove_Disable and
        /// Glove_ActivationCoroutine, so the array needs at least three entries.
        /// </summary>
        [SerializeField] private Slot21_GoldenGlove[] gloveArray;

        [SerializeField] private JALNEDOR.SFXAudioClipInfo gloveSfx;

        [SerializeField] private JALNEDOR.SFXAudioClipInfo audienceSfx;
        [SerializeField] private JALNEDOR.SFXAudioClipInfo[] scatterStopSfx; // 1~3 scatter order
        [SerializeField] private JALNEDOR.SFXAudioClipInfo stickyRopeSfx;

        /// <summary>
        /// Separate sound player for the glove sound and the audience loop that runs during free
        /// spins; PauseBgm on it stops that loop when free spins end.
        /// </summary>
        [SerializeField] private Slot21_Fx_SoundManager fxSoundManager;

        /// <summary>
        /// Holds 15 packed reel positions read by FightAniCoroutine: value / 3 gives the reel and
        /// value % 3 gives the symbol index, so 7 means reel 2, index 1.
        /// </summary>
        [SerializeField] private int[] fightAniOrder;

        /// <summary>
        /// Same object as model, cast once on entry so glove data and winType can be read from its
        /// Caltador-specific fields.
        /// </summary>
        private CaltadorSlotModel m_CaltadorSlotModel;

        private Slot21_SpinSFXPlayer m_SpinSFX;
        /// <summary>
        /// True until the first spin after entering; while true, IdleState never pauses the spin
        /// sound.
        /// </summary>
        private bool m_IsFirstSpin = false;
        /// <summary>
        /// Seconds spent idle since the last normal-mode spin; IdleState pauses the spin sound once
        /// this passes 3.
        /// </summary>
        private float m_SpinSFXIdleDuration = 0f;

        /// <summary>
        /// Local free-mode flag, separate from model.isFreeSpin: set by FreespinCoroutine at
        /// free-spin start or by HandlingReentryFreespins, cleared at free-spin end, and read by
        /// EnterState, ResultState and the popup code.
        /// </summary>
        private bool isFree = false;

        /// <summary>
        /// Sticky symbols created during the current free-spin run; CreateStickySymbol adds to it
        /// each spin and only DestroyStickySymbol clears it.
        /// </summary>
        private List<Symbol> stickySymbolList = new List<Symbol>();

        [SerializeField] private Transform m_Bg;
        [SerializeField] private Transform m_UI;

        /// <summary>
        /// Base values for ShakeEffect; the background and UI use a longer, weaker and slower
        /// version of them.
        /// </summary>
        [SerializeField] private float reelShakeDuration = 0.8f;
        [SerializeField] private float reelShakeStrength = 0.5f;
        [SerializeField] private int reelShakeVibrato = 50;

        /// <summary>
        /// How many of the scatter stop sounds have played in order this spin; reset to 0 at the
        /// start of every IdleState.
        /// </summary>
        private int scatterCount = 0;

        [SerializeField] private SymbolPosition_Setting symbolPositionSetting;

        protected override void OnSlotMachineEnter()
        {
            // The cast yields null if the model is some other type, and Glove_ActivationCoroutine
            // would then fail.
            m_CaltadorSlotModel = model as CaltadorSlotModel;
            m_SpinSFX = GetComponent<Slot21_SpinSFXPlayer>();
            m_IsFirstSpin = true;

            // Popups are cached before base.OnSlotMachineEnter so they exist before the states
            // that open them run.
            AddPopups();

            // On phones the top and bottom UI are hidden at once (0 seconds) so EnterState can
            // slide them back in over one second after the intro.
            if (!Constants.IS_PAD)
            {
                slotUiHandler.OnTopUiActive(false, 0f);
                slotUiHandler.OnBottomUiActive(false, 0f);
            }

            base.OnSlotMachineEnter();

            // Runs after base entry so the symbol layout is applied to reels that are already set
            // up.
            symbolPositionSetting.SetSymbolPositionSetting();

        }

        protected override void OnSlotMachineExit()
        {
            base.OnSlotMachineExit();
            // Only three cache entries are removed here; the free-spin popup entry is not listed.
            PopupManager.Instance.RemovePopupCache(POPUP_PAYTABLE);
            PopupManager.Instance.RemovePopupCache(POPUP_SLOTWIN);
            PopupManager.Instance.RemovePopupCache(POPUP_INTRO);
        }

        protected override IEnumerator EnterState()
        {
            // BGM stays muted during the intro and the one-second UI slide-in, then comes back to
            // the volume the player's music setting gives.
            SoundManager.Instance.BgmVolume = 0;
            // Blocks until the intro popup reports it is done, so nothing else in the entry flow
            // runs during the intro.
            yield return StartCoroutine(IntroAnimation());
            if (!Constants.IS_PAD)
            {
                slotUiHandler.OnTopUiActive(true, 1f);
                slotUiHandler.OnBottomUiActive(true, 1f);
                // Waits out the one-second UI slide-in so the music and mode setup start once the
                // UI is in place.
                yield return new WaitForSeconds(1f);
            }
            SoundManager.Instance.BgmVolume = Settings.music ? 1 : 0;
            // isFree is already true here only if HandlingReentryFreespins ran, so this branch
            // restores a free-spin session that was in progress.
            if (!isFree)
            {
                PlayNormalBGM();
                NormalModeUI();
            }
            else
            {
                FreeModeUI();
                // Shows the counter without animation, using the current count rather than count +
                // 1 because no new spin has started yet.
                yield return StartCoroutine(SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value, false));

                // With more than 10 total spins the session must have been retriggered, so the
                // display switches to the extended maximum to match what ResultState would have
                // set.
                if (model.freeSpins.Value > 10)
                {
                    m_FreeSpinLCD.ChangeMaxRound();
                }
            }
            // Hands control to IdleState; this state itself only returns after the intro and UI
            // setup are done.
            m_State = JALNEDOR.Slot.SlotState.IdleState;
            yield return null;
        }

        protected override void HandlingReentryFreespins()
        {
            base.HandlingReentryFreespins();
            // Sets the local flag and free-mode UI before EnterState runs, so EnterState takes its
            // free-spin branch.
            isFree = true;
            FreeModeUI();

        }

        public void AddPopups()
        {
            // The final true argument is passed the same way for all four popups; each one loads
            // the asset of the same name from the slot's bundle.
            PopupManager.Instance.AddPopupCache<Slot21_IntroPopup>(POPUP_INTRO, PopupOptions.New(model.assetBundleName, POPUP_INTRO, string.Empty), true);
            PopupManager.Instance.AddPopupCache<PayTable>(POPUP_PAYTABLE, PopupOptions.New(model.assetBundleName, POPUP_PAYTABLE, string.Empty), true);
            PopupManager.Instance.AddPopupCache<Slot21_SlotWinPopup>(POPUP_SLOTWIN, PopupOptions.New(model.assetBundleName, POPUP_SLOTWIN, string.Empty), true);
            PopupManager.Instance.AddPopupCache<Slot21_FreeSpinPopup>(POPUP_FREESPIN, PopupOptions.New(model.assetBundleName, POPUP_FREESPIN, string.Empty), true);
        }

        IEnumerator IntroAnimation()
        {
            bool isDone = false;
            // The popup calls the Init callback when it finishes, which sets isDone; the loop
            // below checks it once per frame.
            PopupManager.Instance.OpenCachedPopup<Slot21_IntroPopup>(POPUP_INTRO, a =>
            {
                a.Init(() => { isDone = true; });
            });

            while (!isDone)
            {
                yield return null;
            }
        }

        protected override void PlayIntroSFX()
        {
            // Same call pattern as the other sound effects here, with its own 0.09 value in the
            // fifth argument.
            SoundManager.Instance.PlayFX(introSFX.id, introSFX.audioClip, 1f, 1, 0.09f, 0f, 0f, false, 0.3f);
        }

        protected override void OnClickPayTable()
        {
            PopupManager.Instance.OpenCachedPopup<PayTable>(POPUP_PAYTABLE, a =>
            {
                a.Init();
            });
        }
        //normal / free ui setting
        public void NormalModeUI()
        {
            // Turns the free-mode visuals off and sets their alpha to 0, so the fades in
            // FreeModeUI start from transparent the next time free mode begins.
            freeBg.gameObject.SetActive(false);
            freeReelBg.gameObject.SetActive(false);
            freeTopBg.gameObject.SetActive(false);
            freeDeco[0].gameObject.SetActive(false);
            freeDeco[1].gameObject.SetActive(false);
            freeGloveObj.SetActive(false);
            bgFx_FreeSpin.SetActive(false);

            freeBg.color = new Color(1, 1, 1, 0);
            freeReelBg.color = new Color(1, 1, 1, 0);
            freeTopBg.color = new Color(1, 1, 1, 0);
            freeDeco[0].color = new Color(1, 1, 1, 0);
            freeDeco[1].color = new Color(1, 1, 1, 0);

            // Turns off all three glove markers so a new free-spin session starts with none lit.
            for (int i = 0; i < 3; i++)
            {
                gloveArray[i].DisableGlove();
            }
        }

        public void FreeModeUI()
        {
            freeBg.gameObject.SetActive(true);
            freeReelBg.gameObject.SetActive(true);
            freeTopBg.gameObject.SetActive(true);
            freeDeco[0].gameObject.SetActive(true);
            freeDeco[1].gameObject.SetActive(true);
            freeGloveObj.SetActive(true);
            bgFx_FreeSpin.SetActive(true);

            // The fades run over one second without being awaited, so callers continue while the
            // sprites are still fading in.
            freeBg.DOFade(1f, 1f);
            freeReelBg.DOFade(1f, 1f);
            freeTopBg.DOFade(1f, 1f);
            freeDeco[0].DOFade(1f, 1f);
            freeDeco[1].DOFade(1f, 1f);
        }

        protected override void PlaySpinSFX()
        {
            // After the first spin, IdleState is allowed to pause the spin sound once the player
            // has been idle for a while.
            if (m_IsFirstSpin) m_IsFirstSpin = false;

            if (isFree == false)
            {
                // Resets the idle timer on each normal spin so the 3-second pause counts from this
                // spin.
                m_SpinSFXIdleDuration = 0f;
                m_SpinSFX.PlaySpinSFX();
            }
            else
            {
                // Free mode plays the base class's one-shot spinSFX instead of the
                // Slot21_SpinSFXPlayer, which was paused when free spins began.
                SoundManager.Instance.PlayFX(spinSFX.id, spinSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            }
        }

        protected override IEnumerator IdleState()
        {
            // Clearing this here lets the scatter stop sounds play from the first one again on the
            // next spin.
            scatterCount = 0;

            reelController.SetSymbolsStateOnAllReels(SymbolState.NORMAL, false, 0);

            m_SpinSFXIdleDuration = 0f;
            bool isStopSFX = false;

            // Polled once per frame until something starts the reels; IsSpin then moves the state
            // to SpinState.
            while (m_State == JALNEDOR.Slot.SlotState.IdleState)
            {
                m_SpinSFXIdleDuration += Time.deltaTime;
                // isStopSFX limits this to one pause per idle period, e.g. after 3.2 seconds idle
                // the sound pauses and stays paused until the next spin.
                if (m_IsFirstSpin == false && m_SpinSFXIdleDuration > 3f && isStopSFX == false)
                {
                    isStopSFX = true;
                    m_SpinSFX.PauseSpinSFX();
                }

                // A respin trigger wins over free spins and auto spin, and starts the next spin
                // straight away.
                if (model.isRespinTrigger)
                {
                    Spin();
                }
                else if (model.isFreeSpin.Value && !model.isFreeSpinEnd.Value)
                {
                    if (m_CurrentSpinResult != null && m_CurrentSpinResult == model.spinResult)
                    {
                        // The counter is set to count + 1 before the spin starts, so it shows the
                        // spin about to run rather than the spins already finished.
                        yield return StartCoroutine(SetFreespins(true, model.freeSpinCount.Value + 1, model.freeSpins.Value, false));
                    }
                    else
                    {
                        yield return StartCoroutine(SetFreespins(true, model.freeSpinCount.Value + 1, model.freeSpins.Value, false));
                    }
                    Spin();
                }
                else if (model.activateAutoSpin.Value)
                {
                    // Auto spin goes on only while CheckCoin passes; otherwise the coin prompt
                    // opens and auto spin is switched off so the prompt is not reopened each
                    // frame.
                    if (CheckCoin())
                    {
                        Spin();
                    }
                    else
                    {
                        MoreCoin();
                        model.activateAutoSpin.Value = false;
                    }
                }

                if (reelController.IsSpin())
                {
                    m_State = JALNEDOR.Slot.SlotState.SpinState;
                }

                yield return null;
            }
        }
        //  spin
        protected override IEnumerator SpinState()
        {
            // Starts the spin sound first so it lines up with the reels starting to move.
            PlaySpinSFX();

            HideInstantWinCoinsText();
            ClearPaylines();

            StopLoopHitSymbolsAndDrawPaylines();

            // The win display is reset to 0 here on every spin, before the mode-specific
            // conditions below are checked.
            OnWinSpin(0L);

            if (keepWinCoinWhileRespin == false)
            {
                if (model.isFreeSpin.Value == false)
                {
                    OnWinSpin(0L);
                }
            }
            else
            {
                // Checks whether this spin begins a new win total; if a respin or free spin is
                // still adding to the current total, this branch leaves the display alone.
                if ((!model.isFreeSpin.Value && !model.isRespinTrigger) || (model.isFreeSpinEnd.Value && !model.isRespinTrigger) || (model.isRespinEnd && (!model.isFreeSpin.Value || model.isFreeSpinEnd.Value)) || (model.isFreeSpinEnd.Value && model.isRespinTrigger))
                {
                    OnWinSpin(0L);
                }
            }

            // The flag passed is true only when no sticky symbols are on the reels, so symbols
            // locked in free mode are handled differently during the reset.
            ResetSymbols(!ContainsStickySymbols());

            bool isForceStop = false;
            bool isStop = false;
            while (m_State == JALNEDOR.Slot.SlotState.SpinState)
            {
                // isForceStop makes the force-stop handler run once per spin, even though the
                // force-stop check keeps returning true on later frames.
                if (isForceStop == false && reelController.IsForceStop())
                {
                    isForceStop = true;
                    OnForceStopHandler();
                }

                // Once every reel has stopped, the loop ends at the next check and ResultState
                // follows.
                if (reelController.IsSpin() == false)
                {
                    m_State = JALNEDOR.Slot.SlotState.EndSpinState;
                }

                // A result counts as new only when it differs from the one ResultState stored in
                // m_CurrentSpinResult, so the reels are told to stop once, after the new result
                // arrives.
                if (isStop == false && model.spinResult != null && (m_CurrentSpinResult == null || m_CurrentSpinResult != model.spinResult))
                {
                    StopSpin(false);
                    isStop = true;
                    OnStopHandler();
                }

                yield return null;
            }
        }

        protected override void PlayStopSFX()
        {
            SoundManager.Instance.PlayFX(stopSFX.id, stopSFX.audioClip, 1f, 1, 0.05f, 0f, 0f, false, 0.3f);
        }

        protected override void OnReelSlowdownStartHandler(int reelIndex, Reel reel)
        {
            // The stop sound plays when a reel begins to slow down, not when it fully stops.
            PlayStopSFX();
        }

        protected override void OnReelSlowdownEndHandler(int reelIndex, Reel reel)
        {
            // Only a reel that shows a symbol with ID 256 can move the sound sequence on, and only
            // reels 0, 2 and 4 do so, each needing the one before. For example, a match on reels 0
            // and 4 but not 2 plays only the first sound, because reel 4 needs scatterCount to be
            // 2.
            if (reel.ContainSymbol(256, false))
            {
                switch (reelIndex)
                {
                    case 0:
                        if (scatterCount == 0)
                        {
                            SoundManager.Instance.PlayFX(scatterStopSfx[0].id, scatterStopSfx[0].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                            scatterCount++;
                        }
                        break;
                    case 2:
                        if (scatterCount == 1)
                        {
                            SoundManager.Instance.PlayFX(scatterStopSfx[1].id, scatterStopSfx[1].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                            scatterCount++;
                        }
                        break;
                    case 4:
                        if (scatterCount == 2)
                        {
                            SoundManager.Instance.PlayFX(scatterStopSfx[2].id, scatterStopSfx[2].audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                            // The third sound in the sequence comes with a shake of the reels,
                            // background and UI.
                            ShakeEffect();
                        }
                        break;
                }
            }

        }

        // reslut state.
        protected override IEnumerator ResultState()
        {
            // Storing the result here is what SpinState and IdleState compare against to tell
            // whether the next result is new.
            m_CurrentSpinResult = model.spinResult.Value;
            var spinData = model.spinResult.Value;
            if (isFree)
            {
                // In free mode these three steps run in order before any win is shown: fight
                // animations, then glove markers, then new sticky wilds, so the sticky locking is
                // finished before the paylines are drawn.
                yield return StartCoroutine(FightAniCoroutine());
                yield return StartCoroutine(Glove_ActivationCoroutine());
                yield return StartCoroutine(CreateStickySymbol());
            }

            // Only used to decide whether any coins are credited below; the amount credited is
            // totalEarnCoin.
            ulong totalWinCoin = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

            yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));

            yield return StartCoroutine(MultiplySymbolsCoroutine(spinData));

            yield return StartCoroutine(BucksCoroutine(spinData));

            // Paylines drawn during the win display are removed before crediting, so the looping
            // display started below begins clean.
            ClearPaylines();

            // Free-spin wins are credited together when the free spins end.
            if (totalWinCoin > 0L && model.isFreeSpin.Value == false)
            {
                EarnCoin(model.spinResult.Value.totalEarnCoin);
                yield return new WaitForSeconds(1f);
            }

            if (model.isFreeSpin.Value == true)
            {
                // Runs free-spin start, end or extra handling; the end branch credits the
                // free-spin total and resets isFree.
                yield return StartCoroutine(FreespinCoroutine(spinData));

                // After FreespinCoroutine, a count of 10 with a total of 15 marks the retrigger
                // point; the counter switches to the larger maximum and the retrigger popup plays.
                if (model.freeSpinCount.Value == 10 && model.freeSpins.Value == 15)
                {
                    m_FreeSpinLCD.ChangeMaxRound();
                    yield return StartCoroutine(RetriggerPopup());
                }
            }

            if (model.isRespinTrigger == true)
            {
                yield return StartCoroutine(RespinCoroutine(spinData));
            }
            else
            {
                if (model.isFreeSpin.Value == true && model.isFreeSpinEnd.Value == false)
                {
                    // Sets the reel mode for the next spin: free-spin mode only while free spins
                    // continue, normal mode otherwise, including the spin that ends free spins.
                    SetMode(freespinMode);
                }
                else
                {
                    SetMode(normalMode);
                }

                // The looping win display restarts only in normal play, or at free-spin end when
                // no saved symbols will be restored, and never under auto spin, which would spin
                // again at once.
                if (model.isFreeSpin.Value == false || (model.isFreeSpinEnd.Value == true && saveBeforeFreespinSymbols == false))
                {
                    if (model.activateAutoSpin.Value == false)
                    {
                        StartLoopHitSymbolsAndDrawPaylines();
                    }
                }
            }

            // Control returns to IdleState, which starts the next free spin, respin or auto spin.
            m_State = JALNEDOR.Slot.SlotState.IdleState;
        }

        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
            {
                yield break;
            }

            // With PAYLINES the list without unlisted-line hits is used; in all other cases the
            // full hit list is used.
            var data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ? spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;

            if (data != null)
            {
                HitSymbols(data);
                DrawPaylinesAll();

                if (isFree)
                {
                    // The counter plays its win animation whenever there are hit symbols during
                    // free mode.
                    m_FreeSpinLCD.WinAni();
                }
            }

            ulong winCoins = 0;
            ulong oriWinCoins = 0;

            // winCoins is the running total shown on the win display, while oriWinCoins is this
            // spin's own win used for the big-win check and the instant text.
            if (multiplyType == ResultMultiplyAnimationType.NONE)
            {
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;

                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value == true)
                {
                    winCoins = (model.totalFreespinWinCoin.Value) - ((spinData.totalWinCoin) - winCoins);
                }
                else if (keepWinCoinWhileRespin == true && model.isRespin == true)
                {
                    winCoins = (model.totalRespinWinCoin.Value) - ((spinData.totalWinCoin) - winCoins);
                }
            }
            else
            {
                // With a multiply animation the pre-multiply value is shown first, so the running
                // total below swaps the multiplied amount for it.
                winCoins = winCoinsType == ResultWincoinsType.ALL ? spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;

                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value == true)
                {
                    ulong temp = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    // E.g. free-spin total 2000, this spin's multiplied win 400 and pre-multiply
                    // win 200: winCoins = (2000 - 400) + 200 = 1800.
                    winCoins = (model.totalFreespinWinCoin.Value - temp) + winCoins;
                }
                else if (keepWinCoinWhileRespin == true && model.isRespin == true)
                {
                    ulong temp = winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    winCoins = (model.totalRespinWinCoin.Value - temp) + winCoins;
                }
            }

            // Jackpot coins count toward both the running total and this spin's win, so they can
            // push a spin into the big-win range.
            winCoins += spinData.totalJackpotCoin;
            oriWinCoins += spinData.totalJackpotCoin;

            if (IsBigWin(oriWinCoins))
            {
                // Lets the hit animation play for one full cycle before the big-win sequence
                // starts.
                yield return new WaitForSeconds(symbolAnimationTime);

                ResetSymbols(true);

                // The payline sequence loops behind the big-win popup and is stopped once the
                // popup closes; the hits and paylines are then drawn again in their still state.
                Coroutine hitSymbolsAndDrawPaylinesSeq = StartCoroutine(HitSymbolsAndDrawPaylinesSequence(symbolAnimationTime, hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES, true));

                yield return StartCoroutine(OpenBigwinPopup(oriWinCoins));

                StopCoroutine(hitSymbolsAndDrawPaylinesSeq);

                ResetSymbols(true);

                HitSymbols(data);
                DrawPaylinesAll();
            }

            if (winCoins > 0L)
            {
                // In free mode the win display is updated only when this spin won something
                // itself, not just because the running total is above 0.
                if (model.isFreeSpin.Value == false || (model.isFreeSpin.Value == true && oriWinCoins > 0L))
                {
                    OnWinSpin(oriWinCoins);
                }
            }

            if (oriWinCoins > 0L)
            {
                ShowInstantWinCoins(oriWinCoins);

                PlayWinAndStopSFXSequence();
            }

            if (data != null)
            {
                // Holds the result for 1.3 seconds whenever hit data existed, so the next step
                // does not replace the win display at once.
                yield return new WaitForSeconds(1.3f);
            }
        }

        /// <summary>
        /// Sets every active symbol on every reel to NORMAL; ChangeNoHitSymbol below does the same
        /// with NO_HIT.
        /// </summary>
        public void ChangeNormalSymbol()
        {
            for (int i = 0; i < reelController.GetCount(); ++i)
            {
                var reel = reelController.GetReel(i);

                for (int k = 0; k < reel.activeSymbolCount; k++)
                {
                    var symbol = reel.GetSymbol(k);

                    symbol.SetState(SymbolState.NORMAL);
                }
            }
        }

        public void ChangeNoHitSymbol()
        {
            for (int i = 0; i < reelController.GetCount(); ++i)
            {
                var reel = reelController.GetReel(i);

                for (int k = 0; k < reel.activeSymbolCount; k++)
                {
                    var symbol = reel.GetSymbol(k);

                    symbol.SetState(SymbolState.NO_HIT);
                }
            }
        }


        private IEnumerator Glove_ActivationCoroutine()
        {
            var gloveCnt = 0;

            // With no extras, no glove lights up this spin.
            if (m_CaltadorSlotModel.caltadorExtras != null)
            {
                gloveCnt = JsonWrapper.GetInt(m_CaltadorSlotModel.caltadorExtras, "glove_cnt", 0);
                // Capped to the three glove markers, e.g. a glove_cnt of 5 lights gloves 0 to 2.
                if (gloveCnt > 3)
                    gloveCnt = 3;

                for (int j = 0; j < gloveCnt; ++j)
                {
                    // Gloves lit on earlier spins are skipped, so the sound and the 0.5-second
                    // wait play only for gloves newly lit this spin.
                    if (gloveArray[j].isOn == false)
                    {
                        gloveArray[j].OnGlove();
                        // The glove sound is sent to both the local fx player and SoundManager.
                        fxSoundManager.PlaySfx(gloveSfx.audioClip, 0.7f, 0.7f, false);
                        SoundManager.Instance.PlayFX(gloveSfx.id, gloveSfx.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                        yield return new WaitForSeconds(0.5f);
                    }
                }
            }
        }

        private void Glove_Disable()
        {
            for (var i = 0; i < 3; i++)
            {
                gloveArray[i].DisableGlove();
            }
        }

        private IEnumerator CreateStickySymbol()
        {
            var bCreate = false;

            // The looping win display is stopped before new sticky symbols are added to the reels.
            StopLoopHitSymbolsAndDrawPaylines();

            for (var i = 0; i < reelController.GetCount(); i++)
            {
                var reel = reelController.GetReel(i);

                for (var j = 0; j < reel.activeSymbolCount; j++)
                {
                    var symbol = reel.GetSymbol(j);

                    // Positions that already hold a sticky symbol are skipped, so a wild is locked
                    // only once.
                    if (reel.IsStickySymbol(j) == false)
                    {

                        if (symbol.wild)
                        {
                            bCreate = true;

                            var stickySymbol = reel.AddStickySymbol(j);
                            // The overwrite states map NORMAL, NO_HIT and HIT onto themselves with
                            // the extra value 1, matching the STICKY state set just before.
                            stickySymbol.SetState(SymbolState.STICKY, 1);
                            stickySymbol.AddOverwriteState(SymbolState.NORMAL, SymbolState.NORMAL, 1, 0);
                            stickySymbol.AddOverwriteState(SymbolState.NO_HIT, SymbolState.NO_HIT, 1, 0);
                            stickySymbol.AddOverwriteState(SymbolState.HIT, SymbolState.HIT, 1, 0);

                            stickySymbolList.Add(stickySymbol);
                        }
                    }
                }
            }

            // The rope sound and one-second wait happen only on spins that created new sticky
            // symbols.
            if (bCreate)
            {
                SoundManager.Instance.PlayFX(stickyRopeSfx.id, stickyRopeSfx.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                yield return new WaitForSeconds(1f);
            }

            // Every sticky symbol, old or new, gets the light effect on each free spin that has
            // any.
            if (stickySymbolList.Count > 0)
            {
                for (var i = 0; i < stickySymbolList.Count; i++)
                {
                    // SendMessage with DontRequireReceiver means symbols without a LightEffect
                    // method are skipped without an error.
                    stickySymbolList[i].SendMessage("LightEffect", SendMessageOptions.DontRequireReceiver);
                }

                yield return new WaitForSeconds(0.3f);
            }
        }

        private IEnumerator DestroyStickySymbol()
        {

            // Each sticky symbol's overwrite states are removed and the symbol reset before the
            // reels drop their sticky symbols, so reused symbols do not keep sticky behaviour.
            for (int i = 0; i < stickySymbolList.Count; i++)
            {
                stickySymbolList[i].RemoveAllOverwriteState();
                stickySymbolList[i].Reset();
            }

            stickySymbolList.Clear();
            RemoveAllStickySymbols();

            yield return null;
        }

        private IEnumerator FightAniCoroutine()
        {
            var reelIdx = 0;
            var column = 0;

            var isAni = false;

            // Goes through all 15 entries of fightAniOrder in the configured order, which is the
            // order the fight animations start in.
            for (var i = 0; i < 15; ++i)
            {
                reelIdx = fightAniOrder[i] / 3;
                column = fightAniOrder[i] % 3;

                var symbol = m_ReelController.GetReel(reelIdx).GetSymbol(column);

                // Sticky symbols do not replay the fight animation; only a symbol with ID 128 or a
                // wild that is not yet sticky does, 0.1 seconds apart.
                if (m_ReelController.GetReel(reelIdx).IsStickySymbol(column) == false)
                {
                    if (symbol.ID == 128 || symbol.wild == true)
                    {
                        isAni = true;
                        symbol.SendMessage("HI1_Symbol_FightAni", SendMessageOptions.DontRequireReceiver);
                        yield return new WaitForSeconds(0.1f);
                    }
                }
            }

            if (isAni)
            {
                // If any fight animation started, waits 4 seconds for them to finish before the
                // gloves and sticky symbols.
                yield return new WaitForSeconds(4.0f);
            }

        }

        protected override void PlayScatterHitSFX()
        {
            SoundManager.Instance.PlayFX(scatterHitSFX.id, scatterHitSFX.audioClip, 1f, 1, 0.25f, 0f, 0f, false, 0.3f);
        }

        protected override IEnumerator FreespinCoroutine(SpinResult spinData)
        {
            // The branches are checked in order, so a start flag wins over end, and end wins over
            // extra spins.
            if (model.isFreeSpinStart.Value == true)
            {
                if (saveBeforeFreespinSymbols)
                {
                    // The normal-mode symbols are saved before the free-spin symbols are shown, so
                    // the end branch can restore them with LoadSymbols.
                    SaveSymbols();
                }

                yield return StartCoroutine(ShowScatterSymbols());

                SetMode(freespinMode);

                isFree = true;

                FreeModeUI();
                fxSoundManager.PlayBgm(audienceSfx.audioClip, 1f);
                // The normal-mode spin sound is paused for the whole free-spin run; PlaySpinSFX
                // uses a one-shot sound while isFree is true.
                m_SpinSFX.PauseSpinSFX();

                yield return StartCoroutine(OpenFreeGamePopup());

                // Animated reveal of the counter with the starting values from the model.
                yield return StartCoroutine(SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value, true));

            }
            else if (model.isFreeSpinEnd.Value == true)
            {
                // The result popup is awaited first; crediting the total and switching back to
                // normal mode happen only after it closes.
                yield return StartCoroutine(OpenFreespinsResultPopup());

                // The whole free-spin win is credited here at once, since ResultState skipped
                // crediting during free spins.
                EarnCoin(model.totalFreespinWinCoin.Value);
                SetMode(normalMode);
                isFree = false;

                NormalModeUI();
                Glove_Disable();
                fxSoundManager.PauseBgm();

                // Sticky symbols are removed before ResetSymbols(true), and the saved normal
                // symbols are loaded last.
                yield return StartCoroutine(DestroyStickySymbol());
                ResetSymbols(true);

                if (saveBeforeFreespinSymbols)
                {
                    LoadSymbols();
                    HideHighlightPanel();
                }
            }
            else if (model.isExtraFreeSpinStart.Value == true)
            {

                // Extra free spins with the SCATTER type show the scatters and update the counter;
                // other types only show the extra symbols, then both open the extra popup.
                ResetSymbols(true);

                if (extraSymbolType == ResultExtraSymbolAnimationType.SCATTER)
                {
                    yield return StartCoroutine(ShowScatterSymbols());

                    yield return StartCoroutine(SetFreespins(true, model.freeSpinCount.Value, model.freeSpins.Value));
                }
                else
                {
                    yield return StartCoroutine(ShowExtraSymbols());
                }

                yield return StartCoroutine(OpenExtraPopup());
            }
        }

        private IEnumerator SetFreespins(bool isOn, int freeCount, int totalCount, bool bAnim = false)
        {
            // A negative count is clamped to 0 before it reaches the display.
            if (freeCount < 0)
            {
                freeCount = 0;
            }


            if (isOn)
            {
                // Show is called only when the counter is hidden, so calls on every free spin do
                // not replay its reveal.
                if (!m_FreeSpinLCD.IsShow)
                {
                    m_FreeSpinLCD.Show(true, bAnim);
                }
            }
            else
            {
                m_FreeSpinLCD.Show(isOn, bAnim);
            }

            // Waits for the counter to finish updating, which can be animated when bAnim is true.
            yield return StartCoroutine(m_FreeSpinLCD.SetFreeSpinCount(freeCount, bAnim));
        }

        public override IEnumerator OpenFreeGamePopup()
        {
            // BGM is paused while the intro popup shows and resumed after it closes; the wait loop
            // checks the close flag once per frame.
            SoundManager.Instance.PauseBGM();

            bool isDone = false;

            PopupManager.Instance.OpenCachedPopup<Slot21_FreeSpinPopup>(POPUP_FREESPIN, x =>
            {
                // The 0 coin value and INTRO type show the free-spin start popup, which closes
                // itself after 2.5 seconds.
                x.Init(0L, Slot21_FreePopupType.INTRO, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, (type) =>
                {
                    isDone = true;
                });
            });

            while (!isDone)
            {
                yield return null;
            }

            SoundManager.Instance.ResumeBGM();
        }

        public IEnumerator RetriggerPopup()
        {
            SoundManager.Instance.PauseBGM();

            bool isDone = false;
            PopupManager.Instance.OpenCachedPopup<Slot21_FreeSpinPopup>(POPUP_FREESPIN, x =>
            {
                // Same pattern as the intro popup, with the RETRIGGER type.
                x.Init(0L, Slot21_FreePopupType.RETRIGGER, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, (type) =>
                {
                    isDone = true;
                });
            });

            while (!isDone)
            {
                yield return null;
            }

            SoundManager.Instance.ResumeBGM();
        }

        public override IEnumerator OpenFreespinsResultPopup()
        {
            m_FreeSpinLCD.Show(false, false);

            // BGM is stopped here, using 0.3 as the fade argument, and ResumeBGM is called once
            // the popup closes.
            SoundManager.Instance.StopBGM(true, 0.3f);

            bool isDone = false;

            // Read once before opening, so the popup shows the total as it stood when the free
            // spins ended.
            var m_totalFreespinWinCoin = model.totalFreespinWinCoin.Value;

            // A positive total shows the CONGRATULATION popup with the amount; a zero total shows
            // COMPLETED with 0.
            if (m_totalFreespinWinCoin > 0L)
            {
                PopupManager.Instance.OpenCachedPopup<Slot21_FreeSpinPopup>(POPUP_FREESPIN, x =>
                {
                    x.Init(m_totalFreespinWinCoin, Slot21_FreePopupType.CONGRATULATION, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, (type) =>
                    {
                        isDone = true;
                    });
                });
            }
            else
            {
                m_FreeSpinLCD.Show(false, false);
                PopupManager.Instance.OpenCachedPopup<Slot21_FreeSpinPopup>(POPUP_FREESPIN, x =>
                {
                    x.Init(0L, Slot21_FreePopupType.COMPLETED, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, (type) =>
                    {
                        isDone = true;
                    });
                });
            }

            while (!isDone)
            {
                yield return null;
            }

            SoundManager.Instance.ResumeBGM();
        }

        public override IEnumerator OpenBigwinPopup(ulong winCoins)
        {
            // The base class big-win step runs in full before the slot's own win popup opens.
            yield return StartCoroutine(base.OpenBigwinPopup(winCoins));

            if (isFree)
            {
                // BGM is paused only in free mode, and resumed below only in free mode.
                SoundManager.Instance.PauseBGM();
            }

            // Paused in both modes, so the spin sound does not play under the win popup.
            m_SpinSFX.PauseSpinSFX();

            bgFx_FreeSpin.SetActive(false);
            bgFx_FreeSpin_Win.SetActive(true);

            var winType = (model as CaltadorSlotModel).winType;
            // A model winType of NONE falls back to BIGWIN, so the popup always gets a win tier to
            // show.
            if (winType.Equals(WinType.NONE))
            {
                winType = WinType.BIGWIN;
            }

            bool isDone = false;
            PopupManager.Instance.OpenCachedPopup<Slot21_SlotWinPopup>(POPUP_SLOTWIN, a =>
            {
                a.Init(winCoins, winType, () => { isDone = true; });
            });

            while (!isDone)
            {
                yield return null;
            }

            if (isFree)
            {
                SoundManager.Instance.ResumeBGM();
            }

            // These lines run in normal mode too; the free-spin background effect comes back
            // only while free mode is on.
            bgFx_FreeSpin.SetActive(isFree);
            // Without this the win effect would stay on after the popup closes.
            bgFx_FreeSpin_Win.SetActive(false);

        }

        /// <summary>
        /// Opens the win popup with a given type and amount, without the sound or background
        /// changes of OpenBigwinPopup.
        /// </summary>
        private IEnumerator OpenBigWinPopupDebug(WinType winType, ulong totalWinCoin)
        {
            bool isDone = false;
            PopupManager.Instance.OpenCachedPopup<Slot21_SlotWinPopup>(POPUP_SLOTWIN, a =>
            {
                a.Init(totalWinCoin, winType, () => { isDone = true; });
            });

            while (!isDone)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Same popup choice as OpenFreespinsResultPopup for a given amount, without hiding the
        /// counter or changing BGM.
        /// </summary>
        private IEnumerator OpenFreespinsResultPopupDebug(ulong wincoin)
        {
            bool isDone = false;

            var m_totalFreespinWinCoin = wincoin;

            if (m_totalFreespinWinCoin > 0L)
            {
                PopupManager.Instance.OpenCachedPopup<Slot21_FreeSpinPopup>(POPUP_FREESPIN, x =>
                {
                    x.Init(m_totalFreespinWinCoin, Slot21_FreePopupType.CONGRATULATION, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, (type) =>
                    {
                        isDone = true;
                    });
                });
            }
            else
            {
                PopupManager.Instance.OpenCachedPopup<Slot21_FreeSpinPopup>(POPUP_FREESPIN, x =>
                {
                    x.Init(0L, Slot21_FreePopupType.COMPLETED, SLOT_FREEGAME_POPUP_AUTOCLOSE_TIME, (type) =>
                    {
                        isDone = true;
                    });
                });
            }



            while (!isDone)
            {
                yield return null;
            }
        }

        public void ShakeEffect()
        {
            float duration = reelShakeDuration;
            float strength = reelShakeStrength;
            int vibrato = reelShakeVibrato;

            // DOKill(true) completes any running tween on each transform first, so a new shake
            // starts from the settled position instead of adding to an earlier shake.
            reelController.transform.DOKill(true);
            reelController.transform.DOShakePosition(duration, strength, vibrato);

            m_Bg.DOKill(true);
            // The background and UI shake one second longer at a quarter of the strength and a
            // fifth of the vibrato; with the defaults that is 1.8 seconds, 0.125 strength and 10
            // vibrato (integer 50 / 5).
            m_Bg.DOShakePosition(duration + 1f, strength * 0.25f, vibrato / 5);

            m_UI.DOKill(true);
            m_UI.DOShakePosition(duration + 1f, strength * 0.25f, vibrato / 5);
        }
    }
}
