using System;
using System.Collections;
using UnityEngine;

namespace Caltador.Slot.Slot27
{
	/// <summary>Shows the title for a few seconds on entering the slot, then closes and calls back.</summary>
	public class Slot27_IntroPopup : JALNEDOR.Popup.Popup
	{
		[SerializeField] private float m_ShowTime = 3f;
		private Action m_OnCloseCallback;

		public void Init(Action onCloseCallback)
		{
			base.Init();
			m_OnCloseCallback = onCloseCallback;
			StartCoroutine(CloseLater());
		}

		IEnumerator CloseLater()
		{
			yield return new WaitForSeconds(m_ShowTime);
			Close();
		}

		public override void Close()
		{
			StopAllCoroutines();
			base.Close();
			Action callback = m_OnCloseCallback;
			m_OnCloseCallback = null;
			if (callback != null) callback();
		}
	}
}
