using UnityEngine;

namespace Caltador.Slot.Slot1000
{
	/// <summary>
	/// Only defers to the base machine on enter and exit.
	/// </summary>
	public class Slot1000 : JALNEDOR.Slot.SlotMachine
	{
		protected override void OnSlotMachineEnter()
		{
			base.OnSlotMachineEnter();
		}
		protected override void OnSlotMachineExit()
		{
			base.OnSlotMachineExit();
		}
	}
}
