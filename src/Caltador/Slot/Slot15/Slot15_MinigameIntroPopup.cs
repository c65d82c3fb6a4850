/*
 * Shows the bet amount before the Slot15 pick game and waits for the player to press start. Init
 * resets the fades and starts PopupAnimation, which counts the bet up, fades in the title skeleton
 * and then the contents. The start button calls Close, which fades both out before the base popup
 * closes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALNEDOR;
using JALNEDOR.Sound;
using System.Collections;
using JALNEDOR.Popup;
using Spine.Unity;

namespace Caltador.Slot.Slot15
{
    public class Slot15_MinigameIntroPopup : JALNEDOR.Popup.Popup
    {
        [SerializeField]
        GameObject m_Body;
        [SerializeField]
        Text m_BetCoinText;
        [SerializeField]
        Button m_BtnStart;
        [SerializeField]
        SkeletonGraphic m_Great;
        [SerializeField]
        CanvasGroup m_contents;

        [Space]
        public SFXAudioClipInfo minigameIntroSFX;
        public SFXAudioClipInfo buttonSFX;

        void Awake()
        {
            m_Body.SetActive(false);
            m_Great.Initialize(true);
            m_Great.gameObject.SetActive(false);
        }

        void OnEnable()
        {
            // Adding the listener on enable and removing all listeners on disable keeps it from
            // piling up when the popup is reused.
            m_BtnStart.onClick.AddListener(OnClickClose);
        }

        void OnDisable()
        {
            m_BtnStart.onClick.RemoveAllListeners();
        }

        public void Init(long betCoin)
        {
            Init();

            // Both start transparent so the fades in PopupAnimation are visible.
            m_Great.DOFade(0, 0);
            m_contents.alpha = 0;

            StartCoroutine(PopupAnimation(betCoin));
        }

        IEnumerator PopupAnimation(long betCoin)
        {
            m_Body.SetActive(true);

            UpdateBetCoin(betCoin);

            m_Great.gameObject.SetActive(true);
            m_Great.AnimationState.SetAnimation(0, "0_Total", false);
            m_Great.DOFade(1, 0.5f);
            GameObjectSingleton<SoundManager>.Instance.PlayFX(minigameIntroSFX.id, minigameIntroSFX.audioClip);
            // Open
            yield return new WaitForSeconds(0.5f);

            m_contents.DOFade(1, 0.5f);
        }

        /// <summary>
        /// Counts from 0 to the bet over one second; for 25,000 the text shows climbing values and
        /// ends at "25,000".
        /// </summary>
        void UpdateBetCoin(long betCoin)
        {
            long currentBetCoin = 0;
            DOTween.To(() =>
            {
                return currentBetCoin;
            }, x =>
            {
                currentBetCoin = x;
            }, betCoin, 1.0f).OnUpdate(() =>
            {
                m_BetCoinText.text = currentBetCoin.ToString("#,#0");
            });
        }

        public void OnClickClose()
        {
            GameObjectSingleton<SoundManager>.Instance.PlayFX(buttonSFX.id, buttonSFX.audioClip);
            Close();
        }

        /// <summary>
        /// The contents fade starts together with the title fade, so both reach zero after 0.5 s;
        /// only then is the body hidden and the base Close called.
        /// </summary>
        public override void Close()
        {
            m_Great.DOFade(0, 0.5f).OnStart(() =>
            {
                m_contents.DOFade(0, 0.5f);
            }).OnComplete(() =>
            {
                m_Body.SetActive(false);
                base.Close();
            });
        }
    }
}
