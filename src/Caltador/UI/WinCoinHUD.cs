using JALNEDOR.UI;
using UnityEngine;

namespace Caltador.UI
{
    /// <summary>
    /// The win counter of the slot's bottom bar; counts up to each new win.
    /// </summary>
    public class WinCoinHUD : MonoBehaviour
    {
        [SerializeField]
        AnimatedNumberCount m_txtWinCoins;

        public void SetWinCoins(ulong value)
        {
            m_txtWinCoins.SetNumber((long)value, value > 0);
        }
    }
}
