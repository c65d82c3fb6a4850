/*
 * Shows a win celebration. Init stores the win amount, tier and close callback, then restarts
 * ShowAnimationCoroutine. That coroutine counts the coin text up from zero while it plays each
 * tier's animator in turn, from the first tier up to the given one. After the top tier's end delay
 * it triggers "End", fades the text out and closes. OnClickSkip stops the coroutines, jumps to the
 * top tier with the final amount, and runs the same end steps on a DOTween sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using DG.Tweening;

namespace Caltador.Slot.Slot26
{
    public class Slot26_SlotWinPopup : JALNEDOR.Popup.Popup
    {
		/// <summary>
		/// Holds the timings for one win tier, in seconds. The shown code finds entries by
		/// position, (int)winType - 1, so the entry order must follow the tier values.
		/// </summary>
		[System.Serializable]
		public class WinTypeDpInfo
		{
			public WinType						winType;
			[Space]
			public float						startDuration;
			[Space]
			public float						idleDuration;
			[Space]
			public float						endDelay;
			public float						endDuration;			
			[Space]
			public SFXAudioClipInfo				winSFX;
			public float						winDuration;
			[Space]
			public float						coinUpDuration;
		}

        [SerializeField]
        private GameObject m_Body;

        [SerializeField]
        private Animator[] m_WinTypeAnims;

        [SerializeField]
        private Text m_WinCoinText;

        [SerializeField]
        private Button m_SkipButton;

        [SerializeField]
        private SFXAudioClipInfo skipSFX;

		[Space]
		public WinTypeDpInfo[]				winTypeDpInfo;
        
        private Tweener m_PopupScaleTween;
        private Tweener m_TweenCoin;

        private ulong m_WinCoin;
        private WinType m_WinType;

        private System.Action m_OnCloseCallback;

        /// <summary>
        /// Body, coin text and skip button start hidden, so nothing shows before Init.
        /// </summary>
        void Awake()
        {
            m_SkipButton.gameObject.SetActive(false);
            m_WinCoinText.gameObject.SetActive(false);
            m_Body.SetActive(false);
        }

        /// <summary>
        /// Any earlier show sequence is stopped before the new one starts, so calling Init again
        /// while the popup is open restarts from the first tier.
        /// </summary>
        public void Init(ulong totalWinCoin, WinType winType, System.Action onCloseCallback = null)
        {
            base.Init();

            m_OnCloseCallback = onCloseCallback;
            m_WinCoin = totalWinCoin;
            m_WinType = winType;

            StopAllCoroutines();
            StartCoroutine(ShowAnimationCoroutine());
        }

        /// <summary>
        /// Counts a local value from 0 up to m_WinCoin over coinUpDuration. The "#,#00" format
        /// keeps at least two digits, so 5 shows as "05" and 1234 as "1,234". The tween is kept in
        /// m_TweenCoin so that a skip can kill it.
        /// </summary>
        IEnumerator UpdateWinCoin(ulong winCoin, WinTypeDpInfo winTypeDp)
        {
            float duration = winTypeDp.coinUpDuration;
            ulong m_TweenWinCoin = 0;
            m_TweenCoin = DOTween.To(() => m_TweenWinCoin, x => m_TweenWinCoin = x, m_WinCoin, duration).OnStart(()=> m_WinCoinText.text = "0")
                .OnUpdate(() =>m_WinCoinText.text = m_TweenWinCoin.ToString("#,#00"));
            yield return new WaitForSeconds(duration);

            m_SkipButton.gameObject.SetActive(false);

            yield return new WaitForSeconds(0.3f);
        }

        public IEnumerator ShowAnimationCoroutine()
        {
            // Tier values start at 1. A value of 1 selects entry 0 and plays one tier, and a value
            // of 3 plays entries 0, 1 and 2. The value must stay within both winTypeDpInfo and
            // m_WinTypeAnims.
            int winTypeNum = (int)m_WinType - 1;

            m_Body.transform.localScale = Vector3.one;
            m_Body.SetActive(true);
            m_WinCoinText.gameObject.SetActive(true);
            // RefreshUI sets the text alpha to zero, so the fade below brings the text in over 1.5
            // seconds.
            RefreshUI();
            m_WinCoinText.DOFade(1.0f, 1.5f);

            StartCoroutine(UpdateWinCoin(m_WinCoin, winTypeDpInfo[winTypeNum]));
            GameObjectSingleton<SoundManager>.Instance.PlayFX(winTypeDpInfo[winTypeNum].winSFX.id, winTypeDpInfo[winTypeNum].winSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);

            // Each pass hides every tier and shows only the current one, so the tiers replace each
            // other. Each tier waits startDuration, then idleDuration, and the top tier stays
            // active for the end steps.
            for (int i = 0; i <= winTypeNum; i++)
            {
                int currentNum = i;
                SetActiveAllWinType(false);
                m_WinTypeAnims[currentNum].StopPlayback();
                m_WinTypeAnims[currentNum].gameObject.SetActive(true);
                m_WinTypeAnims[currentNum].Play("WinPopUpAnim_Start");

                if (i == 0) m_SkipButton.gameObject.SetActive(true);

                yield return new WaitForSeconds(winTypeDpInfo[currentNum].startDuration);
                yield return new WaitForSeconds(winTypeDpInfo[i].idleDuration);

                m_PopupScaleTween.Kill(false);
            }
            yield return new WaitForSeconds(winTypeDpInfo[winTypeNum].endDelay);

            m_WinTypeAnims[winTypeNum].SetTrigger("End");
            m_WinCoinText.DOFade(0.0f, winTypeDpInfo[winTypeNum].endDuration);
            yield return new WaitForSeconds(winTypeDpInfo[winTypeNum].endDuration);

            m_WinCoinText.gameObject.SetActive(false);
            Close();
        }

        /// <summary>
        /// StopAllCoroutines halts the count and the tier loop but not tweens that are already
        /// running. The count tween is killed in the first step so the text can be set to the final
        /// amount.
        /// </summary>
        public void OnClickSkip()
        {
            m_SkipButton.gameObject.SetActive(false);
            StopAllCoroutines();

            int winTypeNum = (int)m_WinType - 1;

            var s = DOTween.Sequence();
            s.Append(1.5f, () =>
            {
                SetActiveAllWinType(false);
                m_WinTypeAnims[winTypeNum].gameObject.SetActive(true);
                m_TweenCoin.Kill(false);
                m_WinCoinText.text = m_WinCoin.ToString("#,#0");
                GameObjectSingleton<SoundManager>.Instance.StopFX(winTypeDpInfo[winTypeNum].winSFX.id, false, 0.3f);
                GameObjectSingleton<SoundManager>.Instance.PlayFX(skipSFX.id, skipSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, false, 0.3f);
            }, null);
            s.Append(winTypeDpInfo[winTypeNum].endDuration, () =>
            {
                m_WinTypeAnims[winTypeNum].SetTrigger("End");
                m_WinCoinText.DOFade(0.0f, winTypeDpInfo[winTypeNum].endDuration);
            }, null);
            s.AppendInterval(winTypeDpInfo[winTypeNum].endDuration);
            s.OnComplete(() =>
            {
                m_WinCoinText.gameObject.SetActive(false);
                Close();
            });
        }

        /// <summary>
        /// Tiers and body are hidden before the base close, and the callback, if any, runs last.
        /// </summary>
        public override void Close()
        {
            SetActiveAllWinType(false);
            m_Body.SetActive(false);

            base.Close();

            if (m_OnCloseCallback != null) m_OnCloseCallback();
        }

        private void RefreshUI()
        {
            SetActiveAllWinType(false);

            m_WinCoinText.DOFade(0.0f, 0.0f);
            m_Body.transform.localScale = Vector3.one;
        }

        private void SetActiveAllWinType(bool isOn)
        {
            foreach (var anim in m_WinTypeAnims)
            {
                anim.gameObject.SetActive(isOn);
            }
        }
    }
}
