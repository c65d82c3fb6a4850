/*
 * Auto-closing popup that shows the coins won in free spins, formatted with commas.
 */
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.Popup;
using System;

namespace Caltador.Popup
{
	public class FreeSpinsResultPopup : AutoClosePopup
	{
		[SerializeField]
		private Text m_CoinsText;
        
		public void Reset(ulong coins, float autoCloseDelay, Action<AutoClosePopup.CloseType> onCloseCallback = null)
		{
			Init (autoCloseDelay, onCloseCallback);
			m_CoinsText.text = StringUtil.ToComma (coins.ToString ());
		}

	}
}
