/*
 * Shows a slot win popup. Init stores the total win, win type and close callback, then starts a
 * coroutine that picks a display entry from winTypeDpInfo by win type. That coroutine counts the
 * shown coin total up from zero, drives the animator and the slot's big-win effect, and plays a
 * sound. After winDuration the popup closes itself, while the skip button stops the coroutines and
 * tween, shows the final amount and closes at once. Close plays a sequence of effect states before
 * base.Close and the callback.
 */
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using DG.Tweening;
using System;
using System.Collections;
using Caltador.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot14
{
    public class Slot14_SlotWinPopup : JALNEDOR.Popup.Popup
    {
        [Serializable]
        public class WinTypeDpInfo
        {
            public WinType winType;
            /// <summary>
            /// Passed to the animator's "event" integer to pick which win animation plays.
            /// </summary>
            public int winOrder;
            /// <summary>
            /// Seconds, used with WaitForSeconds; the count-up and the popup's stay run side by
            /// side, so by default the count finishes two seconds before the popup closes.
            /// </summary>
            public float coinUpDuration = 13f;
            public float winDuration = 15f;
        }

        /// <summary>
        /// Indexed by the WinType value minus one, so a type whose integer value is 2 uses entry 1;
        /// a value of 0 or past the array length throws.
        /// </summary>
        public WinTypeDpInfo[] winTypeDpInfo;

        private WinType m_WinType;
        private ulong m_WinCoin;
        private Action m_OnCloseCallback;

        [SerializeField]
        private Animator m_Anim;
        [SerializeField]
        private Text m_WincoinCount;
        [SerializeField]
        private Button m_SkipButton;

        private Slot14 m_Slot;

        public SFXAudioClipInfo winSFX = null;
        public SFXAudioClipInfo skipSFX = null;

        private void Awake()
        {
            // Resolved once here; every later OnBigWinEffect call depends on a Slot14 existing in
            // the running scene.
            m_Slot = Scene.Scene.runningScene.GetComponentInChildren<Slot14>();
        }

        public void Init(ulong totalWinCoin, WinType winType, Action onCloseCallback = null)
        {
            base.Init();

            m_WinType = winType;
            m_WinCoin = totalWinCoin;
            m_OnCloseCallback = onCloseCallback;

            // Resets the label so a reused popup does not show a previous amount before the
            // tween's first update.
            m_WincoinCount.text = "0";

            StartCoroutine(ShowAnimationCoroutine());
        }

        private Tweener m_TweenCoin;
        IEnumerator UpdateWincoin(ulong winCoin, WinTypeDpInfo winTypeDp)
        {
            var duration = winTypeDp.coinUpDuration;
            ulong m_TweenWinCoin = 0;
            // The tween ends at m_WinCoin and rewrites the label on every update through the
            // captured local counter.
            m_TweenCoin = DOTween.To(() => m_TweenWinCoin, x => m_TweenWinCoin = x, m_WinCoin, duration).OnUpdate(delegate
                {
                    // "#,#0" adds group separators from the current culture, e.g. 1234567 shows as
                    // 1,234,567, and zero shows as "0".
                    m_WincoinCount.text = m_TweenWinCoin.ToString("#,#0");
                });
            yield return new WaitForSeconds(duration);

            // Once the count reaches the total there is nothing left to skip.
            m_SkipButton.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.3f);
        }

        IEnumerator ShowAnimationCoroutine()
        {
            m_WincoinCount.gameObject.SetActive(true);
            m_SkipButton.gameObject.SetActive(true);

            var winTypeNum = (int)m_WinType - 1;
            StartCoroutine(UpdateWincoin(m_WinCoin, winTypeDpInfo[winTypeNum]));

            m_Anim.SetInteger("event", winTypeDpInfo[winTypeNum].winOrder);
            m_Anim.SetBool("Start", true);

            m_Slot.OnBigWinEffect("Effect");

            SoundManager.Instance.PlayFX(winSFX.id, winSFX.audioClip, 1.0f, 1, 0f, 0f, 0f, false);
            yield return new WaitForSeconds(winTypeDpInfo[winTypeNum].winDuration);

            Close();
        }

        public void OnClickSkip()
        {
            SoundManager.Instance.PlayFX(skipSFX.id, skipSFX.audioClip, 1.0f, 1, 0f, 0f, 0f, false);
            SoundManager.Instance.StopFX(winSFX.id);

            m_SkipButton.gameObject.SetActive(false);

            // This also stops ShowAnimationCoroutine, so it cannot call Close a second time when
            // winDuration runs out.
            StopAllCoroutines();
            // Kill(false) stops the tween without jumping to its end value, which is why the final
            // text is set by hand next.
            m_TweenCoin.Kill(false);

            m_WincoinCount.text = m_WinCoin.ToString("#,#0");

            Close();
        }

        public override void Close()
        {
            var seq = DOTween.Sequence();

            seq.Append(3f, () =>
            {
                m_Anim.SetTrigger("Skip");
                m_Slot.OnBigWinEffect("Standby");
            }, null);

            seq.Append(1f, () =>
            {
                m_Slot.OnBigWinEffect("Disable");
            }, null);

            // Cleanup waits for the whole sequence, so the callback fires only after base.Close; a
            // null callback is skipped.
            seq.OnComplete(() =>
            {
                m_WincoinCount.gameObject.SetActive(false);
                m_Anim.SetBool("Start", false);

                base.Close();

                if (m_OnCloseCallback != null)
                {
                    m_OnCloseCallback();
                }
            });
        }
    }
}
