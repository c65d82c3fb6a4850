/*
 * Shows a free-spin count in one of two bodies, the intro one or the retrigger one, then closes
 * itself after a delay. Init writes the formatted count, turns on the matching body and starts one
 * timed coroutine. The coroutine fires the close callback, waits half a second more, asks the
 * popup manager to close the popup, then hides both bodies so the next Init starts with neither
 * shown.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.Popup;

namespace Caltador.Slot.Slot3
{
    public class Slot3_FreeSpinPopup : AutoClosePopup
    {
        [SerializeField] private Text m_txtFreeCount;
        [SerializeField] private Text m_txtRetriggerCount;

        [SerializeField] private Animator introBody;
        [SerializeField] private Animator retriggerBody;

        #region Method
        /// <summary>
        /// 프리스핀 팝업 초기화
        /// </summary>
        /// <param name="onCloseCallback">팝업이 닫힐 때 실행할 메소드</param>
        public void Init( ulong freespinValue, FreePopupType type, float autoCloseDelay, bool retrigger, Action<CloseType> onCloseCallback = null)
        {
            // Stops a timer left from an earlier Init, so only one close sequence runs at a time.
            StopAllCoroutines();
            if (retrigger == false)
            {
                // The format adds group separators, so 1234 shows as "1,234".
                m_txtFreeCount.text = freespinValue.ToString("#,##0");
                introBody.gameObject.SetActive(true);
            }
            else
            {
                m_txtRetriggerCount.text = freespinValue.ToString("#,##0");
                retriggerBody.gameObject.SetActive(true);
            }

            StartCoroutine(PopupCoroutine(autoCloseDelay, onCloseCallback)); 
        }

        // 팝업이 생성되고 autoCloseDelay 만큼 시간이 지난 후 Close
        private IEnumerator PopupCoroutine(float autoCloseDelay, Action<CloseType> onCloseCallback = null)
        {
            yield return new WaitForSeconds(autoCloseDelay);
            onCloseCallback?.Invoke(CloseType.AUTO);

            // The callback runs half a second before the popup is closed.
            yield return new WaitForSeconds(0.5f);
            PopupManager.Instance.Close(this);

            introBody.gameObject.SetActive(false);
            retriggerBody.gameObject.SetActive(false);
        }
        #endregion
    }
}
