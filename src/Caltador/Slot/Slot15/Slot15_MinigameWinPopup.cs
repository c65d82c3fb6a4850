/*
 * Shows the pick game's result: the bet times the summed multiplier, and the total win counted up
 * from zero. Init plays the win sound through a short sequence, then starts the skeleton and the
 * text fades. When the win count finishes it calls Close, which holds the result, fades out,
 * closes the base popup and then invokes the callback that lets the minigame continue.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using JALNEDOR;
using JALNEDOR.Sound;
using JALNEDOR.Popup;
using DG.Tweening;

namespace Caltador.Slot.Slot15
{
    public class Slot15_MinigameWinPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField]
        SkeletonAnimation m_Skel;
        [SerializeField]
        Text m_BetInfoText;
        [SerializeField]
        Text m_WinCoinText;

        public SFXAudioClipInfo bonusWinSFX;
        System.Action m_OnCloseCallback;

        void Awake()
        {
            m_Skel.Initialize(true);
            m_Skel.state.SetAnimation(0, "2_Idle", false);

            // Both texts start transparent so the fade-in started from Init is visible.
            m_BetInfoText.DOFade(0, 0);
            m_WinCoinText.DOFade(0, 0);
        }

        public void Init(long betCoin, int totalMultiply, long winCoin, System.Action onCloseCallback = null)
        {
            m_OnCloseCallback = onCloseCallback;

            var sequence = DOTween.Sequence();
            Extension.Append(sequence, 0.2f, () =>
            {
                GameObjectSingleton<SoundManager>.Instance.PlayFX(bonusWinSFX.id, bonusWinSFX.audioClip);
            }, null);
            sequence.OnComplete(() =>
            {
                m_Skel.state.SetAnimation(0, "1_Start", false);
                m_BetInfoText.DOFade(1, 0.5f);
                m_WinCoinText.DOFade(1, 0.5f);

                UpdateBetInfo(betCoin, totalMultiply);
                UpdateWinCoin(winCoin);
            });
        }

        void UpdateBetInfo(long betCoin, int totalMultiply)
        {
            // Example: a bet of 1,000 with a multiplier of 7 reads "1,000 X 7".
            m_BetInfoText.text = betCoin.ToString("#,#0") + " X " + totalMultiply.ToString();
        }

        /// <summary>
        /// Counts from 0 to winCoin over one second and then calls Close; the amount shown is the
        /// one passed in, not bet times multiplier.
        /// </summary>
        void UpdateWinCoin(long winCoin)
        {
            long tweenWinCoin = 0;
            DOTween.To(() =>
            {
                return tweenWinCoin;
            }, x =>
            {
                tweenWinCoin = x;
            }, winCoin, 1.0f).OnUpdate(() =>
            {
                m_WinCoinText.text = tweenWinCoin.ToString("#,#0");
            }).OnComplete(() =>
            {
                Close();
            });
        }

        /// <summary>
        /// The 3.0 appended to the sequence holds the result on screen before the end animation.
        /// The callback runs after base.Close, so the caller resumes only once this popup has
        /// closed.
        /// </summary>
        public override void Close()
        {
            var sequence = DOTween.Sequence();
            Extension.Append(sequence, 3.0f, null, null);
            sequence.OnComplete(() =>
            {
                m_Skel.state.SetAnimation(0, "3_End", false);

                m_BetInfoText.DOFade(0, 0.5f);
                m_WinCoinText.DOFade(0, 0.5f).OnComplete(() =>
                {
                    base.Close();
                    m_OnCloseCallback?.Invoke();
                });
            });
        }
    }
}
