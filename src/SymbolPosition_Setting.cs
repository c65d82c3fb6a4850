/*
 * Places symbols on the reels from a flat list laid out row by row. symbolNumList[j * x + i] holds
 * the symbol for reel i in row j, so the list needs at least x * y entries.
 */
using System.Collections.Generic;
using UnityEngine;
using JALNEDOR.Slot;

public class SymbolPosition_Setting : MonoBehaviour
{
	public int x;
	public int y;
	public SlotMachine m_Slot;

	public List<int> symbolNumList = new List<int>();

	public void SetSymbolPositionSetting()
	{
		for (int i = 0; i < x; i++)
		{
			for (int j = 0; j < y; j++)
			{
				// Rows are read in reverse, so reel position 0 takes list row y-1; with x=5 and
				// y=3, reel 2 at position 0 reads index 2*5+2 = 12.
				var symbol = m_Slot.reelController.GetReel(i).SetSymbol(j, GetSymbolId(i, y - j - 1));
				symbol.transform.SetAsFirstSibling();
			}
		}
	}

	private int GetSymbolId(int i, int j)
	{
		int index = j * x + i;
		return symbolNumList[index];
	}

}
