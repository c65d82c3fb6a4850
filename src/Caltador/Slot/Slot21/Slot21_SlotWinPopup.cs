/*
 * Plays a tiered big-win popup: the win type maps to an index, and the popup steps through each
 * tier animation up to that index while a coin counter tweens to the final amount. Per-tier
 * timings and sounds come from winTypeDpInfo, and m_WinTypeAnims holds one Spine animation per
 * tier in the same order. Init stores the amount and type and starts ShowAnimationCoroutine, which
 * ends by calling Close. OnClickSkip stops that coroutine and jumps to the final tier and amount
 * before closing. Close hides everything, then calls the base Close and the optional callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JALNEDOR;
using JALNEDOR.Popup;
using JALNEDOR.Sound;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot21
{
    public class Slot21_SlotWinPopup : JALNEDOR.Popup.Popup
    {
        /// <summary>
        /// Timings in seconds for one tier; entries are read by position using (int)winType - 1,
        /// not by matching the winType field.
        /// </summary>
        [Serializable]
        public class WinTypeDpInfo
        {
            public WinType winType;
            [Space]
            public float startDuration;
            [Space]
            public float idleDuration;
            [Space]
            public float endDelay;
            public float endDuration;
            [Space]
            public SFXAudioClipInfo winSFX;
            public float winDuration;
            [Space]
            public float coinUpDuration;
        }

        [SerializeField]
        private GameObject m_Body;
        [SerializeField]
        private SkeletonAnimation[] m_WinTypeAnims; 
        [SerializeField]
        private Text m_WincoinText;
        [SerializeField]
        private Button m_SkipButton;
        [SerializeField]
        private SFXAudioClipInfo coinShowerSFX;
        [SerializeField]
        private SFXAudioClipInfo popupCloseSFX;
        [SerializeField]
        private SFXAudioClipInfo skipSFX;

        [Space]
        public WinTypeDpInfo[] winTypeDpInfo;

        private Tweener m_PopupScaleTween;
        private Tweener m_TweenCoin;

        private ulong m_WinCoin;
        private WinType m_WinType;

        private Action m_OnCloseCallback;

        private void Awake()
        {
            m_SkipButton.gameObject.SetActive(false);
            m_WincoinText.gameObject.SetActive(false);
            m_Body.SetActive(false);
        }

        public void Init(ulong totalWinCoin, WinType winType, Action onCloseCallback = null)
        {
            base.Init();
            m_OnCloseCallback = onCloseCallback;
            m_WinCoin = totalWinCoin;
            m_WinType = winType;
            // Stopping coroutines after base.Init ends any earlier show on this instance before
            // the new one begins.
            StopAllCoroutines();
            StartCoroutine(ShowAnimationCoroutine());
        }

        IEnumerator UpdateWincoin(ulong winCoin, WinTypeDpInfo winTypeDp)
        {
            float duration = winTypeDp.coinUpDuration;
            // Local counter captured by the tween; m_TweenCoin is kept so OnClickSkip can kill it
            // and write the exact amount.
            ulong m_TweenWinCoin = 0L;
            m_TweenCoin = DOTween.To(() => m_TweenWinCoin, delegate (ulong x)
            {
                m_TweenWinCoin = x;
            }, winCoin, duration).OnStart(delegate
            {
                m_WincoinText.text = "0";
            }).OnUpdate(delegate
            {
                m_WincoinText.text = m_TweenWinCoin.ToString("#,#0");
            });

            // Waits out the count, hides the skip button, then waits a further 0.3 s; nothing
            // yields on this coroutine.
            yield return new WaitForSeconds(duration);
            m_SkipButton.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.3f);
        }

        public IEnumerator ShowAnimationCoroutine()
        {
            // WinType values start at 1 here: value 1 uses index 0 and value 3 uses index 2, so
            // both winTypeDpInfo and m_WinTypeAnims must be longer than this index.
            int winTypeNum = (int)m_WinType - 1;
            m_Body.transform.localScale = Vector3.one;
            m_Body.SetActive(true);
            m_WincoinText.gameObject.SetActive(true);
            RefreshUI();
            m_WincoinText.DOFade(1f, 1.5f);

            // The coin count runs as its own coroutine so it overlaps the tier loop, using the
            // final tier's coinUpDuration.
            StartCoroutine(UpdateWincoin(m_WinCoin, winTypeDpInfo[winTypeNum]));
            SoundManager.Instance.PlayFX(winTypeDpInfo[winTypeNum].winSFX.id, winTypeDpInfo[winTypeNum].winSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

            float scaleValue = 0.8f;

            // Escalates through every lower tier first: with index 2 the loop shows tiers 0, 1,
            // then 2, hiding the previous animation and restarting the coin shower sound at each
            // step.
            for (int i = 0; i <= winTypeNum; i++)
            {
                scaleValue = 0.8f;
                m_PopupScaleTween = m_Body.transform.DOScale(scaleValue, 0.8f);
                SoundManager.Instance.StopFX(coinShowerSFX.id);
                SoundManager.Instance.PlayFX(coinShowerSFX.id, coinShowerSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
                int currentNum = i;

                SetActiveAllWinType(false);
                m_WinTypeAnims[currentNum].Initialize(true);
                m_WinTypeAnims[currentNum].gameObject.SetActive(true);
                m_WinTypeAnims[currentNum].state.SetAnimation(0, "start", false);
                m_WinTypeAnims[currentNum].state.AddAnimation(0, "idle", true, 0f);

                if (i == 0)
                {
                    // Skip is offered from the first tier and later hidden by UpdateWincoin when
                    // the count finishes.
                    m_SkipButton.gameObject.SetActive(true);
                }

                yield return new WaitForSeconds(winTypeDpInfo[currentNum].startDuration);

                scaleValue = 1.2f;

                // Each tier shrinks the body to 0.8, then grows it toward 1.2 during idle; this
                // tween is killed when the idle wait ends, so the next tier starts its own shrink
                // from wherever the scale stopped.
                m_PopupScaleTween = m_Body.transform.DOScale(scaleValue, winTypeDpInfo[winTypeNum].coinUpDuration);
                yield return new WaitForSeconds(winTypeDpInfo[i].idleDuration);
                m_PopupScaleTween.Kill();
            }

            // The final tier keeps idling for endDelay before the end animation and text fade,
            // which both take endDuration.
            yield return new WaitForSeconds(winTypeDpInfo[winTypeNum].endDelay);

            m_WinTypeAnims[winTypeNum].state.SetAnimation(0, "end", false);
            m_WincoinText.DOFade(0f, winTypeDpInfo[winTypeNum].endDuration);
            SoundManager.Instance.PlayFX(popupCloseSFX.id, popupCloseSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            yield return new WaitForSeconds(winTypeDpInfo[winTypeNum].endDuration);
            m_WincoinText.gameObject.SetActive(false);

            Close();
        }

        public void OnClickSkip()
        {
            m_SkipButton.gameObject.SetActive(false);
            // Stops both the show and coin coroutines; the scale and coin tweens are separate
            // objects and are killed explicitly.
            StopAllCoroutines();
            m_PopupScaleTween.Kill();


            int winTypeNum = (int)m_WinType - 1;


            float scaleValue = 1.05f;
            m_Body.transform.localScale = new Vector2(scaleValue, scaleValue);

            Sequence skipSeq = DOTween.Sequence();
            // The first step shows only the final tier's looping idle with the exact amount and
            // swaps the running sounds for the skip sound. The next step plays end and fades the
            // text, and the trailing interval lets the fade finish before Close.
            skipSeq.Append(1.5f, () =>
            {
                SetActiveAllWinType(false);
                m_WinTypeAnims[winTypeNum].gameObject.SetActive(true);
                m_TweenCoin.Kill();
                m_WincoinText.text = m_WinCoin.ToString("#,#0");
                m_WinTypeAnims[winTypeNum].state.SetAnimation(0, "idle", true);
                SoundManager.Instance.StopFX(coinShowerSFX.id);
                SoundManager.Instance.StopFX(winTypeDpInfo[winTypeNum].winSFX.id);
                SoundManager.Instance.PlayFX(skipSFX.id, skipSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            });
            skipSeq.Append(winTypeDpInfo[winTypeNum].endDuration, () =>
            {
                m_WinTypeAnims[winTypeNum].state.SetAnimation(0, "end", false);
                m_WincoinText.DOFade(0f, winTypeDpInfo[winTypeNum].endDuration);
                SoundManager.Instance.PlayFX(popupCloseSFX.id, popupCloseSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
            });
            skipSeq.AppendInterval(winTypeDpInfo[winTypeNum].endDuration);

            skipSeq.OnComplete(() =>
            {
                m_WincoinText.gameObject.SetActive(false);
                Close();
            });
        }

        public override void Close()
        {
            SetActiveAllWinType(false);
            m_Body.SetActive(false);
            base.Close();
            if (m_OnCloseCallback != null)
                m_OnCloseCallback();
        }

        private void RefreshUI()
        {
            SetActiveAllWinType(false);
            // A zero-duration fade sets the text alpha to 0 at once, so the 1.5 s fade-in in
            // ShowAnimationCoroutine starts from transparent.
            m_WincoinText.DOFade(0f, 0f);
            m_Body.transform.localScale = Vector3.one;
        }

        private void SetActiveAllWinType(bool isOn)
        {
            foreach (SkeletonAnimation win in m_WinTypeAnims)
                win.gameObject.SetActive(isOn);
        }
    }
}
