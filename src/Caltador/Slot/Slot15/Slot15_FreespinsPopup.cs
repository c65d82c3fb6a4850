/*
 * Plays the Slot15 free-spin announcement popups: an intro, a congratulation that shows the total
 * free-spin win, and a completion screen. Init picks one of three coroutines by popup type. Each
 * coroutine shows the body and its own skeleton from m_SkeletonAnims, plays a start animation and
 * then a looping idle, and calls Close after a fixed wait. Close runs a fade or delay chosen by
 * the run flags, then hides everything, invokes the stored close callback and hands off to the
 * base popup. OnEnable resets the visuals so each showing starts hidden and transparent.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using DG.Tweening;
using JALNEDOR;
using JALNEDOR.Sound;
using JALNEDOR.UI;
using JALNEDOR.Popup;

namespace Caltador.Slot.Slot15
{
    public class Slot15_FreespinsPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField]
        GameObject m_Body;

        [SerializeField]
        SkeletonAnimation[] m_SkeletonAnims;
        /// <summary>
        /// Skeleton currently on screen, set by whichever coroutine runs; Close plays its end
        /// animation, so one of the coroutines must have set it first.
        /// </summary>
        SkeletonAnimation m_SkeletonAnim;
        [SerializeField]
        AnimatedNumberCount m_TotalFreeWincoinCount;

        public SFXAudioClipInfo freeIntroSFX;
        public SFXAudioClipInfo freeCongratSFX;
        public SFXAudioClipInfo freeCompleteSFX;
        public SFXAudioClipInfo buttonSFX;
        [SerializeField]
        Button m_SkipButton;

        /// <summary>
        /// Marks which sequence is running; Close reads these flags to pick its fade and clears the
        /// one it handles.
        /// </summary>
        bool runIntro = false;
        bool runCongrat = false;
        bool runComplete = false;
        bool m_IsClosing = false;

        FreePopupType m_PopupType;

        System.Action m_OnCloseCallback;

        void OnEnable()
        {
            runIntro = false;
            runCongrat = false;
            runComplete = false;
            m_Body.SetActive(true);

            // The counter is reset to zero and its text made transparent with a zero-duration fade
            // while active, so the congratulation fade-in starts from alpha 0.
            if (m_TotalFreeWincoinCount != null)
            {
                m_TotalFreeWincoinCount.gameObject.SetActive(true);
                m_TotalFreeWincoinCount.SetNumber(0, false);
                m_TotalFreeWincoinCount.text.DOFade(0, 0);
                m_TotalFreeWincoinCount.gameObject.SetActive(false);
            }

            if (m_SkipButton != null)
            {
                m_SkipButton.gameObject.SetActive(false);
                m_SkipButton.image.DOFade(0, 0);
                // OnClickSkip turns interactable off, so it is restored here for the next showing.
                m_SkipButton.interactable = true;
            }

            foreach (var s in m_SkeletonAnims)
                s.gameObject.SetActive(false);

            m_Body.SetActive(false);
        }

        /// <summary>
        /// Base Init runs first, then m_IsClosing is cleared so Close works again for this showing.
        /// Each known type stops any coroutine left from a previous showing before starting its
        /// own, and totalFreeWinCoin is used only by the congratulation. An unrecognised type
        /// invokes the callback and closes at once, with no animation.
        /// </summary>
        public void Init(FreePopupType freePopupType, System.Action onCloseCallback = null, ulong totalFreeWinCoin = 0)
        {
            Init();
            m_IsClosing = false;

            m_PopupType = freePopupType;
            m_OnCloseCallback = onCloseCallback;

            if (m_PopupType == FreePopupType.INTRO)
            {
                runIntro = true;
                StopAllCoroutines();
                StartCoroutine(FreespinIntro());
            }
            else if (m_PopupType == FreePopupType.CONGRATULATION)
            {
                runCongrat = true;
                StopAllCoroutines();
                StartCoroutine(FreespinCongratulation(totalFreeWinCoin));
            }
            else if (m_PopupType == FreePopupType.COMPLETED)
            {
                runComplete = true;
                StopAllCoroutines();
                StartCoroutine(FreespinComplete());
            }
            else
            {
                m_OnCloseCallback?.Invoke();
                base.Close();
            }
        }

        /// <summary>
        /// Plays "3_End" on the current skeleton, then tears down after a fade that depends on the
        /// flag. The intro waits 0.5 s. The congratulation fades the coin text and the skip button
        /// together, and teardown is tied to the button fade. The completion fades only the button.
        /// With no flag set, as after OnClickSkip, teardown is immediate.
        /// </summary>
        public override void Close()
        {
            // Only the first call after Init closes; a second Close from the coroutine or a skip
            // during the fade is ignored.
            if (m_IsClosing) return;
            m_IsClosing = true;
            m_SkeletonAnim.state.SetAnimation(0, "3_End", false);

            if (runIntro)
            {
                runIntro = false;
                // An empty 0.5-second sequence works as a delay, giving the end animation time
                // before the body is hidden.
                Extension.Append(DOTween.Sequence(), 0.5f, null, null).OnComplete(() =>
                {
                    m_SkeletonAnim.gameObject.SetActive(false);
                    m_Body.SetActive(false);
                    m_OnCloseCallback?.Invoke();
                    base.Close();
                });
            }
            else if (runCongrat)
            {
                runCongrat = false;

                //Close coin count
                m_TotalFreeWincoinCount.text.DOFade(0, 0.5f).OnComplete(() =>
                {
                    m_TotalFreeWincoinCount.gameObject.SetActive(false);
                });
                m_SkipButton.image.DOFade(0, 0.5f).OnComplete(() =>
                {
                    m_SkipButton.gameObject.SetActive(false);
                    m_SkeletonAnim.gameObject.SetActive(false);
                    m_Body.SetActive(false);
                    m_OnCloseCallback?.Invoke();
                    base.Close();
                });
            }
            else if (runComplete)
            {
                runComplete = false;
                m_SkipButton.image.DOFade(0, 0.5f).OnComplete(() =>
                {
                    m_SkipButton.gameObject.SetActive(false);
                    m_SkeletonAnim.gameObject.SetActive(false);
                    m_Body.SetActive(false);
                    m_OnCloseCallback?.Invoke();
                    base.Close();
                });
            }
            else
            {
                runIntro = false;
                runCongrat = false;
                runComplete = false;
                m_OnCloseCallback?.Invoke();
                base.Close();
            }
        }

        /// <summary>
        /// Intro timing is 1.167 s of start animation, 1.5 s of idle, then Close and its 0.5 s
        /// delay, about 3.2 s in all.
        /// </summary>
        IEnumerator FreespinIntro()
        {
            m_Body.SetActive(true);
            // Index 0 is the intro skeleton, 1 the congratulation and 2 the completion, so the
            // array needs at least three entries.
            m_SkeletonAnim = m_SkeletonAnims[0];

            GameObjectSingleton<SoundManager>.Instance.PlayFX(freeIntroSFX.id, freeIntroSFX.audioClip);
            m_SkeletonAnim.gameObject.SetActive(true);
            m_SkeletonAnim.state.SetAnimation(0, "1_Start", false);

            yield return new WaitForSeconds(1.167f);
            m_SkeletonAnim.state.SetAnimation(0, "2_Idle", true);

            yield return new WaitForSeconds(0.5f * 3);

            Close();
        }

        IEnumerator FreespinCongratulation(ulong totalFreeWinCoin)
        {
            m_Body.SetActive(true);
            m_SkeletonAnim = m_SkeletonAnims[1];

            GameObjectSingleton<SoundManager>.Instance.PlayFX(freeCongratSFX.id, freeCongratSFX.audioClip);
            m_SkeletonAnim.gameObject.SetActive(true);
            m_SkeletonAnim.state.SetAnimation(0, "1_Start", false);
            m_TotalFreeWincoinCount.gameObject.SetActive(true);
            m_TotalFreeWincoinCount.SetNumber((long)totalFreeWinCoin, true);
            // The text fade-in lasts 0.367 s, matching the wait before the idle animation.
            m_TotalFreeWincoinCount.text.DOFade(1, 0.367f);

            yield return new WaitForSeconds(0.367f);
            m_SkeletonAnim.state.SetAnimation(0, "2_Idle", true);

            yield return new WaitForSeconds(2.0f);

            Close();
        }

        IEnumerator FreespinComplete()
        {
            m_Body.SetActive(true);
            m_SkeletonAnim = m_SkeletonAnims[2];

            GameObjectSingleton<SoundManager>.Instance.PlayFX(freeCompleteSFX.id, freeCompleteSFX.audioClip, 0.4f);
            m_SkeletonAnim.gameObject.SetActive(true);
            m_SkeletonAnim.state.SetAnimation(0, "1_Start", false);

            yield return new WaitForSeconds(0.367f);
            m_SkeletonAnim.state.SetAnimation(0, "2_Idle", true);

            yield return new WaitForSeconds(2.0f);

            Close();
        }

        /// <summary>
        /// The button is disabled first so a second click cannot repeat this. Clearing the
        /// congratulation or completion flag makes Close skip its fade and close immediately. If
        /// Close has already begun, m_IsClosing makes this call do nothing. If the coroutine later
        /// reaches its own Close, that call is ignored as well.
        /// </summary>
        public void OnClickSkip()
        {
            m_SkipButton.interactable = false;
            GameObjectSingleton<SoundManager>.Instance.PlayFX(buttonSFX.id, buttonSFX.audioClip);
            if (runCongrat)
            {
                runCongrat = false;
            }
            else if (runComplete)
            {
                runComplete = false;
            }

            Close();
        }
    }
}
