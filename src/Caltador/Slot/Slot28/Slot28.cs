/*
 * Runs one slot machine's game flow on top of the SlotMachine base: reel-stop scatter
 * highlighting, win sounds and win counters, free-spin popups, and a jackpot path. When a spin
 * result carries a jackpot hit, ResultState first shows any non-jackpot win. It then flies the
 * queued floating bonus objects to the jackpot gauge and runs the minigame behind the door
 * animation. It ends with the jackpot popup, which resets the gauge and the door. StopSpin, the
 * win wait loops and the minigame auto-flip share m_IsStepSkip. Slot28_WinDurationTime is set by
 * SetWinDuration before each win display and is read by every timing loop.
 */
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using JALNEDOR.Sound;
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Caltador.Slot.Slot28
{
    public class Slot28 : SlotMachine
    {
        /// <summary>
        /// Background object shown only in the free-spin mode; OnChangeMode toggles it.
        /// </summary>
        [Separator("Slot28")]
        [SerializeField]
        private GameObject freeSpinReelBG;

        /// <summary>
        /// Spine gauge whose animation names are built from the gauge step, e.g. "gauge3" and
        /// "gaugeLoop3".
        /// </summary>
        [Header("- Jackpot")]
        [SerializeField]
        private SkeletonGraphic m_JackpotUI;

        /// <summary>
        /// Door skeleton that plays jpuiOpen, jpuiClose, jpuiIntro and jpuiLoop around the
        /// minigame; it is moved to the last sibling so it draws over the reels.
        /// </summary>
        [SerializeField]
        private SkeletonGraphic m_JackpotUIDoor;

        [SerializeField]
        private Slot28_Minigame m_Minigame;

        [SerializeField]
        private Slot28_JackpotHUD m_JackpotHUD;

        [Header("- Sound")]
        public SFXAudioClipInfo FreespinPopupSFX;
        public SFXAudioClipInfo ScatterWaitSFX;
        /// <summary>
        /// Win sounds indexed by Slot28WinStep (0 to 3); steps past the array's end play nothing.
        /// </summary>
        public SFXAudioClipInfo[] WinPopupSFX;
        public SFXAudioClipInfo WildLandOnSFX;
        public SFXAudioClipInfo MinigameIntro;
        public SFXAudioClipInfo MinigameOutro;
        public SFXAudioClipInfo ButtonClickSFX;

        /// <summary>
        /// Cache keys registered in OnSlotMachineEnter and removed again in OnSlotMachineExit; each
        /// maps to a prefab name in the machine's asset bundle.
        /// </summary>
        private readonly string SLOT_FREESPINS_POPUP_ID = "Slot28FreespinsPopup";
        private readonly string SLOT_FREESPINSRESULT_POPUP_ID = "Slot28FreespinsResultPopup";
        private readonly string SLOT_JACKPOT_POPUP_ID = "Slot28JackpotPopup";

        private const int WILD_SYMBOL_INDEX = 2048;
        private const int SCATTER_SYMBOL_INDEX = 4096;
        /// <summary>
        /// Equals WILD_SYMBOL_INDEX | SCATTER_SYMBOL_INDEX (2048 | 4096), so a single AND test in
        /// OnReelSlowdownEndHandler matches a symbol ID carrying either flag.
        /// </summary>
        private const int IS_SCATTER_SYMBOL = 6144;

        /// <summary>
        /// Pool of floating bonus objects; the factory also captures the prefab's local scale the
        /// first time it builds one, into m_BonusSymbolSize.
        /// </summary>
        private ObjectPool<Transform> m_BokObjectPool;

        /// <summary>
        /// Queue of bonus objects waiting to fly, filled by OnBonusSymbol and emptied at the end of
        /// MoveBok or on exit.
        /// </summary>
        private List<FloatingBok> m_BonusSymolPosList;


        private Vector2 m_BonusSymbolSize;

        /// <summary>
        /// Stays true while every reel checked so far has shown a scatter or wild; once a reel
        /// shows none, later reels are no longer checked.
        /// </summary>
        private bool IsPossibleScatter = true;

        /// <summary>
        /// Last gauge step shown on m_JackpotUI, so FourtuneBoxAni replays the transition only when
        /// the step changes.
        /// </summary>
        private int currentStep = 1;

        /// <summary>
        /// sfx 경로를 지정하여 야하므로..
        /// </summary>
        private string m_PlaySound;

        /// <summary>
        /// Length of the current win presentation in seconds (2 to 5), set by SetWinDuration from
        /// the win step.
        /// </summary>
        private float Slot28_WinDurationTime;

        #region Enter

        protected override void OnSlotMachineEnter()
        {
            base.OnSlotMachineEnter();
            // Capacity covers one entry per visible reel cell.
            m_BonusSymolPosList = new List<FloatingBok>(model.reelColumn * model.reelRow);
            m_BokObjectPool = new ObjectPool<Transform>(5, ()=>
            {
                var t = GameObjectSingleton<AssetBundleManager>.Instance.GetGameObject(model.assetBundleName, "FloatingBok").transform;
                if (m_BonusSymbolSize.x == 0)
                {
                    m_BonusSymbolSize.x = t.localScale.x;
                    m_BonusSymbolSize.y = t.localScale.y;
                }
                return t;
            });

            // Passing true with each popup registration, and removing the same keys on exit, pairs
            // every cache entry with this machine's lifetime.
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot28_FreespinsPopup>(this.SLOT_FREESPINS_POPUP_ID, PopupOptions.New(model.assetBundleName, "Slot28_FreespinsPopup", string.Empty), true);
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot28_FreespinsResultPopup>(this.SLOT_FREESPINSRESULT_POPUP_ID, PopupOptions.New(model.assetBundleName, "Slot28_FreespinsResultPopup", string.Empty), true);
            GameObjectSingleton<PopupManager>.Instance.AddPopupCache<Slot28_JackpotPopup>(this.SLOT_JACKPOT_POPUP_ID, PopupOptions.New(model.assetBundleName, "Slot28_JackpotPopup", string.Empty), true);
        }

        #endregion

        protected override void OnSlotMachineExit()
        {
            base.OnSlotMachineExit();

            // Kill the tweens on each queued object before returning it, so no tween keeps driving
            // an object that sits in the pool.
            for (int i = 0; i < m_BonusSymolPosList.Count; i++)
            {
                FloatingBok floatingBok = m_BonusSymolPosList[i];
                if (floatingBok.objBok != null)
                {
                    var sprite = floatingBok.objBok.GetComponent<SpriteRenderer>();
                    sprite.DOKill();
                    sprite.transform.DOKill();
                    m_BokObjectPool.Return(floatingBok.objBok);
                }
            }
            m_BonusSymolPosList.Clear();
            m_BokObjectPool.Release();

            Slot28_WinDurationTime = winDurationTime;

            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache(SLOT_FREESPINS_POPUP_ID);
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache(SLOT_FREESPINSRESULT_POPUP_ID);
            GameObjectSingleton<PopupManager>.Instance.RemovePopupCache(SLOT_JACKPOT_POPUP_ID);
        }

        #region SlotState

        protected override IEnumerator EnterState()
        {
            // The state moves to idle only after the intro coroutine finishes.
            yield return StartCoroutine(IntroAnimation());

            m_State = SlotState.IdleState;
        }

        #endregion


        private IEnumerator IntroAnimation()
        {
            // A saved gauge above zero resumes the looping animation of its step; zero shows
            // gauge1 frozen on its first frame by setting TimeScale to 0.
            var step = this.GetGuageStep(this.model.gauge.Value);
            if (step > 0)
            {
                this.currentStep = step;
                this.m_JackpotUI.AnimationState.SetAnimation(0, "gaugeLoop" + step, true);
                this.m_JackpotUI.AnimationState.GetCurrent(0).TimeScale = 1f;
            }
            else
            {
                this.currentStep = 0;
                this.m_JackpotUI.AnimationState.SetAnimation(0, "gauge1", false);
                this.m_JackpotUI.AnimationState.GetCurrent(0).TimeScale = 0f;
            }
            // The door's open animation is set but paused for 0.5 s, so the door holds its first
            // frame briefly before it opens.
            this.m_JackpotUIDoor.AnimationState.SetAnimation(0, "jpuiOpen", false);
            var uiDoorTrack = this.m_JackpotUIDoor.AnimationState.GetCurrent(0);
            uiDoorTrack.TimeScale = 0f;
            
            yield return new WaitForSeconds(0.5f);

            uiDoorTrack.TimeScale = 1f;
        }

        /// <summary>
        /// Maps the gauge to a step from 0 to 9, where 22000 spans ten steps and any positive value
        /// gets at least step 1. Example: gauge 5000 gives (int)(2.27) = 2, plus 1 = 3; gauge 1
        /// gives 0 + 1 = 1; gauge 22000 gives 11, which is clamped to 9; zero or negative stays 0.
        /// </summary>
        private int GetGuageStep(int gauge)
        {
            int step = 0;
            if (gauge > 0)
            {
                step = (int)(gauge / 22000f * 10f);
            }

            if (gauge > 0)
            {
                step++;
            }

            if (step > 9)
            {
                step = 9;
            }

            return step;
        }

        /// <summary>
        /// Plays the one-shot "gaugeN" transition and queues "gaugeLoopN" after it, but only when
        /// the step has risen past zero and differs from currentStep; otherwise the current loop
        /// keeps running.
        /// </summary>
        private void FourtuneBoxAni(int gauge)
        {
            var step = this.GetGuageStep(gauge);
            if (this.currentStep != step && step > 0)
            {
                this.currentStep = step;
                this.m_JackpotUI.AnimationState.SetAnimation(0, "gauge" + currentStep, false);
                this.m_JackpotUI.AnimationState.GetCurrent(0).TimeScale = 1f;
                var time = this.m_JackpotUI.AnimationState.GetCurrent(0).AnimationEnd;
                this.m_JackpotUI.AnimationState.AddAnimation(0, "gaugeLoop" + step, true, time);
            }
        }

        protected override void OnChangeMode(string mode)
        {
            base.OnChangeMode(mode);

            if (string.Equals(mode, this.normalMode))
            {
                this.freeSpinReelBG.SetActive(false);
            }
            else if (string.Equals(mode, this.freespinMode))
            {
                this.freeSpinReelBG.SetActive(true);
            }
        }
        
        /// <summary>
        /// No yield here, so the sound stop and the HUD blink run as soon as the state is
        /// requested; the base coroutine is returned unchanged for the caller to run.
        /// </summary>
        protected override IEnumerator SpinState()
        {
            if (m_PlaySound != null)
            {
                // Stops a win sound that may still be playing from the previous result.
                GameObjectSingleton<SoundManager>.Instance.StopFX(m_PlaySound);
            }
            this.m_JackpotHUD.blink = true;
            return base.SpinState();
        }

        /// <summary>
        /// Set from a forced StopSpin and read by the win wait loops, PlayWinSFXCoroutine and the
        /// minigame auto-flip, all of which clear it after use.
        /// </summary>
        protected bool m_IsStepSkip;

        /// <summary>
        /// Time.time when the current win display began, compared in DoSkipHitAllSymbols.
        /// </summary>
        protected float m_WinStartT;

        /// <summary>
        /// Win amounts last handed to OnWinSpin and ShowInstantWinCoins; they are re-sent with zero
        /// duration when the display is cut short.
        /// </summary>
        protected ulong m_SpinWinCoin;

        protected ulong m_EarnCoin;

        public override void StopSpin(bool forceStop = false)
        {
            // Record whether the player forced the stop so the following presentation loops can
            // end early.
            this.m_IsStepSkip = forceStop;
            base.StopSpin(forceStop);
        }

        /// <summary>
        /// Must run before each win display, so a skip or a coin count from the previous spin is
        /// not acted on.
        /// </summary>
        protected virtual void PrepareSkipHitAllSymbols()
        {
            m_WinStartT = Time.time;
            this.m_IsStepSkip = false;
            m_EarnCoin = 0;
            m_SpinWinCoin = 0;
        }

        /// <summary>
        /// When the display ended before its planned length (duration minus winDelayTime), both
        /// counters are called again with duration 0 so they jump to their final values. Example:
        /// duration 4.2 s, skipped after 1 s; the counters finish at once.
        /// </summary>
        protected virtual void DoSkipHitAllSymbols()
        {
            m_IsStepSkip = false;
            if (Time.time - m_WinStartT < Slot28_WinDurationTime - winDelayTime)
            {
                if (m_EarnCoin > 0)
                {
                    ShowInstantWinCoins(m_EarnCoin, 0);
                }
                if (m_SpinWinCoin > 0)
                {
                    OnWinSpin(m_SpinWinCoin, 0);
                }
            }
        }
        
        protected override void OnReelSlowdownEndHandler(int reelIndex, Reel reel)
        {
            base.OnReelSlowdownEndHandler(reelIndex, reel);

            // Reel 0 always starts a new check; a later reel is checked only while the chain is
            // unbroken.
            if (reelIndex == 0 || this.IsPossibleScatter)
            {
                bool scatterExist = false;
                for (int j = 0; j < reel.activeSymbolCount; j++)
                {
                    Symbol symbol = reel.GetSymbol(j);
                    if ((symbol.ID & IS_SCATTER_SYMBOL) != 0)
                    {
                        // The waiting sound is skipped during a forced stop, but the symbol state
                        // is still set.
                        if (!m_ReelController.IsForceStop())
                        {
                            GameObjectSingleton<SoundManager>.Instance.PlayFX(ScatterWaitSFX.id, ScatterWaitSFX.audioClip, 1f, 1, 0, 0, 0, false);
                        }

                        // ETC_1 marks a landed scatter or wild for highlighting; OnReelEndHandler
                        // sets these back to NORMAL once the chain breaks.
                        symbol.SetState(SymbolState.ETC_1);
                        scatterExist = true;
                    }
                }
                this.IsPossibleScatter = scatterExist;
            }
        }

        protected override void OnReelEndHandler(int reelIndex, Reel reel)
        {
            if (this.IsPossibleScatter == false)
            {
                // Only the first three reels trigger the reset. Example: the chain breaks at reel
                // 2, so reels 0 and 1 return to NORMAL.
                if (reelIndex < 3)
                {
                    for (int index = 0; index <= reelIndex - 1; index++)
                    {
                        var nextReel = m_ReelController.GetReel(index);
                        nextReel.SetAllSymbolsState(SymbolState.NORMAL);
                    }
                }
            }
        }

        public void OnButtonClickSFX()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayFX(ButtonClickSFX.id, ButtonClickSFX.audioClip, 1f, 1, 0, 0, 0, false);
        }

        #region FreeGame

        /// <summary>
        /// Shared body for the first and the extra free-spin popup: an extra popup closes itself
        /// after 4.15 s, the first one after 30 s, and the coroutine waits until the popup's close
        /// callback sets isDone.
        /// </summary>
        private IEnumerator OpenFreeGamePopup(bool bExtra)
        {
            GameObjectSingleton<SoundManager>.Instance.PlayFX(FreespinPopupSFX.id, FreespinPopupSFX.audioClip, 1f, 1, 0, 0, 0, false);

            bool isDone = false;

            float autoCloseTime = bExtra ? 4.15f : 30f;

            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot28_FreespinsPopup>(SLOT_FREESPINS_POPUP_ID, (p) =>
            {
                p.Init(bExtra, autoCloseTime, (closeType) =>
                {
                    isDone = true;
                });
            }, null);

            while (!isDone)
            {
                yield return null;
            }

            // The popup sound is stopped only after the popup has closed.
            GameObjectSingleton<SoundManager>.Instance.StopFX(FreespinPopupSFX.id);
        }

        public override IEnumerator OpenFreeGamePopup()
        {
            yield return OpenFreeGamePopup(false);
        }

        public override IEnumerator OpenExtraPopup()
        {
            yield return OpenFreeGamePopup(true);

        }

        public override IEnumerator OpenFreespinsResultPopup()
        {
            bool isDone = false;

            float autoCloseTime = 30f;

            // Shows the whole free-spin total against the total bet and blocks until the popup
            // reports it closed.
            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot28_FreespinsResultPopup>(SLOT_FREESPINSRESULT_POPUP_ID, (p) =>
            {
                p.Init(model.totalFreespinWinCoin.Value, model.totalBet.Value, autoCloseTime, (closeType) =>
                {
                    isDone = true;
                });
            }, null);

            while (!isDone)
            {
                yield return null;
            }
        }

        #endregion


        #region JackpotGame

        /// <summary>
        /// Pairs the reel cell where a bonus landed with the pooled object that flies from there to
        /// the gauge.
        /// </summary>
        private struct FloatingBok
        {
            public Transform fromPos;
            public Transform objBok;
        }

        /// <summary>
        /// The values 0 to 3 match the positions in spinResult.progs that GetJackpotType searches;
        /// NONE (-1) means no match.
        /// </summary>
        public enum JACKPOT_TYPE
        {
            NONE = -1,
            GRAND = 0,
            MEGA = 1,
            MAJOR = 2,
            MINOR = 3,
        }

        private IEnumerator MinigameSequence(JACKPOT_TYPE jackpotType)
        {
            yield return new WaitForSeconds(0.75f);

            // Symbols are reset before the door covers the reels.
            ResetSymbols();

            this.m_JackpotUIDoor.transform.SetAsLastSibling();

            GameObjectSingleton<SoundManager>.Instance.StopBGM();
            GameObjectSingleton<SoundManager>.Instance.PlayFX(MinigameIntro.id, MinigameIntro.audioClip);

            var ani = this.m_JackpotUIDoor.AnimationState;
            ani.SetAnimation(0, "jpuiClose", false);
            float dur = ani.GetCurrent(0).AnimationEnd;
            yield return new WaitForSeconds(dur);

            ani.SetAnimation(0, "jpuiIntro", false);
            dur = ani.GetCurrent(0).AnimationEnd;
            // The minigame appears at 90% of the intro and the remaining 10% plays before the loop
            // starts, so the door opening overlaps the game becoming visible.
            yield return new WaitForSeconds(dur * 0.9f);

            m_Minigame.Show();

            bool isComplete = false;
            m_Minigame.Play(jackpotType, () =>
            {
                isComplete = true;
            });

            yield return new WaitForSeconds(dur * 0.1f);
            ani.SetAnimation(0, "jpuiLoop", true);

            // Play is called before the minigame reports ready; flipping starts only once
            // m_IsMinigameReady is set.
            while (!m_Minigame.m_IsMinigameReady)
            {
                yield return null;
            }

            var t = 0f;
            var delay = 0.1f;
            this.m_IsStepSkip = false;
            // Once t passes the popup auto-close time, or the player forces a stop, one item is
            // flipped, then the loop waits 0.1 s before checking again, so flips keep coming
            // automatically until the minigame reports completion.
            while (!isComplete)
            {
                if (t > Constants.SLOT_JACKPOT_POPUP_AUTOCLOSE_TIME || this.m_IsStepSkip)
                {
                    m_Minigame.FlipItem();
                    yield return new WaitForSeconds(delay);
                    t += delay;
                    this.m_IsStepSkip = false;
                }
                yield return null;
                t += Time.deltaTime;
            }

            yield return m_Minigame.PlayWinAni();
            yield return new WaitForSeconds(2f);

            // GRAND and MEGA pass 0 to the HUD; MAJOR and MINOR pass 1.
            if (jackpotType == JACKPOT_TYPE.GRAND || jackpotType == JACKPOT_TYPE.MEGA)
            {
                m_JackpotHUD.SetJackpot(0);
            }
            else
            {
                m_JackpotHUD.SetJackpot(1);
            }
        }

        private IEnumerator OpenJackpotPopup(JACKPOT_TYPE jackpotType, ulong winCoins)
        {
            GameObjectSingleton<SoundManager>.Instance.StopBGM();
            GameObjectSingleton<SoundManager>.Instance.PlayFX(MinigameOutro.id, MinigameOutro.audioClip);

            bool isDone = false;

            float autoCloseTime = 30f;

            GameObjectSingleton<PopupManager>.Instance.OpenCachedPopup<Slot28_JackpotPopup>(SLOT_JACKPOT_POPUP_ID, (p) =>
            {
                p.Init(jackpotType, winCoins, autoCloseTime, (closeType) =>
                {
                    isDone = true;
                });
            }, null);

            while (!isDone)
            {
                yield return null;
            }

            // After the popup closes, the minigame is reset and hidden, the gauge returns to its
            // frozen first frame with currentStep 0, and the door opens again.
            m_Minigame.ResetGame();
            m_Minigame.Hide();

            GameObjectSingleton<SoundManager>.Instance.StopFX(MinigameOutro.id);

            this.currentStep = 0;
            this.m_JackpotUI.AnimationState.SetAnimation(0, "gauge1", false);
            this.m_JackpotUI.AnimationState.GetCurrent(0).TimeScale = 0f;
            this.m_JackpotUIDoor.AnimationState.SetAnimation(0, "jpuiOpen", false);
        }

        /// <summary>
        /// Finds the hit on line -2 whose pay equals one of the progressive amounts and turns that
        /// amount's index into the enum through its name. Example: pay equals progs[2], so the name
        /// is "MAJOR" and the result is MAJOR; no match leaves -1, which gives NONE. The last
        /// matching hit in the list wins.
        /// </summary>
        private JACKPOT_TYPE GetJackpotType(SpinResult spinResult)
        {
            int jpIndex = -1;
            for (int i = 0; i < spinResult.paylineHitDataList.Count; i++)
            {
                var line = spinResult.paylineHitDataList[i].line;
                if (line == -2)
                {
                    var hitCoin = spinResult.paylineHitDataList[i].pay;
                    for (int j = 0; spinResult.progs != null && j < spinResult.progs.Count; j++)
                    {
                        var jpCoin = spinResult.progs[j];
                        if (jpCoin == hitCoin)
                        {
                            jpIndex = j;
                            break;
                        }
                    }
                }
            }
            var jackpotType = (JACKPOT_TYPE)Enum.Parse(typeof(JACKPOT_TYPE), Enum.GetName(typeof(JACKPOT_TYPE), jpIndex));
            return jackpotType;
        }

        /// <summary>
        /// Same search as GetJackpotType, but returns the matched pay, or 0 when nothing matches;
        /// ResultState subtracts it from the total win.
        /// </summary>
        private ulong GetJackpotCoin(SpinResult spinResult)
        {
            ulong winCoins = 0;
            for (int i = 0; i < spinResult.paylineHitDataList.Count; i++)
            {
                var line = spinResult.paylineHitDataList[i].line;
                if (line == -2)
                {
                    var hitCoin = spinResult.paylineHitDataList[i].pay;
                    for (int j = 0; spinResult.progs != null && j < spinResult.progs.Count; j++)
                    {
                        var jpCoin = spinResult.progs[j];
                        if (jpCoin == hitCoin)
                        {
                            winCoins = hitCoin;
                            break;
                        }
                    }
                }
            }
            return winCoins;
        }

        /// <summary>
        /// Only queues the object hidden at the symbol's transform; nothing moves until the next
        /// MoveBok.
        /// </summary>
        public void OnBonusSymbol(Transform pos)
        {
            var item = new FloatingBok();
            item.fromPos = pos;
            item.objBok = m_BokObjectPool.Get();
            item.objBok.gameObject.SetActive(false);

            this.m_BonusSymolPosList.Add(item);
        }

        /// <summary>
        /// Flies every queued bonus object to toPos and advances the gauge. The timeline per
        /// object: fade in over 0.2 s, grow to 1.5x over 0.4 s, move and shrink back from 0.7 s to
        /// 1.4 s, then fade and shrink to 0.3x until 1.7 s.
        /// </summary>
        private IEnumerator MoveBok(Vector2 toPos)
        {
            if (this.m_BonusSymolPosList.Count == 0)
            {
                yield break;
            }
            GameObjectSingleton<SoundManager>.Instance.PlayFX(WildLandOnSFX.id, WildLandOnSFX.audioClip);

            for (int i = 0; i < this.m_BonusSymolPosList.Count; i++)
            {
                FloatingBok floatingBok = m_BonusSymolPosList[i];
                SpriteRenderer sprite = floatingBok.objBok.GetComponent<SpriteRenderer>();
                ParticleSystem particle = floatingBok.objBok.GetChild(0).GetComponent<ParticleSystem>();

                // DOKill(true) completes any running tween first, so leftover motion cannot
                // overwrite the start position set below.
                floatingBok.objBok.DOKill(true);
                sprite.DOKill(true);

                // Reparented under the machine with worldPositionStays false, then placed at the
                // symbol's world x and y while keeping its own z.
                floatingBok.objBok.SetParent(transform, false);
                floatingBok.objBok.position = new Vector3(floatingBok.fromPos.position.x, floatingBok.fromPos.position.y, floatingBok.objBok.position.z);
                sprite.transform.localScale = new Vector3(m_BonusSymbolSize.x, m_BonusSymbolSize.y, 1);
                sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);

                floatingBok.objBok.gameObject.SetActive(true);
                particle.Play();
                sprite.DOFade(1, 0.2f);
                sprite.transform.DOScale(new Vector3(m_BonusSymbolSize.x * 1.5f, m_BonusSymbolSize.y * 1.5f, 1), 0.4f)
                    .SetEase(Ease.OutBack);
                sprite.transform.DOMove(new Vector3(toPos.x, toPos.y, floatingBok.objBok.position.z), 0.7f)
                    .SetEase(Ease.InBack)
                    .SetDelay(0.7f);
                sprite.transform.DOScale(new Vector3(m_BonusSymbolSize.x, m_BonusSymbolSize.y, 1), 0.3f)
                    .SetEase(Ease.Linear)
                    .SetDelay(0.7f);
                sprite.DOFade(0, 0.3f)
                    .SetDelay(1.4f);
                sprite.transform.DOScale(new Vector3(m_BonusSymbolSize.x * 0.3f, m_BonusSymbolSize.x * 0.3f, 1), 0.3f)
                    .SetEase(Ease.InBack)
                    .SetDelay(1.4f);
            }
            // Waiting 1.5 s lets the objects arrive before the particles stop; the last fade
            // finishes 0.2 s later, while the gauge transition starts.
            yield return new WaitForSeconds(1.5f);

            for (int i = 0; i < this.m_BonusSymolPosList.Count; i++)
            {
                FloatingBok floatingBok = m_BonusSymolPosList[i];
                ParticleSystem particle = floatingBok.objBok.GetChild(0).GetComponent<ParticleSystem>();
                particle.Stop();
            }

            // The gauge is updated from the model after the flight, so the step change appears as
            // the objects arrive.
            this.FourtuneBoxAni(this.model.gauge.Value);

            yield return new WaitForSeconds(0.5f);

            // Objects are hidden and returned, then the queue is cleared so the next spin starts
            // empty.
            for (int i = 0; i < this.m_BonusSymolPosList.Count; i++)
            {
                FloatingBok floatingBok = m_BonusSymolPosList[i];
                floatingBok.objBok.gameObject.SetActive(false);
                m_BokObjectPool.Return(floatingBok.objBok);
            }
            this.m_BonusSymolPosList.Clear();
        }

        #endregion



        protected override void LoadSymbols()
        {
            base.LoadSymbols();

            // Only restored symbols are touched: each scatter or wild among them is shown in its
            // HIT state again.
            if (!this.HasSavedSymbols())
            {
                return;
            }

            for (int i = 0; i < reelController.GetCount(); i++)
            {
                var reel = reelController.GetReel(i);
                for (int j = 0; j < reel.activeSymbolCount; j++)
                {
                    var symbol = reel.GetSymbol(j, true);
                    if (symbol.scatter || symbol.wild)
                    {
                        symbol.SetState(SymbolState.HIT);
                    }
                }
            }
        }

        protected override void PlayWinSFX()
        {
            var step = Slot28WinStep();
            if (WinPopupSFX.Length > step)
            {
                var sfx = WinPopupSFX[step];
                GameObjectSingleton<SoundManager>.Instance.PlayFX(sfx.id, sfx.audioClip);
                // Remembered so StopWinSFX and SpinState can stop the same clip later.
                m_PlaySound = sfx.id;
            }
        }

        protected override void StopWinSFX()
        {
            GameObjectSingleton<SoundManager>.Instance.StopFX(m_PlaySound);
        }

        /// <summary>
        /// Ranks the current win: 3 above 5x the total bet, 2 above 2x, 1 above 50 line bets, else
        /// 0. Example: total bet 1000 and a win of 3000 give step 2. Without a current result the
        /// step is 0.
        /// </summary>
        private int Slot28WinStep()
        {
            int step = 0;

            if (this.m_CurrentSpinResult != null)
            {
                var coin = this.m_CurrentSpinResult.Value.totalWinCoin;
                if (coin > model.totalBet.Value * 5)
                {
                    step = 3;
                }
                else if (coin > model.totalBet.Value * 2)
                {
                    step = 2;
                }
                else if (coin > model.lineBet.Value * 50)
                {
                    step = 1;
                }
            }

            return step;
        }

        /// <summary>
        /// Sets the win display length from the step: 2 s, 3.5 s, 4.2 s or 5 s for steps 0 to 3.
        /// </summary>
        private void SetWinDuration()
        {
            this.Slot28_WinDurationTime = 2f;
            var step = Slot28WinStep();
            if (step == 3)
            {
                this.Slot28_WinDurationTime = 5f;
            }
            else if (step == 2)
            {
                this.Slot28_WinDurationTime = 4.2f;
            }
            else if (step == 1)
            {
                this.Slot28_WinDurationTime = 3.5f;
            }
        }

        protected override IEnumerator PlayWinSFXCoroutine()
        {
            PlayWinSFX();

            //이펙트 종료 시간에 맞춰 재생되도록
            float currentT = 0;
            // Plays for at least 0.33 s even when skipped, then until the win duration ends or a
            // result or step skip arrives.
            while (currentT < 0.33f || (currentT < this.Slot28_WinDurationTime && !this.m_IsResultSkip && !this.m_IsStepSkip))
            {
                currentT += Time.deltaTime;
                yield return null;
            }
            StopWinSFX();
            PlayWinStopSFX();
        }

        protected override IEnumerator HitSymbolsAndDrawPaylinesCoroutine(SpinResult spinData)
        {
            PrepareSkipHitAllSymbols();

            // With hit display off, the coroutine ends right after resetting the skip state and
            // counters.
            if (hitSymbolsAllType == ResultHitSymbolsAllType.NONE)
            {
                yield break;
            }

            // A big win returns before any counters start; ResultState then goes on to MoveBok and
            // ClearPaylines.
            bool bBigWin = IsBigWin(winCoinsType == ResultWincoinsType.ALL ? spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine);

            SetWinDuration();

            var data = hitSymbolsAllType == ResultHitSymbolsAllType.PAYLINES ?
                spinData.hitReelIndexListExceptNotExistLine : spinData.hitReelIndexList;
            if (data != null)
            {
                HitSymbols(data);
                DrawPaylinesAll();

                if (!bBigWin)
                {
                    PlayWinAndStopSFXSequence();
                }
            }

            ulong winCoins = 0;
            ulong oriWinCoins = 0;
            if (multiplyType == ResultMultiplyAnimationType.NONE)
            {
                winCoins = winCoinsType == ResultWincoinsType.ALL ?
                    spinData.totalEarnCoin : spinData.totalWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                // During free spins the counter shows the running free-spin total minus the part
                // of this spin's earn not counted here. Example: total 500, earn 120, win 100
                // gives 500 - 20 = 480.
                if (model.isFreeSpin.Value)
                {
                    winCoins = model.totalFreespinWinCoin.Value - (spinData.totalEarnCoin - winCoins);
                }
                else if (keepWinCoinWhileRespin && model.isRespin)
                {
                    winCoins = model.totalRespinWinCoin.Value - (spinData.totalEarnCoin - winCoins);
                }
            }
            else 
            {
                winCoins = winCoinsType == ResultWincoinsType.ALL ?
                    spinData.totalOriWinCoin : spinData.totalOriWinCoinExceptNotExistLine;
                oriWinCoins = winCoins;

                if (model.isFreeSpin.Value)
                {
                    var oriEarnCoins = winCoinsType == ResultWincoinsType.ALL ?
                        spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    // With a multiplier, the counter starts from the total minus this spin's
                    // multiplied win plus its pre-multiplier win. Example: total 500, win 200,
                    // original 50 gives 350.
                    winCoins = model.totalFreespinWinCoin.Value - oriEarnCoins + winCoins;
                }
                else if (keepWinCoinWhileRespin && model.isRespin)
                {
                    var oriEarnCoins = winCoinsType == ResultWincoinsType.ALL ?
                        spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                    winCoins = model.totalRespinWinCoin.Value - oriEarnCoins + winCoins;
                }
            }

            if (bBigWin)
            {
                yield break;
            }

            if (winCoins > 0)
            {
                // During free spins the running total is shown only when this spin itself won
                // something.
                if (!model.isFreeSpin.Value || (model.isFreeSpin.Value && oriWinCoins > 0))
                {
                    OnWinSpin(m_SpinWinCoin = winCoins, Slot28_WinDurationTime - winDelayTime);
                }
            }
            if (oriWinCoins > 0)
            {
                ShowInstantWinCoins(m_EarnCoin = oriWinCoins, Slot28_WinDurationTime - winDelayTime);
            }

            // The wait runs only when there were hits to show; it uses the same minimum 0.33 s and
            // the same skip rules as PlayWinSFXCoroutine.
            if (data != null)
            {
                var targetT = Slot28_WinDurationTime;
                float currentT = 0;
                while (currentT < 0.33f || (currentT < targetT && !this.m_IsResultSkip && !this.m_IsStepSkip))
                {
                    currentT += Time.deltaTime;
                    yield return null;
                }
            }

            DoSkipHitAllSymbols();
        }

        protected override IEnumerator ResultState()
        {
            
            // Stored so Slot28WinStep can rank the win while this result is shown.
            this.m_CurrentSpinResult = model.spinResult.Value;
            var spinData = model.spinResult.Value;
            
            if (removeAllStickySymbolsNoRespin && ContainsStickySymbols() &&
                !model.isRespinTrigger)
            {
                RemoveAllStickySymbols();
            }

            // A jackpot result takes the first branch; any other result uses the normal hit
            // display.
            var jpType = this.GetJackpotType(spinData);
            if (jpType != JACKPOT_TYPE.NONE)
            {
                var jpCoin = this.GetJackpotCoin(spinData);
                // A non-jackpot part is displayed only when the total win exceeds the jackpot
                // amount, using the total minus the jackpot.
                if (model.spinResult != null && 
                    spinData.hitReelIndexList != null && spinData.totalWinCoin > jpCoin)
                {
                    var oriWinCoins = spinData.totalWinCoin - jpCoin;
                    var winCoins = oriWinCoins;

                    if (model.isFreeSpin.Value)
                    {
                        winCoins = model.totalFreespinWinCoin.Value - (spinData.totalEarnCoin - winCoins);
                    }
                    
                    HitSymbols(spinData.hitReelIndexList);

                    SetWinDuration();

                    if (IsBigWin(oriWinCoins))
                    {
                        var plusJp = model.isFreeSpin.Value && model.isFreeSpinStart.Value && model.totalFreespinWinCoin.Value > jpCoin;
                        if (plusJp)
                        {
                            model.totalFreespinWinCoin.Value -= jpCoin;
                        }

                        if (plusJp)
                        {
                            model.totalFreespinWinCoin.Value += jpCoin;
                        }
                    }
                    else
                    {
                        // Here the display is driven inline with the same timing and skip handling
                        // as HitSymbolsAndDrawPaylinesCoroutine.
                        PrepareSkipHitAllSymbols();

                        PlayWinAndStopSFXSequence();
                        ShowInstantWinCoins(m_EarnCoin = oriWinCoins, Slot28_WinDurationTime - winDelayTime);
                        OnWinSpin(m_SpinWinCoin = winCoins, Slot28_WinDurationTime - winDelayTime);
                        var targetT = Slot28_WinDurationTime;
                        float currentT = 0;
                        while (currentT < 0.33f || (currentT < targetT && !this.m_IsResultSkip && !this.m_IsStepSkip))
                        {
                            currentT += Time.deltaTime;
                            yield return null;
                        }

                        DoSkipHitAllSymbols();
                    }
                }
                
                
                // Bonus objects fly to the gauge before the minigame starts, then the full spin
                // win, jackpot included, is passed to OnWinSpin before the jackpot popup.
                yield return StartCoroutine(MoveBok(this.m_JackpotUI.transform.position));
                yield return StartCoroutine(MinigameSequence(jpType));

                OnWinSpin(spinData.totalWinCoin);
                yield return StartCoroutine(OpenJackpotPopup(jpType, jpCoin));

                GameObjectSingleton<SoundManager>.Instance.StopBGM();
                // BGM is restarted only for a free spin that is not the starting spin.
                if (model.isFreeSpin.Value && !model.isFreeSpinStart.Value)
                {
                    GameObjectSingleton<SoundManager>.Instance.PlayBGM(freespinBGM);

                }
            }
            else
            {
                yield return StartCoroutine(HitSymbolsAndDrawPaylinesCoroutine(spinData));

                var totalWinCoin = winCoinsType == ResultWincoinsType.ALL ?
                    spinData.totalWinCoin : spinData.totalWinCoinExceptNotExistLine;
                
                if (IsBigWin(totalWinCoin))
                {
                }
                
                // Non-jackpot spins still fly any queued bonus objects to the gauge.
                yield return StartCoroutine(MoveBok(this.m_JackpotUI.transform.position));
            }
            
            ClearPaylines();
            
            // Free spins hand the win to FreespinCoroutine; otherwise it is paid through EarnCoin.
            if (model.isFreeSpin.Value)
            {
                yield return StartCoroutine(FreespinCoroutine(spinData));
            }
            else
            {
                EarnCoin(spinData.totalWinCoin);
            }
            
            if (model.isRespinTrigger)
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
                
                // The looping hit display restarts outside free spins, or at the end of free spins
                // when the pre-free-spin symbols are not being saved.
                if (!model.isFreeSpin.Value ||
                    (model.isFreeSpin.Value && model.isFreeSpinEnd.Value && !saveBeforeFreespinSymbols))
                {
                    StartLoopHitSymbolsAndDrawPaylines();
                }
            }
            
            m_State = SlotState.IdleState;
        }
    }
}
