/*
 * Wraps a Button so a controller can force it off without losing the state that other code
 * requests.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.UI
{
    /// <summary>
    /// UI 컨트롤러에서 강제로 버튼에 대한 활성화 여부를 설정 할 수 있도록 지원.
    /// </summary>
    [RequireComponent(typeof(Button))]
    [DisallowMultipleComponent]
    public class InteractableSlotButton : MonoBehaviour
    {
        Button m_Button;
        bool bLock;
        /// <summary>
        /// Holds the requested state, which is kept while locked and restored on unlock. For
        /// example, setting interactable to false during a lock leaves the button off after
        /// forceInteractable = true.
        /// </summary>
        bool m_interactable;

        void Awake()
        {
            m_Button = GetComponent<Button>();
            m_interactable = true;
        }

        public bool forceInteractable
        {
            // Both getters report the Button's real state, not the requested one.
            get { return m_Button.interactable; }
            set
            {
                if (value == true)
                {
                    bLock = false;
                    m_Button.interactable = m_interactable;
                }
                else
                {
                    bLock = true;
                    m_Button.interactable = false;
                }
            }
        }

        public bool interactable
        {
            get { return m_Button.interactable; }
            set
            {
                m_interactable = value;
                if (!bLock)
                {
                    m_Button.interactable = m_interactable;
                }
            }
        }
    }
}
