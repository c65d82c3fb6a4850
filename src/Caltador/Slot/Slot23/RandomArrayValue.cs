namespace Caltador.Slot.Slot23
{
	/// <summary>A reel (x) and row (y) cell of the board.</summary>
	public struct RandomArrayValue
	{
		public int x;
		public int y;
	}
}
