using JALNEDOR.Slot;
using JALNEDOR.UI;
using UnityEngine;

namespace Caltador.Slot
{
    /// <summary>
    /// Counts up the coins a spin has just won over the reels, and hides them when the next spin
    /// starts.
    /// </summary>
    public class InstantWinCoinHUD : MonoBehaviour, IInstantWinCoinHUD
    {
        [SerializeField] protected AnimatedNumberCount m_InstantWinCoinsText;

        public virtual void ShowInstantWinCoins(ulong coins)
        {
            m_InstantWinCoinsText.gameObject.SetActive(true);
            m_InstantWinCoinsText.SetNumber((long)coins, true);
        }

        public void ShowInstantWinCoins(ulong coins, float duration)
        {
            m_InstantWinCoinsText.duration = duration;
            ShowInstantWinCoins(coins);
        }

        public virtual void HideInstantWinCoinsText()
        {
            m_InstantWinCoinsText.SetNumber(0, false);
            m_InstantWinCoinsText.gameObject.SetActive(false);
        }
    }
}
