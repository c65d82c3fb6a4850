namespace Caltador.Slot.Slot23
{
	/// <summary>The slot's big-win popup: the common win popup in the slot's own view.</summary>
	public class Slot23_SlotWinPopup : SlotWinPopup
	{
	}
}
