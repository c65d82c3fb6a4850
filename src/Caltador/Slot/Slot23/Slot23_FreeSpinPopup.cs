namespace Caltador.Slot.Slot23
{
	/// <summary>The slot's free-game popup (intro, congratulation, completed): the common one in the slot's view.</summary>
	public class Slot23_FreeSpinPopup : FreeResultPopup
	{
	}
}
