/*
 * Plays the big-win celebration, in which a Spine character steps through each win tier up to the
 * awarded one while the body scales up and the coin counter climbs to the total. Init stores the
 * amount, tier and callback, stops any running coroutines and starts ShowAnimationCoroutine. That
 * coroutine runs UpdateWincoin alongside itself and ends by calling Close. OnClickSkip stops both
 * coroutines and the scale tween, snaps to the final scale and plays the rest of the run as a
 * DOTween sequence. Close hides the body and invokes the stored callback. winTypeDpInfo is indexed
 * by the integer value of WinType, so its entries must follow that enum's order.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Sound;
using JALNEDOR.UI;
using Spine.Unity;
using JALNEDOR.Popup;

namespace Caltador.Slot.Slot29{
	public class Slot29_SlotWinPopup : JALNEDOR.Popup.Popup {
        /// <summary>
        /// Holds the animation names, durations and sound for one tier. ShowAnimationCoroutine
        /// plays entries from 0 up to the awarded tier, so each entry is one step of the build-up.
        /// </summary>
        [System.Serializable]
        public class WinTypeDpInfo {
            public WinType winType;

            [Space]
            public string startAnim;
            public float startDuration;

            [Space]
            public string shineAnim;
            public float shineDuration;

            [Space]
            public string idleAnim;
            public float idleDuration;

            [Space]
            public string blinkAnim;

            public string endAnim;
            public float endDuration;

            /// <summary>
            /// Only the awarded tier's coinUpDuration is used, and it sets both how long the
            /// counter runs and how long the body scale tween lasts.
            /// </summary>
            [Space]
            public float coinUpDuration;

            [Space]
            public SFXAudioClipInfo winSFX;
        }

        [SerializeField]
        GameObject m_Body;

        [SerializeField]
        SkeletonAnimation m_SkeletonAnim;
        
        [SerializeField]
        AnimatedNumberCount m_WincoinCount;

        [SerializeField]
        Button m_SkipButton;

        [Space]
        public SFXAudioClipInfo winCoinShowerSFX;
        public SFXAudioClipInfo winEndSFX;
        public WinTypeDpInfo[] winTypeDpInfo;

        /// <summary>
        /// Kept so that OnClickSkip can kill the tween before it sets the final scale itself.
        /// </summary>
        Tweener m_PopupScaleTween = null;

        long m_WinCoin;
        WinType m_WinType;

        /// <summary>
        /// Invoked from Close, which is reached either at the end of ShowAnimationCoroutine or at
        /// the end of the skip sequence.
        /// </summary>
        System.Action m_OnCloseCallback;

        public void Init(ulong totalWinCoin, WinType winType, System.Action onCloseCallback = null) {

            base.Init();

            m_OnCloseCallback = onCloseCallback;
            m_WinCoin = (long)totalWinCoin;
            m_WinType = winType;
            
            // Stops the coroutines of an earlier run so a repeated Init does not interleave two
            // animation timelines.
            StopAllCoroutines();

            StartCoroutine(ShowAnimationCoroutine());
        }
        
        public override void Close() {
            base.Close();

            m_Body.SetActive(false);

            if(m_OnCloseCallback != null) {
                m_OnCloseCallback();
            }
        }

        void OnEnable() {
            // The popup becomes active with the character at zero scale and the body hidden, and
            // RefreshUI restores scale 1 when a run starts.
            m_SkeletonAnim.transform.localScale = Vector3.zero;
            m_SkipButton.gameObject.SetActive(false);

            m_Body.SetActive(false);
        }
        
        void RefreshUI() {
            // A zero duration and a zero fade time reset the counter to an invisible 0 at once, so
            // the later SetNumber that uses coinUpDuration counts up from there.
            m_WincoinCount.duration = 0f;
            m_WincoinCount.SetNumber(0, false);

            m_WincoinCount.text.DOFade(0f, 0f);

            m_SkeletonAnim.transform.localScale = Vector3.one;
            m_Body.transform.localScale = Vector3.one;
        }

        IEnumerator UpdateWincoin(long winCoin, WinTypeDpInfo winTypeDp) {
            float duration = winTypeDp.coinUpDuration;
            
            m_WincoinCount.duration = duration;
            // The second argument is true only when winCoin is positive.
            m_WincoinCount.SetNumber(winCoin, winCoin > 0);
            
            yield return new WaitForSeconds(duration);

            // The skip button hides once the count has finished, so skipping is possible only
            // while the number is climbing.
            m_SkipButton.gameObject.SetActive(false);

            SoundManager.Instance.StopFX(winCoinShowerSFX.id, false, 0.3f);
            SoundManager.Instance.PlayFX(winEndSFX.id, winEndSFX.audioClip, 1, 1, 0f, 0f, 0f, false, 0.3f);

            yield return new WaitForSeconds(0.3f);

            m_SkeletonAnim.state.SetAnimation(0, winTypeDp.blinkAnim, false);
        }

        IEnumerator ShowAnimationCoroutine() {
            m_Body.SetActive(true);
            m_SkipButton.gameObject.SetActive(true);
            m_WincoinCount.gameObject.SetActive(true);

            RefreshUI();

            m_WincoinCount.text.DOFade(1f, 1.5f);

            // The body scales to 1.1 by default, 1.2 for MEGAWIN and 1.3 for EPIKWIN, and
            // OnClickSkip repeats this choice, so the two must stay in step.
            float scaleValue = 1.1f;
            if(m_WinType == WinType.MEGAWIN) {
                scaleValue = 1.2f;
            }else if(m_WinType == WinType.EPIKWIN) {
                scaleValue = 1.3f;
            }

            m_PopupScaleTween = m_Body.transform.DOScale(scaleValue, winTypeDpInfo[(int)m_WinType].coinUpDuration);
            StartCoroutine(UpdateWincoin(m_WinCoin, winTypeDpInfo[(int)m_WinType]));
            
            // The loop includes the awarded tier. For a tier whose value is 2 it plays entries 0,
            // 1 and 2, each as start, shine, then looping idle, and waits startDuration +
            // shineDuration + idleDuration for each entry.
            for (int i = 0; i <= (int)m_WinType; i++) {
                int currentNum = i;
                
                m_SkeletonAnim.state.SetAnimation(0, winTypeDpInfo[currentNum].startAnim, false);
                SoundManager.Instance.PlayFX(winTypeDpInfo[currentNum].winSFX.id, winTypeDpInfo[i].winSFX.audioClip, 1, 1, 0f, 0f, 0f, false, 0.3f);

                yield return new WaitForSeconds(winTypeDpInfo[currentNum].startDuration);

                m_SkeletonAnim.state.SetAnimation(0, winTypeDpInfo[currentNum].shineAnim, false);
                SoundManager.Instance.PlayFX(winCoinShowerSFX.id, winCoinShowerSFX.audioClip, 1, 1, 0f, 0f, 0f, false, 0.3f);

                yield return new WaitForSeconds(winTypeDpInfo[currentNum].shineDuration);

                m_SkeletonAnim.state.SetAnimation(0, winTypeDpInfo[currentNum].idleAnim, true);

                yield return new WaitForSeconds(winTypeDpInfo[i].idleDuration);
            }

            // After the last idle it holds for 1.5 s, then plays the awarded tier's end animation
            // and fades out the counter.
            yield return new WaitForSeconds(1.5f);
            
            m_SkeletonAnim.state.SetAnimation(0, winTypeDpInfo[(int)m_WinType].endAnim, false);
            m_WincoinCount.text.DOFade(0f, 0.4f);

            // Waiting endDuration lets the end animation finish before the counter is hidden and
            // Close runs.
            yield return new WaitForSeconds(winTypeDpInfo[(int)m_WinType].endDuration);

            m_WincoinCount.gameObject.SetActive(false);

            Close();
        }

        public void OnClickSkip() {
            /* Skip winCoin Animation */

            m_SkipButton.gameObject.SetActive(false);
            // This ends both ShowAnimationCoroutine and UpdateWincoin, so their end sound, blink,
            // end animation and Close are redone by the sequence below.
            StopAllCoroutines();

            // Kill(false) stops the tween without completing it, and the next lines set the final
            // scale directly.
            m_PopupScaleTween.Kill(false);

            float scale = 1.1f;
            if(m_WinType == WinType.MEGAWIN) {
                scale = 1.2f;
            }else if(m_WinType == WinType.EPIKWIN) {
                scale = 1.3f;
            }

            m_Body.transform.localScale = new Vector2(scale, scale);

            // Plays the rest of the normal run in order: the idle pose with the full amount and
            // the end sound, then the blink, then the end animation with the counter fading out.
            Sequence sequence = DOTween.Sequence();
            sequence.Append(0.3f,delegate {
                m_SkeletonAnim.state.SetAnimation(0, winTypeDpInfo[(int)m_WinType].idleAnim, false);
                m_WincoinCount.SetNumber(m_WinCoin, false);

                SoundManager.Instance.StopFX(winCoinShowerSFX.id, false, 0.3f);
                SoundManager.Instance.PlayFX(winEndSFX.id, winEndSFX.audioClip, 1, 1, 0f, 0f, 0f, false, 0.3f);
            });
            sequence.Append(2f, delegate {
                m_SkeletonAnim.state.SetAnimation(0, winTypeDpInfo[(int)m_WinType].blinkAnim, false);

            });
            sequence.Append(winTypeDpInfo[(int)m_WinType].endDuration, delegate {
                m_SkeletonAnim.state.SetAnimation(0, winTypeDpInfo[(int)m_WinType].endAnim, false);
                m_WincoinCount.text.DOFade(0f, 0.5f);
            });
            sequence.AppendInterval(winTypeDpInfo[(int)m_WinType].endDuration);
            // Hides the count and closes the popup endDuration after the last callback has fired.
            sequence.OnComplete(delegate {
                m_WincoinCount.gameObject.SetActive(false);
                Close();
            });
        }
    }
}
