/*
 * Shows instant-win coins with a 0.3 s fade-in. On hide, the text fades out over 0.3 s before the
 * counter is zeroed and hidden.
 */
using JALNEDOR.UI;
using DG.Tweening;

namespace Caltador.Slot.Slot19
{
    public class Slot19_InstantWinCoinHUD : InstantWinCoinHUD
    {
        public override void ShowInstantWinCoins(ulong coins)
        {
            // Stops a running fade-out, whose completion would hide the coins shown now.
            m_InstantWinCoinsText.text.DOKill();
            base.ShowInstantWinCoins(coins);

            // Starting from transparent makes each show fade in, even when the text was already
            // visible.
            m_InstantWinCoinsText.text.color = new UnityEngine.Color(1, 1, 1, 0);
            m_InstantWinCoinsText.text.DOFade(1, .3f);
        }

        public override void HideInstantWinCoinsText()
        {
            // Stops any coroutine this component started before the fade-out begins.
            StopAllCoroutines();
            if (m_InstantWinCoinsText != null && m_InstantWinCoinsText.text != null)
            {
                m_InstantWinCoinsText.text.DOFade(0, .3f).OnComplete(() =>
                {
                    m_InstantWinCoinsText.SetNumber(0, false);
                    m_InstantWinCoinsText.gameObject.SetActive(false);
                });
            }
        }
    }
}
