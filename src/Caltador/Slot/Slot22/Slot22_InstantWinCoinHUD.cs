/*
 * Shows an instant-win coin amount on the base HUD and fades it out 2 s later. In free spins it
 * also replays a multiplied win: it shows the unmultiplied amount, then "xN", switches to the
 * total after 0.5 s and hides 1 s later. oriWinCoins holds the amount last passed to
 * ShowInstantWinCoins and is cleared by a faded hide.
 */
using JALNEDOR.UI;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR;
using JALNEDOR.Sound;
using Caltador.Slot;
using JALNEDOR.Slot;
using UniRx;
using UniRx.Triggers;

namespace Caltador.Slot.Slot22
{
    public class Slot22_InstantWinCoinHUD : InstantWinCoinHUD
    {
        /// <summary>
        /// The first hide skips the fade and calls the base at once. Every later hide fades the
        /// text over 0.5 s first.
        /// </summary>
        private bool m_IsFirstStart;
        private Tweener m_FadeTween;
        [SerializeField]
        private GameObject m_MultiplyText;
        [SerializeField]
        private Text[] m_MultiplyTextItems;

        [SerializeField]
        private SFXAudioClipInfo m_multiplySFX;
        private ulong oriWinCoins;

        [SerializeField]
        private float m_shakeDuration = 1.2f;
        [SerializeField]
        private float m_shakeStrength = 10f;
        [SerializeField]
        private int m_shakeVibrato = 50;

        private void Awake()
        {
            m_IsFirstStart = true;
        }

        public override void ShowInstantWinCoins(ulong coins)
        {
            StopAllCoroutines();
            // Killing the fade keeps a pending OnComplete from hiding the new amount. The colour
            // is reset because a fade leaves the text transparent.
            m_FadeTween.Kill();

            m_InstantWinCoinsText.gameObject.SetActive(true);
            m_InstantWinCoinsText.text.color = Color.white;
            m_InstantWinCoinsText.SetNumber((long)coins);

            oriWinCoins = coins;

            StartCoroutine(HideCoroutine());
        }

        public void ShowMultipleWinText(ulong coins, int multiply)
        {
            // Also stops the 2 s HideCoroutine that ShowInstantWinCoins has just started, so the
            // multiply coroutine decides when to hide.
            StopAllCoroutines();
            m_FadeTween.Kill();

            StartCoroutine(MultipleWinTextCoroutine(coins, multiply));
        }

        // The slot's enter broadcast joins the HUD to the machine: once the machine shows a free-spin win paid times the
        // multiplier (extras[0]), the win is counted as won, then shown "xN" and multiplied.
        private void OnSlotMachineEnter()
        {
            SlotMachine slot = GetComponentInParent<SlotMachine>();
            BaseSlotModel model = slot.model;
            // Worked case: total 300, base 100, extras[0] = 3. Once the total is shown,
            // oriWinCoins is 300, so this fires and shows 100 (oriWinCoins becomes 100), then
            // "x3", and 300 after 0.5 s. With oriWinCoins at 100 the condition stays false on
            // later frames.
            this.UpdateAsObservable().Where(_ => slot.GetCurrentState() == SlotState.ResultState && model.isFreeSpin.Value
                    && model.spinResult.Value.totalWinCoin > model.spinResult.Value.totalOriWinCoin && oriWinCoins == model.spinResult.Value.totalWinCoin)
                .Subscribe(_ =>
                {
                    SpinResult result = model.spinResult.Value;
                    ShowInstantWinCoins(result.totalOriWinCoin);
                    ShowMultipleWinText(result.totalWinCoin, (int)result.extras[0]);
                }).AddTo(gameObject);
        }

        private IEnumerator MultipleWinTextCoroutine(ulong coins, int multiply)
        {
            foreach (var item in m_MultiplyTextItems)
            {
                item.text = "x" + multiply;
            }
            m_MultiplyText.SetActive(true);

            yield return new WaitForSeconds(0.5f);

            m_InstantWinCoinsText.SetNumber((long)coins);

            var soundManager = GameObjectSingleton<SoundManager>.Instance;
            soundManager.PlayFX( m_multiplySFX.id, m_multiplySFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

            yield return new WaitForSeconds(1f);

            m_MultiplyText.SetActive(false);
            HideInstantWinCoinsText();
        }

        public override void HideInstantWinCoinsText()
        {
            if (m_IsFirstStart)
            {
                m_IsFirstStart = false;
                base.HideInstantWinCoinsText();
            }
            else
            {
                // Cleared, so the free-spin condition can match again only after a new amount is
                // shown.
                oriWinCoins = 0;
                m_FadeTween = m_InstantWinCoinsText.text.DOFade(0.0f, 0.5f).OnComplete(() => base.HideInstantWinCoinsText());
            }
        }

        private IEnumerator HideCoroutine()
        {
            yield return new WaitForSeconds(2f);
            HideInstantWinCoinsText();
        }
    }
}
