/*
 * Runs this slot's free-spin overlay: a piper character, a water pool with a looping sound, and a
 * row of gauge slots that ghosts fly into along set paths, with a multiplier label.
 * OnSlotMachineEnter connects it to the machine. A mode change starts Open, which plays the Init
 * intro, or starts Close. Each result while IsPlaying runs FillGaugeSequence, whose coroutine
 * starts one ghost flight per slot through Fill and GhostPathMoveCoroutine. The instant FillGauge
 * and the animated sequence share IsPlaying, m_curCount and m_multiplier, and both compare against
 * m_multiplier to tell whether the multiplier is rising.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Sound;
using JALNEDOR.Slot;
using JALNEDOR.Popup;
using UniRx;
using UniRx.Triggers;

namespace Caltador.Slot.Slot22
{
    public class Slot22_FreeSpinHUD : MonoBehaviour
    {
        [SerializeField]
        private GameObject m_goBody;

        [Header("- Gauge")]
        [SerializeField]
        private GameObject      m_gauge;
        [SerializeField]
        private GameObject[]    m_imgComplete;
        [SerializeField]
        private Text            m_txtMultiplier;
        [SerializeField]
        private Animator        m_txtMultiplierAnim;

        [Header("- WaterPool")]
        [SerializeField]
        private GameObject      m_waterPool;
        [SerializeField]
        private Animator[]      m_waterPoolAnims;

        [Header("- Piper")]
        [SerializeField]
        private SkeletonGraphic m_piper;
        [SerializeField]
        private GameObject      m_piperFX; //표시시 스파인 자체에 이상하게 보이기 때문에 별도로 표현
        /// <summary>
        /// PlaySpin picks index 0, 1 or 2 at random, so this needs at least three Spine animation
        /// names.
        /// </summary>
        [SerializeField]
        private string[]        m_piperStates;
        [SerializeField]
        private AnimationCurve  m_piperMoveCurve;

        [Header("- Mouse")]
        [SerializeField]
        private Slot22_Mouse    m_Mouse;

        [SerializeField]
        private GameObject      m_watersplash;
        /// <summary>
        /// Ghost i flies along m_paths[i] into gauge slot m_imgComplete[i], so both arrays must be
        /// at least as long as m_imgComplete.
        /// </summary>
        [SerializeField]
        private GameObject[]    m_ghosts;
        [SerializeField]
        private PathGuidLine[]  m_paths;
        /// <summary>
        /// Length of one ghost flight in seconds. Fill lights its slot 0.1 s after this, and
        /// FillGaugeCoroutine scales its waits by it.
        /// </summary>
        [SerializeField]
        private float           m_moveDuration = 1f;
        [SerializeField]
        private AnimationCurve  m_ghostMoveCurve;

        [Header("- SFX")]
        [SerializeField]
        private Slot22_SpinSFXPlayer m_spinFreeSFX;
        [SerializeField]
        private AudioSource m_waterSFX;
        [SerializeField]
        private AudioSource m_DiveSFX;
        [SerializeField]
        private AudioSource[] m_DiveIntroSFX;
        [SerializeField]
        private SFXAudioClipInfo m_gaugeSFX;
        [SerializeField]
        private SFXAudioClipInfo m_spinSFX;


        /// <summary>
        /// Number of gauge slots that should be lit, set by FillGauge and FillGaugeCoroutine.
        /// </summary>
        private int m_curCount; 
        /// <summary>
        /// Multiplier now on the label. A new value above it counts as a rise: the label animates,
        /// and in the sequence the gauge fills completely and then resets.
        /// </summary>
        private int m_multiplier;

        /// <summary>
        /// True from the start of Init to the start of Close. The result subscriptions act only
        /// while it is set.
        /// </summary>
        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Handles of running ghost flights, so FillGaugeSequence can stop them before a new fill.
        /// Fill adds one per flight, and only FillGaugeSequence clears the list.
        /// </summary>
        List<Coroutine> m_pathMoveCoroutines = new List<Coroutine>();
        /// <summary>
        /// Everything starts hidden. Init and the ghost coroutines turn each piece on when it is
        /// needed.
        /// </summary>
        private void Awake()
        {
            m_goBody.SetActive(false);
            m_waterPool.SetActive(false);
            m_gauge.SetActive(false);
            m_piper.gameObject.SetActive(false);
            m_piperFX.gameObject.SetActive(false);
            m_watersplash.SetActive(false);

            foreach (var item in m_ghosts)
            {
                item.SetActive(false);
            }
        }

        /// <summary>
        /// Stops this HUD's coroutines, such as an Init or Close that is still waiting.
        /// </summary>
        private void OnDestroy()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// Cache keys, also used as the asset file names loaded from the model's asset bundle.
        /// </summary>
        private const string POPUP_INTRO = "Slot22_IntroPopup";
        private const string POPUP_SLOTWIN = "Slot22_SlotWinPopup";

        // The slot's enter broadcast joins the HUD and the slot's popups to the machine: the intro plays on entering, a result
        // that starts free spins opens the free-spin intro with the spins given, and one with a win tier ("win_type") the win
        // popup with the spin's win and multiplier. The free-spin mode walks the piper in and out; each free-spin result
        // fills the ghost gauge ("gauge") and shows the multiplier (extras[0]). A re-entry restores both (the bet answer's
        // gauge, the enter answer's extras).
        private void OnSlotMachineEnter()
        {
            SlotMachine slot = GetComponentInParent<SlotMachine>();
            BaseSlotModel model = slot.model;
            PopupManager popups = PopupManager.Instance;
            popups.AddPopupCache<Slot22_IntroPopup>(POPUP_INTRO, PopupOptions.New(model.assetBundleName, fileName: POPUP_INTRO));
            popups.AddPopupCache<Slot22_FreespinPopup>(Slot22.POPUP_FREESPIN, PopupOptions.New(model.assetBundleName, fileName: Slot22.POPUP_FREESPIN));
            popups.AddPopupCache<Slot22_SlotWinPopup>(POPUP_SLOTWIN, PopupOptions.New(model.assetBundleName, fileName: POPUP_SLOTWIN));
            // The intro popup opens right away on every enter, with no close callback.
            popups.OpenCachedPopup<Slot22_IntroPopup>(POPUP_INTRO, popup => popup.Init());
            // DistinctUntilChanged turns the per-frame state poll into one event each time the
            // machine enters ResultState, so these popups open once per result.
            this.UpdateAsObservable().Select(_ => slot.GetCurrentState()).DistinctUntilChanged().Where(state => state == SlotState.ResultState).Subscribe(_ =>
            {
                SpinResult result = model.spinResult.Value;
                WinType winType = (model as CaltadorSlotModel).winType;
                if (model.isFreeSpinStart.Value)
                    popups.OpenCachedPopup<Slot22_FreespinPopup>(Slot22.POPUP_FREESPIN, popup => popup.Init((ulong)model.freeSpins.Value, FreePopupType.INTRO, Slot22.FREESPIN_POPUP_AUTOCLOSE_TIME));
                // The win popup receives extras[0] as its multiplier, or 1 when the result has no
                // extras.
                if (winType != WinType.NONE)
                    popups.OpenCachedPopup<Slot22_SlotWinPopup>(POPUP_SLOTWIN, popup => popup.Init(result.totalWinCoin, winType, result.extras != null && result.extras.Count > 0 ? (int)result.extras[0] : 1));
            }).AddTo(gameObject);
            // Only a re-entry that is already in free spins carries a multiplier. Otherwise it is
            // 0, which makes Open skip restoring the gauge.
            int reentryMultiplier = model.isFreeSpin.Value && model.enterExtras != null && model.enterExtras.Count > 0 ? (int)model.enterExtras[0] : 0;
            model.mode.DistinctUntilChanged().Subscribe(mode =>
            {
                // A non-free mode calls Close only when the HUD is up, so a normal mode at entry
                // does nothing.
                if (mode == slot.freespinMode) StartCoroutine(Open(model.gauge.Value, reentryMultiplier));
                else if (IsPlaying) StartCoroutine(Close());
                // Cleared after the first mode value, so later free-spin modes open with an empty
                // gauge. For example, a re-entry with extras[0] = 3 and gauge 2 restores two slots
                // and x3 once; the next free round starts at 0 slots and x1.
                reentryMultiplier = 0;
            }).AddTo(gameObject);
            // Each result during free spins animates the gauge to the model's gauge count, with
            // extras[0] as the multiplier; the completion callback is empty.
            this.UpdateAsObservable().Select(_ => slot.GetCurrentState()).DistinctUntilChanged()
                .Where(state => state == SlotState.ResultState && IsPlaying && model.spinResult.Value.extras != null)
                .Subscribe(_ => FillGaugeSequence(model.gauge.Value, (int)model.spinResult.Value.extras[0], () => { })).AddTo(gameObject);
            // Held wilds ("lock_pos") stay on the reels as sticky symbols from each free-spin result; as the next free spin
            // starts each slides one reel left (ETC_1). The machine keeps stickies between results (removeAllStickySymbolsNoRespin off).
            this.UpdateAsObservable().Select(_ => slot.GetCurrentState()).DistinctUntilChanged().Where(_ => IsPlaying).Subscribe(state =>
            {
                var locks = (model as CaltadorSlotModel)?.lockPositionList;
                for (int i = 0; i < slot.reelController.GetCount(); i++)
                {
                    Reel reel = slot.reelController.GetReel(i);
                    // Clearing first leaves only this result's locked rows held, so a row missing
                    // from the new list stops being sticky.
                    if (state == SlotState.ResultState) reel.RemoveAllStickySymbols();
                    for (int row = 0; row < model.reelRow; row++)
                    {
                        // locks is indexed by reel, so it needs an entry for every reel index the
                        // controller reports.
                        if (state == SlotState.SpinState && reel.IsStickySymbol(row)) reel.GetSymbol(row, true).SetState(SymbolState.ETC_1);
                        else if (state == SlotState.ResultState && locks != null && locks[i].Contains(row)) reel.AddStickySymbol(row);
                    }
                }
            }).AddTo(gameObject);
        }

        /// <summary>
        /// Waits for the whole Init intro (about 5.6 s). On a re-entry (multiplier above 0) it then
        /// lights the gauge and label at once, without ghost flights.
        /// </summary>
        private IEnumerator Open(int fillCount, int multiplier)
        {
            yield return StartCoroutine(Init());
            if (multiplier > 0) FillGauge(fillCount, multiplier);
        }

        public IEnumerator Init()
        {
            // Set before the intro, so results arriving during it already feed the gauge.
            IsPlaying = true;
            m_goBody.SetActive(true);
            m_waterPool.SetActive(true);

            m_waterSFX.Play();
            m_waterSFX.DOFade( 1f, 0f);
            // Resetting m_multiplier to 1 before FillGauge(0, 1) keeps the label from animating
            // and turns off every gauge slot.
            m_multiplier = 1;

            StartCoroutine(PlayDiveSFXCoroutine());

            // Zero-duration tweens snap the piper to transparent and back to x 0. It then fades in
            // over 0.5 s after a 0.2 s delay.
            m_piper.DOFade( 0f, 0f);
          

            FillGauge( 0, 1);

            m_spinFreeSFX.PlaySpinSFX();
            m_spinFreeSFX.FadeOutSpinSFX();

            m_piper.transform.DOLocalMoveX( 0f, 0f);
            m_Mouse.PlayDisable();
            m_piper.gameObject.SetActive(true);
            m_piper.AnimationState.SetAnimation( 0, "stop", false);
            m_piper.DOFade( 1f, 0.5f).SetDelay(0.2f);
            m_piperFX.SetActive(true);


            // Timing runs as follows: 0.75 s, then the intro animation and spin sound; 2 s later
            // the gauge shows and the piper walks to x -450 over 2.833 s, about 5.58 s in all. The
            // last wait is what Open waits on.
            yield return new WaitForSeconds(0.75f);

            m_piper.AnimationState.SetAnimation( 0, "intro", false);
                        
            var soundManager = GameObjectSingleton<SoundManager>.Instance;
            soundManager.PlayFX( m_spinSFX.id, m_spinSFX.audioClip, 1f, 1, 1.3f, 0f, 0f, false, 0.3f);

            yield return new WaitForSeconds(2f);

            m_piperFX.SetActive(false);
            m_gauge.SetActive(true);

            m_piper.AnimationState.SetAnimation( 0, "walk start", false);
            m_piper.transform.DOLocalMoveX(-450f, 2.833f).SetEase(m_piperMoveCurve);

            yield return new WaitForSeconds(2.833f);
        }

        public IEnumerator Close()
        {
            // Cleared first, so the result subscriptions stop feeding the gauge during the exit.
            IsPlaying = false;

            m_spinFreeSFX.StopSpinSFX();

            m_gauge.SetActive(false);

            // The piper walks on to x -900 over 2.833 s while fading out between 0.5 s and 2 s.
            // The water sound fades between 1 s and 1.5 s, so both finish before everything is
            // hidden at 2.833 s.
            m_piper.AnimationState.SetAnimation( 0, "walk start", false);
            m_piper.transform.DOLocalMoveX
             (-900f, 2.833f).SetEase
            (m_piperMoveCurve);
            m_piper.DOFade( 0f, 1.5f).SetDelay(0.5f).SetEase(Ease.InQuad);

            foreach (var item in m_waterPoolAnims)
            {
                item.SetTrigger("End");
            }

            m_waterSFX.DOFade( 0f, 0.5f).SetDelay(1f);  


            yield return new WaitForSeconds(2.833f);

            m_piper.gameObject.SetActive(false);
            m_waterPool.SetActive(false);
            m_waterSFX.Stop();
            m_goBody.SetActive(false);

        }

        /// <summary>
        /// Sets the gauge and label at once. Each slot below fillCount is lit and the others are
        /// turned off, with the gauge sound once per slot that was not already lit. For example,
        /// fillCount 3 with slots 0 and 1 lit plays one sound, for slot 2.
        /// </summary>
        public void FillGauge(int fillCount, int multiplier)
        {
            m_curCount = fillCount;

            for (int i = 0; i < m_imgComplete.Length; i++)
            {
                if (i < m_curCount && m_imgComplete[i].activeInHierarchy == false)
                {
                    var soundManager = GameObjectSingleton<SoundManager>.Instance;
                    soundManager.PlayFX(m_gaugeSFX.id, m_gaugeSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                }

                m_imgComplete[i].SetActive(i < m_curCount);
            }

            // The label animates only when the multiplier rises while the gauge is visible.
            if (multiplier > m_multiplier && m_gauge.activeInHierarchy == true)
            {
               
                m_txtMultiplierAnim.SetTrigger("Anim");
            }

            // Stores and writes the new multiplier in one step, even when it went down.
            m_txtMultiplier.text = (m_multiplier = multiplier).ToString();
        }
        /// <summary>
        /// Only the flights listed in m_pathMoveCoroutines are stopped, and every ghost is hidden.
        /// Fill coroutines already waiting keep their timers and still light their slots.
        /// </summary>
        public void FillGaugeSequence(int fillCount, int multiplier, Action onCompleteCallback)
        {
            //현재 돌아가는 경로 종료
            foreach (var item in m_pathMoveCoroutines)
            {
                StopCoroutine(item);
            }
            m_pathMoveCoroutines.Clear();
            foreach (var ghost in m_ghosts)
            {
                // DOKill stops each ghost's path tween, so a stopped coroutine doesn't leave the
                // ghost moving.
                ghost.transform.DOKill();
                ghost.SetActive(false);
            }
            StartCoroutine(FillGaugeCoroutine(fillCount, multiplier, onCompleteCallback));
        }
        /// <summary>
        /// When the multiplier rises, every unlit slot gets a ghost, 0.15 s apart. After they land,
        /// the label shows the new value and the gauge empties, then slots below fillCount fill
        /// again. For example, with 5 slots, 2 lit, multiplier 1 to 2 and m_moveDuration 1: flights
        /// start at 0, 0.15 and 0.3 s, the wait is 1 + 0.1 + 3 × 0.2 = 1.7 s, then the label
        /// changes and 0.5 s later all slots clear.
        /// </summary>
        IEnumerator FillGaugeCoroutine(int fillCount, int multiplier, Action onCompleteCallback)
        {
            if (multiplier > m_multiplier)
            {
                m_multiplier = multiplier;
                int addCount = 0;
                for (int i = 0; i < m_imgComplete.Length; i++)
                {
                    // activeInHierarchy is false while any parent is inactive, so slots hidden
                    // along with their parent count as unlit here.
                    if (m_imgComplete[i].activeInHierarchy == false)
                    {
                        StartCoroutine(Fill(i));
                        addCount++;
                        yield return new WaitForSeconds(0.15f);
                    }
                }


                yield return new WaitForSeconds(m_moveDuration + 0.1f + addCount * 0.2f);

                m_txtMultiplier.text = multiplier.ToString();
                m_txtMultiplierAnim.SetTrigger("Anim");
                yield return new WaitForSeconds(0.5f);

                for (int i = 0; i < m_imgComplete.Length; i++)
                {
                    m_imgComplete[i].SetActive(false);
                }
            }


            // With no rise, only unlit slots below fillCount get ghosts. The callback runs right
            // after the last flight starts, before it lands.
            m_curCount = fillCount;
            for (int i = 0; i < m_imgComplete.Length; i++)
            {
                if (i < m_curCount && m_imgComplete[i].activeInHierarchy == false)
                {
                    StartCoroutine(Fill(i));
                    yield return new WaitForSeconds(0.15f);
                }
            }
            onCompleteCallback();
        }

        /// <summary>
        /// Starts ghost gaugeIndex's flight, then lights the matching slot with the gauge sound 0.1
        /// s after the flight's length.
        /// </summary>
        IEnumerator Fill(int gaugeIndex)
        {
            m_pathMoveCoroutines.Add(StartCoroutine(GhostPathMoveCoroutine(gaugeIndex)));

           
            yield return new WaitForSeconds(m_moveDuration + 0.1f);
            m_imgComplete[gaugeIndex].SetActive(true);

            var soundManager = GameObjectSingleton<SoundManager>.Instance;
            soundManager.PlayFX(m_gaugeSFX.id, m_gaugeSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
        }


        IEnumerator GhostPathMoveCoroutine( int ghostIndex)
        {
            GameObject ghost    = m_ghosts[ghostIndex];
            PathGuidLine path   = m_paths[ghostIndex];

            // The ghost is placed at the path's first point. Toggling it off and then on
            // re-enables it even if it was still active from an earlier flight.
            ghost.transform.localPosition = path.vPathPosList[0];
            ghost.SetActive(false);
            ghost.SetActive(true);

            // Moves linearly through the path points over m_moveDuration, with speed shaped by
            // m_ghostMoveCurve. Afterwards the ghost is hidden and put back at the start.
            var tween =ghost.transform.DOLocalPath(path.vPathPosList.ToArray(), m_moveDuration, PathType.Linear, PathMode.Sidescroller2D, 10).SetEase(m_ghostMoveCurve);

            yield return tween.WaitForCompletion();

            ghost.SetActive(false);
            ghost.transform.localPosition = path.vPathPosList[0];
        }

        /// <summary>
        /// Starts the spin sound and a random piper animation; Range with int bounds excludes 3.
        /// StopSpin fades the sound and returns the piper to free_idle.
        /// </summary>
        public void PlaySpin()
        {
            m_spinFreeSFX.PlaySpinSFX();

            int rnd = UnityEngine.Random.Range(0, 3);
            m_piper.AnimationState.SetAnimation(0, m_piperStates[rnd], false);
        }
        public void StopSpin()
        {
            m_spinFreeSFX.FadeOutSpinSFX();
            m_piper.AnimationState.SetAnimation(0, "free_idle", false);
        }

        /// <summary>
        /// PauseSFX and ResumeSFX act on both the spin sound and the water loop, so calls should be
        /// paired.
        /// </summary>
        public void PauseSFX()
        {
            m_spinFreeSFX.PauseSpinSFX();
            m_waterSFX.Pause();
        }
        public void ResumeSFX()
        {
            m_spinFreeSFX.ResumeSpinSFX();
            m_waterSFX.UnPause();

        }

        /// <summary>
        /// The sequence's callback turns on the splash and queues the dive-intro clip with a 0.9 s
        /// delay. The splash turns off when the sequence completes.
        /// </summary>
        public void PlayWaterSplashEffect()
        {
            var sequence = DOTween.Sequence();
            sequence.Append( 2f, () =>
            {
                m_watersplash.SetActive(true);
                PlayDiveIntroSFX(0.9f);
            }); 
            sequence.OnComplete(() => m_watersplash.SetActive(false));            

        }

        public void PlayDiveSFX(float delay)
        {
            m_DiveSFX.PlayDelayed(delay);
        }

        /// <summary>
        /// Always plays m_DiveIntroSFX[1], so the array needs at least two entries; delay is in
        /// seconds.
        /// </summary>
        public void PlayDiveIntroSFX(float delay)
        {
            int rnd = 1;
            m_DiveIntroSFX[rnd].PlayDelayed(delay);
        }

        /// <summary>
        /// Started by Init: after 0.9 s the dive-intro clip plays three times, at 0.9, 1.15 and 1.4
        /// s.
        /// </summary>
        IEnumerator PlayDiveSFXCoroutine()
        {
            yield return new WaitForSeconds(0.9f);

            for (int i = 0; i < 3; i++)
            {
                PlayDiveIntroSFX(0);
                if (i == 2)
                {
                    yield return new WaitForSeconds(0.05f);
                }
                yield return new WaitForSeconds(0.25f);
            }
        }
    }
}
