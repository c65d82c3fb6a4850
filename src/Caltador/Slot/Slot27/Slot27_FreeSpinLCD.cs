namespace Caltador.Slot.Slot27
{
	/// <summary>The slot's free-spin counter (spins left): the common LCD in the slot's view.</summary>
	public class Slot27_FreeSpinLCD : FreeSpinLCD
	{
	}
}
