namespace Caltador.Slot.Slot24
{
	/// <summary>How a bonus map marker looks: not reached, passed, or where the player is.</summary>
	public enum MarkerState
	{
		Normal,
		Completed,
		Here,
	}
}
