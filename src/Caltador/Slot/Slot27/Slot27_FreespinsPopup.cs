namespace Caltador.Slot.Slot27
{
	/// <summary>The free-spin popup (intro, retrigger, add, last) with its count or coins: the common one in the slot's view.</summary>
	public class Slot27_FreespinsPopup : FreeResultPopup
	{
	}
}
