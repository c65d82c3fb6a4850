using System;
using JALNEDOR.Popup;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot27
{
	/// <summary>The coin bonus result: the coins won and how many times the total bet they are.</summary>
	public class Slot27_FreeSpinsResultPopup : AutoClosePopup
	{
		[SerializeField] private Text m_WinCoinText;
		[SerializeField] private Text m_BetMultipleText;

		public void Init(ulong winCoin, ulong totalBet, float autoCloseDelay, Action<CloseType> onCloseCallback = null)
		{
			base.Init(autoCloseDelay, onCloseCallback);
			m_WinCoinText.text = winCoin.ToString("#,#0");
			m_BetMultipleText.text = totalBet == 0 ? "" : "x" + (winCoin / totalBet).ToString("#,#0");
		}

		public void OnClickCollect()
		{
			Close();
		}
	}
}
