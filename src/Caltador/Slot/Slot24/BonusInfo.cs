namespace Caltador.Slot.Slot24
{
	/// <summary>
	/// The compass bonus state: the gauge (0 to 120), the map legs done, whether this leg ends on
	/// the prize, the pick game's result gauge (1 to 4) and the coins its pays multiply.
	/// </summary>
	public class BonusInfo
	{
		public bool IsJackpot;
		public int ChoiceResult;
		public long SeedCoin;
		public int GaugeCount;
		public int MapCount;
	}
}
