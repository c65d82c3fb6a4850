/*
 * Auto-closing popup that shows a free-spin count.
 */
using UnityEngine;
using DG.Tweening;
using JALNEDOR.Popup;
using System;
using UnityEngine.UI;

namespace Caltador.Slot.Slot1
{
    public class Slot1_FreeSpinPopup : AutoClosePopup
    {

        [SerializeField]
        private Text m_txtFreeCount = null;

        public void Init( ulong freespinValue, FreePopupType type, float autoCloseDelay, Action<CloseType> onCloseCallback = null)
        {
            // Stops coroutines left from an earlier opening of the cached popup before the base
            // Init restarts auto-close.
            StopAllCoroutines();

            base.Init(autoCloseDelay, onCloseCallback);

            // Adds group separators. For example, 1234 shows as 1,234 under an English culture.
            m_txtFreeCount.text = freespinValue.ToString("#,##0");
        }
    }
}
