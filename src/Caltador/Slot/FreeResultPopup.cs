using System;
using JALNEDOR.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot
{
    /// <summary>
    /// The common free-spin result popup: shows the coins won in the free spins and closes after
    /// the delay or when collected. It has one look for every FreePopupType.
    /// </summary>
    public class FreeResultPopup : AutoClosePopup
    {
        [SerializeField] private Text m_WinCoinText;

        public void Init(ulong winCoin, FreePopupType type, float autoCloseDelay, Action<CloseType> onCloseCallback = null)
        {
            base.Init(autoCloseDelay, onCloseCallback);
            m_WinCoinText.text = winCoin.ToString("#,#0");
        }

        public void OnClickCollect()
        {
            Close();
        }
    }
}
