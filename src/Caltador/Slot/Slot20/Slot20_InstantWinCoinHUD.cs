/*
 * Fades the instant-win coin text in when coins are shown and out when they are hidden, on top of
 * InstantWinCoinHUD. ShowInstantWinCoins shows the text at zero alpha, sets the number and fades
 * to full over 0.3 s before running the base behavior. HideInstantWinCoinsText fades out over 0.3
 * s, and only then clears the number and deactivates the text.
 */
using JALNEDOR.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot20
{
    public class Slot20_InstantWinCoinHUD : InstantWinCoinHUD
    {
        public override void ShowInstantWinCoins(ulong coins)
        {
            // Stops a running fade-out, whose completion would hide the coins shown now.
            m_InstantWinCoinsText.text.DOKill();
            if (!m_InstantWinCoinsText.gameObject.active)
                m_InstantWinCoinsText.gameObject.SetActive(true);

            // Alpha starts at 0 so every show fades in from nothing, even if the text was already
            // visible.
            m_InstantWinCoinsText.text.color = new Color(1f, 1f, 1f, 0);
            m_InstantWinCoinsText.gameObject.SetActive(true);

            m_InstantWinCoinsText.SetNumber((long)coins, true);
            m_InstantWinCoinsText.text.DOFade(1, 0.3f);

            base.ShowInstantWinCoins(coins);
        }

        public override void HideInstantWinCoinsText()
        {
            // Both references are checked, so hiding does nothing when the text is missing.
            if (m_InstantWinCoinsText != null && m_InstantWinCoinsText.text != null)
            {
                m_InstantWinCoinsText.text.DOFade(0, 0.3f).OnComplete(() =>
                {
                    // Clearing and hiding wait until the fade-out completes.
                    m_InstantWinCoinsText.SetNumber(0);
                    m_InstantWinCoinsText.gameObject.SetActive(false);
                });
            }
        }
    }
}
