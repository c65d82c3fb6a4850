namespace Caltador.Slot.Slot23
{
	/// <summary>The slot's free-spin counter: the common LCD, shown over the board.</summary>
	public class Slot23_FreeSpinLCD : FreeSpinLCD
	{
	}
}
