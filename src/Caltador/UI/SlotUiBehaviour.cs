/*
 * Base for slot UI parts that stores the SlotUI sent by the OnInitSlotUI broadcast.
 */
using UnityEngine;

namespace Caltador.UI
{
    public class SlotUiBehaviour : MonoBehaviour
    {
        private SlotUI m_SlotUI;

        protected SlotUI slotUI { get { return m_SlotUI; } }

        protected virtual void OnInitSlotUI(SlotUI slotUI)
        {
            m_SlotUI = slotUI;
        }
    }
}
