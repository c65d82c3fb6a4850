using System;
using JALNEDOR.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot27
{
	/// <summary>
	/// A won jackpot: JACKPOT_STATE is its index in progs (0 grand, 1 major, 2 minor, 3 mini) and
	/// picks the title shown with the coins.
	/// </summary>
	public class Slot27_JackpotPopup : AutoClosePopup
	{
		[SerializeField] private GameObject[] m_Titles;
		[SerializeField] private Text m_WinCoinText;

		public int JACKPOT_STATE;

		public void Init(ulong winCoin, float autoCloseDelay, Action<CloseType> onCloseCallback = null)
		{
			base.Init(autoCloseDelay, onCloseCallback);
			for (int i = 0; i < m_Titles.Length; i++)
				m_Titles[i].SetActive(i == JACKPOT_STATE);
			m_WinCoinText.text = winCoin.ToString("#,#0");
		}

		public void OnClickCollect()
		{
			Close();
		}
	}
}
