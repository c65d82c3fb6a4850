/*
 * A free-spin popup with four Spine panels, one per type: intro with the awarded spin count,
 * congratulation with a counted-up total win, a completed notice, and retrigger with the added
 * spins. Init resets the texts, records the type and starts that type's coroutine. The coroutine
 * shows the panel, plays its sounds, reveals the close button after a delay and then idles until
 * m_RunPopup is cleared. Close runs the close sequence for the recorded type, then hides the body
 * and calls the base close.
 */
using System;
using System.Collections;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using JALNEDOR.Slot;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot19
{
    public class Slot19_FreespinPopup : AutoClosePopup
    {
        /// <summary>
        /// Indexes into m_FreePopups and m_FreePopupSFXs, so both inspector arrays must follow this
        /// order.
        /// </summary>
        private const int POPUP_INTRO = 0;
        private const int POPUP_CONGRATULATION = 1;
        private const int POPUP_COMPLETED = 2;
        private const int POPUP_RETRIGGER = 3;

        //Animation
        private const string POPUP_START = "1_Start";
        /// <summary>
        /// Intro animation used for counts of 10 or more.
        /// </summary>
        private const string POPUP_START2 = "1_Start2";
        private const string POPUP_END = "2_End";

        [SerializeField] private GameObject m_GoBody;
        [SerializeField] private SkeletonAnimation[] m_FreePopups;

        //Sound
        [SerializeField] private SFXAudioClipInfo m_FreeStartSFX;
        [SerializeField] private SFXAudioClipInfo[] m_FreePopupSFXs;
        [SerializeField] private SFXAudioClipInfo m_FreeEndSFX;
        [SerializeField] private SFXAudioClipInfo m_FreeCloseSFX;
        public SFXAudioClipInfo popupSFX;
        public SFXAudioClipInfo popupCloseSFX;

        // UI
        [Space]
        [SerializeField] private Text m_TxtFreeCount;
        [SerializeField] private Text m_TxtFreeRetriggerCount;
        [SerializeField] private Text m_TxtTotalFreeWinCoin;
        [SerializeField] private Button m_BtnClose;

        /// <summary>
        /// Keeps the running type coroutine idling; Close clears it.
        /// </summary>
        private bool m_RunPopup = false;

        /// <summary>
        /// Recorded by Init so Close can run the matching close sequence.
        /// </summary>
        private Slot19_FreePopupType m_CurPopupType;

        /// <summary>
        /// The body stays active while every panel is initialized and hidden; texts and the button
        /// stay hidden until a type's coroutine shows them.
        /// </summary>
        private void Awake()
        {
            m_GoBody.SetActive(true);
            foreach (SkeletonAnimation spine in m_FreePopups)
            {
                spine.Initialize(true);
                spine.gameObject.SetActive(false);
            }
            m_BtnClose.gameObject.SetActive(false);
            m_TxtFreeCount.gameObject.SetActive(false);
            m_TxtTotalFreeWinCoin.gameObject.SetActive(false);
        }

        public void Init(ulong freespinValue, Slot19_FreePopupType type, float autoCloseDelay, Action<CloseType> onCloseCallback = null)
        {
            // Stops an earlier type's coroutine so reopening does not leave it idling or revealing
            // the button later.
            StopAllCoroutines();

            base.Init(autoCloseDelay, onCloseCallback);

            //혹시모를 Fast인 경우를 대비
            m_TxtFreeCount.color = new Color(1, 1, 1, 0);
            m_TxtFreeCount.transform.localScale = Vector3.one;

            m_TxtTotalFreeWinCoin.color = new Color(1, 1, 1, 0);
            m_TxtTotalFreeWinCoin.text = "0";
            // A zero-duration scale sets 0.3 at once; the congratulation coroutine grows it to
            // 0.65.
            m_TxtTotalFreeWinCoin.transform.DOScale(0.3f, 0);

            m_CurPopupType = type;
            m_RunPopup = true;

            m_GoBody.SetActive(true);

            // INTRO and COMPLETED play popupSFX here, while the other two types start with their
            // own sounds in their coroutines.
            switch (type)
            {
                case Slot19_FreePopupType.INTRO:
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(popupSFX.id, popupSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
                    // The ulong value is cast to int for the count text.
                    StartCoroutine(FreespinIntro((int)freespinValue));
                    break;
                case Slot19_FreePopupType.CONGRATULATION:
                    StartCoroutine(FreespinCongratulation(freespinValue));
                    break;
                case Slot19_FreePopupType.COMPLETED:
                    GameObjectSingleton<SoundManager>.Instance.PlayFX(popupSFX.id, popupSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
                    StartCoroutine(FreespinCompleted());
                    break;
                case Slot19_FreePopupType.RETRIGGER:
                    StartCoroutine(FreeRetrigger((int)freespinValue));
                    break;
            }
        }

        public override void Close()
        {
            m_BtnClose.gameObject.SetActive(false);

            Sequence seq = DOTween.Sequence();

            // Clearing the flag ends the idle loop of the type coroutine.
            m_RunPopup = false;

            GameObjectSingleton<SoundManager>.Instance.PlayFX(popupCloseSFX.id, popupCloseSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);

            switch (m_CurPopupType)
            {
                case Slot19_FreePopupType.INTRO:
                    seq.Append(CloseIntro());
                    break;
                case Slot19_FreePopupType.CONGRATULATION:
                    seq.Append(CloseCongratulation());
                    break;
                case Slot19_FreePopupType.COMPLETED:
                    seq.Append(CloseCompleted());
                    break;
                case Slot19_FreePopupType.RETRIGGER:
                    seq.Append(CloseRetrigger());
                    break;
            }

            // Hiding the body and the base close wait until the per-type close sequence completes.
            seq.OnComplete(() =>
            {
                m_GoBody.SetActive(false);

                base.Close();
            });
        }

        /// <summary>
        /// #1 Activation 시 Freespin 횟수 표시
        /// </summary>
        private IEnumerator FreespinIntro(int freeSpinCount)
        {
            m_TxtFreeCount.text = freeSpinCount.ToString();

            m_FreePopups[POPUP_INTRO].gameObject.SetActive(true);
            m_FreePopups[POPUP_INTRO].Initialize(false);
            // Counts under 10 use POPUP_START and counts of 10 or more use POPUP_START2; for
            // example, 8 uses the first and 12 the second.
            if (freeSpinCount < 10)
            {
                m_FreePopups[POPUP_INTRO].AnimationState.SetAnimation(0, POPUP_START, false);
            }
            else
            {
                m_FreePopups[POPUP_INTRO].AnimationState.SetAnimation(0, POPUP_START2, false);
            }

            m_TxtFreeCount.gameObject.SetActive(true);
            // The count fades in after half a second, once the intro animation is under way.
            m_TxtFreeCount.DOFade(1, 0.5f).SetDelay(0.5f);

            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreeStartSFX.id, m_FreeStartSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreePopupSFXs[POPUP_INTRO].id, m_FreePopupSFXs[POPUP_INTRO].audioClip, 1f, 1, 0, 0, 0, false, 0.3f);

            yield return new WaitForSeconds(1.5f);
            // The button appears 1.5 s after the popup opens; until then it can only close by
            // other means.
            m_BtnClose.gameObject.SetActive(true);

            // Idles until Close clears m_RunPopup; OnClickClose stops it directly.
            while (m_RunPopup)
            {
                yield return null;
            }
        }

        /// <summary>
        /// #2 Freespin 종료 시
        /// </summary>
        private IEnumerator FreespinCongratulation(ulong totalWinCoin)
        {
            m_FreePopups[POPUP_CONGRATULATION].gameObject.SetActive(true);
            m_FreePopups[POPUP_CONGRATULATION].Initialize(false);
            m_FreePopups[POPUP_CONGRATULATION].AnimationState.SetAnimation(0, POPUP_START, false);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreeEndSFX.id, m_FreeEndSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreePopupSFXs[POPUP_CONGRATULATION].id, m_FreePopupSFXs[POPUP_CONGRATULATION].audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
            yield return new WaitForSeconds(.5f);

            m_TxtTotalFreeWinCoin.gameObject.SetActive(true);
            m_TxtTotalFreeWinCoin.DOFade(1, .5f);
            m_TxtTotalFreeWinCoin.transform.DOScale(0.65f, .5f);

            ulong m_TweenWinCoin = 0;
            // Tweens a local value from 0 to the total over 0.5 s and rewrites the text on each
            // update with group separators. For example, 1234567 shows as 1,234,567 and 0 shows as
            // 0.
            var tweenCoin = DOTween.To(() => m_TweenWinCoin, x => m_TweenWinCoin = x, totalWinCoin, 0.5f).OnUpdate(() => 
            {
                m_TxtTotalFreeWinCoin.text = m_TweenWinCoin.ToString("#,#0");
            });

            yield return new WaitForSeconds(.5f);

            m_BtnClose.gameObject.SetActive(true);

            while (m_RunPopup)
            {
                yield return null;
            }
        }

        /// <summary>
        /// #3 Freespin 종료 고정 표시
        /// </summary>
        private IEnumerator FreespinCompleted()
        {
            m_FreePopups[POPUP_COMPLETED].gameObject.SetActive(true);
            m_FreePopups[POPUP_COMPLETED].Initialize(false);
            m_FreePopups[POPUP_COMPLETED].AnimationState.SetAnimation(0, POPUP_START, false);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreeEndSFX.id, m_FreeEndSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreePopupSFXs[POPUP_COMPLETED].id, m_FreePopupSFXs[POPUP_COMPLETED].audioClip, 1f, 1, 0, 0, 0, false, 0.3f);

            yield return new WaitForSeconds(0.5f);
            // Here the button appears after half a second, sooner than for intro and retrigger.
            m_BtnClose.gameObject.SetActive(true);

            while (m_RunPopup)
            {
                yield return null;
            }
        }

        /// <summary>
        /// #4 Freespin 진행중에 리트리거될 때 추가
        /// </summary>
        private IEnumerator FreeRetrigger(int freeSpinCount)
        {
            // The retrigger panel has its own text for the added count, separate from the intro
            // count.
            m_TxtFreeRetriggerCount.text = freeSpinCount.ToString();

            m_FreePopups[POPUP_RETRIGGER].gameObject.SetActive(true);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreeStartSFX.id, m_FreeStartSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreePopupSFXs[POPUP_RETRIGGER].id, m_FreePopupSFXs[POPUP_RETRIGGER].audioClip, 1f, 1, 0.5f, 0, 0, false, 0.3f);

            yield return new WaitForSeconds(1.5f);
            m_BtnClose.gameObject.SetActive(true);

            while (m_RunPopup)
            {
                yield return null;
            }
        }

        public void OnClickClose()
        {
            // Stops the type coroutine before closing. Both sound stops target the start and intro
            // clips whatever the type.
            StopAllCoroutines();
            Close();
            GameObjectSingleton<SoundManager>.Instance.StopFX(m_FreeStartSFX.id, true, 0.3f);
            GameObjectSingleton<SoundManager>.Instance.StopFX(m_FreePopupSFXs[POPUP_INTRO].id, false, 0.3f);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(m_FreeCloseSFX.id, m_FreeCloseSFX.audioClip, 1f, 1, 0, 0, 0, false, 0.3f);
        }

        private Sequence CloseIntro()
        {
            //fallen 텍스트 페이드아웃
            var seqIntro = DOTween.Sequence();
            seqIntro.Append(0.5f, () =>
            {
                // The panel plays its end animation while the count fades and shrinks to 0.8; the
                // panel and text are hidden when the sequence completes.
                m_FreePopups[POPUP_INTRO].AnimationState.SetAnimation(0, POPUP_END, false);
                m_TxtFreeCount.DOFade(0f, 0.333f);
                m_TxtFreeCount.transform.DOScale(0.8f, 0.333f);
            });
            seqIntro.OnComplete(() =>
            {
                m_FreePopups[POPUP_INTRO].gameObject.SetActive(false);
                m_TxtFreeCount.gameObject.SetActive(false);
            });

            return seqIntro;
        }

        private Sequence CloseCongratulation()
        {
            var seqCon = DOTween.Sequence();
            seqCon.Append(0.5f, () =>
            {
                m_FreePopups[POPUP_CONGRATULATION].AnimationState.SetAnimation(0, POPUP_END, false);
                m_TxtTotalFreeWinCoin.DOFade(0f, 0.333f);
                m_TxtTotalFreeWinCoin.transform.DOScale(0.3f, 0.4f);
            });
            seqCon.OnComplete(() =>
            {
                // Resets the win text so the next congratulation counts up from 0.
                m_TxtTotalFreeWinCoin.text = "0";
                m_TxtTotalFreeWinCoin.gameObject.SetActive(false);
                m_FreePopups[POPUP_CONGRATULATION].gameObject.SetActive(false);
            });

            return seqCon;
        }

        private Sequence CloseCompleted()
        {
            var seqComp = DOTween.Sequence();
            seqComp.Append(0.5f, () =>
            {
                m_FreePopups[POPUP_COMPLETED].AnimationState.SetAnimation(0, POPUP_END, false);
            });
            seqComp.OnComplete(() =>
            {
                m_FreePopups[POPUP_COMPLETED].gameObject.SetActive(false);
            });

            return seqComp;
        }

        private Sequence CloseRetrigger()
        {
            var seqRetrigger = DOTween.Sequence();
            seqRetrigger.Append(0.5f, () =>
            {
                // The retrigger panel ends through an Animator trigger named End rather than a
                // Spine animation, so it needs an Animator component.
                m_FreePopups[POPUP_RETRIGGER].GetComponent<Animator>().SetTrigger("End");
            });
            seqRetrigger.OnComplete(() =>
            {
                m_FreePopups[POPUP_RETRIGGER].gameObject.SetActive(false);
            });

            return seqRetrigger;
        }
    }
}
