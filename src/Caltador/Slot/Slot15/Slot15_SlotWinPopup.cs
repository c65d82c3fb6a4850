using System;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot15
{
    /// <summary>
    /// The common big-win popup with the free-spin multiplier shown beside the coins when it is
    /// above 1.
    /// </summary>
    public class Slot15_SlotWinPopup : SlotWinPopup
    {
        [SerializeField] private Text m_MultiplierText;

        public void Init(ulong winCoin, WinType winType, int multiplier, Action onCloseCallback)
        {
            m_MultiplierText.gameObject.SetActive(multiplier > 1);
            m_MultiplierText.text = "x" + multiplier;
            Init(winCoin, winType, onCloseCallback);
        }
    }
}
