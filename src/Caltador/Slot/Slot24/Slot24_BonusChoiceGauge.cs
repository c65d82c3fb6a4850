/*
 * One multiplier row in the pick game. Refresh hides every pip and zeroes the coin text, SetGauge
 * lights pips from the first one, and SetWinCoin counts the prize up.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot24
{
	// xx: BonusChoicePopup - 슬롯 결과 게이지
	public class Slot24_BonusChoiceGauge : MonoBehaviour
	{
		[SerializeField] Image[] m_Gauges = null;
		[SerializeField] JALNEDOR.UI.AnimatedNumberCount m_TxtWinCoins = null;

		public void Refresh()
		{
			foreach (Image img in m_Gauges)
			{
				img.gameObject.SetActive(false);
			}

			m_TxtWinCoins.SetNumber(0L, false);
		}

		public void SetGauge(int count)
		{
			// This only turns pips on, so a smaller count leaves extra pips lit until Refresh
			// runs. A count above the array length throws an IndexOutOfRangeException.
			for (int i = 0; i < count; i++)
			{
				m_Gauges[i].gameObject.SetActive(true);
			}
		}

		public void SetWinCoin(long winCoins)
		{
			m_TxtWinCoins.SetNumber(winCoins, true);
		}
	}
}
