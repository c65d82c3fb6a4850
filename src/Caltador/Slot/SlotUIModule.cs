/*
 * Base component offering a virtual OnInitSlotUI hook that does nothing until it is overridden.
 */
namespace Caltador.Slot
{
    using UnityEngine;
    using UnityEngine.UI;
	using Caltador;
	using Caltador.UI;
    using JALNEDOR.Slot;

    public class SlotUIModule : MonoBehaviour
    {
		public virtual void OnInitSlotUI(SlotUI slotUI)
		{
		}
	}
}
