using JALNEDOR.Slot;
using UnityEngine;

namespace Caltador.Slot.Slot27
{
	/// <summary>
	/// The slot's reel spin. Its coin symbols (ids 32768 up) show the total bet times their
	/// multiplier; a dim reel (a coin bonus cell that is not held) shows its symbols in the
	/// dimmed look (sub index 1).
	/// </summary>
	public class Slot27_VerticalSpin : Slot11_VerticalSpin
	{
		public ulong betCoin;
		private bool m_IsDim;

		public bool isDim
		{
			get { return m_IsDim; }
			set
			{
				m_IsDim = value;
				if (m_Reel != null) m_Reel.SetAllSymbolsState(SymbolState.NORMAL, true, value ? 1 : 0);
			}
		}

		private static readonly int[] COIN_MULTIPLES = { 1, 2, 3, 4, 5, 6, 7, 8, 13, 15, 20, 25 };

		public void UpdateBetSymbols()
		{
			if (m_Reel == null) return;
			for (int i = 0; i < m_Reel.SymbolListCount; i++)
			{
				Symbol symbol = m_Reel.GetSymbolIncludeExtraSymbols(i);
				// Coin ids are 32768 << n (an odd id is the same coin), n indexing COIN_MULTIPLES.
				int step = Mathf.RoundToInt(Mathf.Log((symbol.ID & ~1) / 32768f, 2f));
				if (symbol.ID < 32768 || step >= COIN_MULTIPLES.Length) continue;
				symbol.SendMessage("SetCoinValue", betCoin * (ulong)COIN_MULTIPLES[step], SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
