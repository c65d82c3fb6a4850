/*
 * Drives the free-spin round display: a Spine character, a round-number image text, and two
 * alternative maximum-round labels. Show(true) resets the display, plays intro followed by looping
 * idle, and turns on the transition effect. Show(false) hides the texts and fades the character's
 * alpha to zero over one second, then deactivates the object. Round counts arrive through
 * SetFreeSpinCount, and the bFirst flag makes the first count after each Show(true) silent, so
 * only later counts restart the text animation and play the count sound.
 */
using JALNEDOR;
using JALNEDOR.Sound;
using DG.Tweening;
using Spine.Unity;
using System.Collections;
using UnityEngine;

namespace Caltador.Slot.Slot21
{
    public class Slot21_FreeSpinLCD : MonoBehaviour
    {
        /// <summary>
        /// Set by Show(true) and cleared by the next SetValue call; while it is true, SetValue
        /// records the count without animating the text or playing sound.
        /// </summary>
        bool bFirst = true;

        [SerializeField]
        private Slot21_ImageText roundText;
        [SerializeField]
        private SkeletonAnimation skeletonAni;
        [SerializeField]
        private GameObject regularToFreeEffect;
        [SerializeField]
        private SFXAudioClipInfo countSFX;
        [SerializeField]
        private GameObject max10RoundText;
        [SerializeField]
        private GameObject max15RoundText;

        #region Local Property
        public bool IsShow { get; protected set; }
        #endregion

        /// <summary>
        /// Last count passed to SetValue, except that zero is stored as 1.
        /// </summary>
        private int m_FreeSpinCount;

        public void Show(bool bShow, bool bAnim = false)
        {
            IsShow = bShow;
           
            if (IsShow)
            {
                bFirst = true;
                roundText.ActiveText();
                roundText.ChangeAni(1);
                max10RoundText.SetActive(true);
                gameObject.SetActive(true);
                // Re-initializing and resetting to the setup pose clears the earlier pose, and
                // alpha is forced back to 1 because Show(false) tweens it to 0.
                skeletonAni.Initialize(true);
                skeletonAni.skeleton.SetToSetupPose();
                skeletonAni.skeleton.A = 1f;
                skeletonAni.state.SetAnimation(0, "intro", false);
                skeletonAni.state.AddAnimation(0, "idle", true, 0f);
                regularToFreeEffect.SetActive(true);
                StartCoroutine(RoundGirlFade(true));
            }
            else
            {
                regularToFreeEffect.SetActive(false);
                max10RoundText.SetActive(true);
                max15RoundText.SetActive(false);
                StartCoroutine(RoundGirlFade(false));
            }
        }

        private IEnumerator RoundGirlFade(bool bFadeIn)
        {
            if (!bFadeIn)
            {
                roundText.DisableText();
                max10RoundText.SetActive(false);
                max15RoundText.SetActive(false);
                // Tweens only alpha and keeps the current RGB; the one-second wait below matches
                // the tween, so the object is deactivated once it is fully transparent.
                skeletonAni.skeleton.DOColor(new Color(skeletonAni.skeleton.R, skeletonAni.skeleton.G, skeletonAni.skeleton.B, 0f), 1f);
                yield return new WaitForSeconds(1f);
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Coroutine a caller can yield on: with bAnim it holds the caller about three seconds
        /// after the value is set, then one more frame in either case.
        /// </summary>
        public IEnumerator SetFreeSpinCount(int freeCount, bool bAnim = false)
        {
            SetValue(freeCount);

            if (bAnim == true)
            {
                yield return new WaitForSeconds(3f);
            }

            yield return null;
        }

        void SetValue(int freeCount)
        {
            // A count of 0 is shown as round 1, so SetValue(0) later passes 1 to ChangeAni, while
            // SetValue(7) passes 7.
            if (freeCount == 0)
            {
                m_FreeSpinCount = 1;
            }
            else
            {
                m_FreeSpinCount = freeCount;
            }

            if (!bFirst)
            {
                roundText.ChangeAni(m_FreeSpinCount);
                SoundManager.Instance.PlayFX(countSFX.id, countSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            }
           
            bFirst = false;
        }

        public void WinAni()
        {
            skeletonAni.state.SetAnimation(0, "wild", false);
            skeletonAni.state.AddAnimation(0, "idle", true, 0f);
        }

        public void ChangeMaxRound()
        {
            max10RoundText.SetActive(false);
            max15RoundText.SetActive(true);
        }
    }
}
