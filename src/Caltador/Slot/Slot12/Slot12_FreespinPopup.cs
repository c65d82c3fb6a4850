/*
 * Shows a free-spin count in a popup, formatted with group separators (12345 becomes "12,345"),
 * after handing the close delay and callback to the base Init.
 */
using JALNEDOR.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot12
{
    public class Slot12_FreespinPopup : AutoClosePopup
    {
        [SerializeField]
        private Text m_txtFreeCount;

        public void Init(ulong freespinValue, FreePopupType type, float autoCloseDelay, System.Action<CloseType> onCloseCallback = null)
        {
            StopAllCoroutines();
            base.Init(autoCloseDelay, onCloseCallback);

            m_txtFreeCount.text = freespinValue.ToString("#,##0");
        }
    }
}
