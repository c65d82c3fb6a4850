using System;
using JALNEDOR.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot16
{
    /// <summary>
    /// One popup for the free-spin intro (spins awarded), the congratulation (total won) and the
    /// completed screen; the type picks the body shown. It closes itself after the delay.
    /// </summary>
    public class Slot16_FreespinsPopup : AutoClosePopup
    {
        [SerializeField] private GameObject m_GoIntro;
        [SerializeField] private GameObject m_GoCongratulation;
        [SerializeField] private GameObject m_GoComplete;
        [SerializeField] private Text m_TxtFreeCount;
        [SerializeField] private Text m_TxtTotalWinCoin;

        public void Init(int freeSpins, FreePopupType type, float autoCloseDelay, Action<CloseType> onCloseCallback = null)
        {
            m_TxtFreeCount.text = freeSpins.ToString();
            Init(type, autoCloseDelay, onCloseCallback);
        }

        public void Init(ulong totalWinCoin, FreePopupType type, float autoCloseDelay, Action<CloseType> onCloseCallback = null)
        {
            m_TxtTotalWinCoin.text = totalWinCoin.ToString("#,##0");
            Init(type, autoCloseDelay, onCloseCallback);
        }

        public void Init(FreePopupType type, float autoCloseDelay, Action<CloseType> onCloseCallback = null)
        {
            // Stops the countdown of an earlier showing before base.Init starts a new one.
            StopAllCoroutines();
            base.Init(autoCloseDelay, onCloseCallback);

            m_GoIntro.SetActive(type == FreePopupType.INTRO);
            m_GoCongratulation.SetActive(type == FreePopupType.CONGRATULATION);
            m_GoComplete.SetActive(type == FreePopupType.COMPLETED);
        }
    }
}
