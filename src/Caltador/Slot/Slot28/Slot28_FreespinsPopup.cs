/*
 * Shows the free-spins start popup in one of two looks, normal or extra, picked by the flag given
 * to Init. Init sets the background and the start button, then runs a one-second intro coroutine.
 * While that second runs, m_IsClose is held true, so Close ignores calls. Afterwards the normal
 * look enables the space key and the start button, while the extra look shows no button at all.
 */
using System;
using System.Collections;
using JALNEDOR.Popup;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot28
{
	public class Slot28_FreespinsPopup : AutoClosePopup
	{
		[SerializeField]
		private GameObject m_BGFree;

		[SerializeField]
		private GameObject m_BGFreeExtra;

		[SerializeField]
		private Transform m_StartButton;

		private bool m_IsClose;

		private bool IsExtra;

		public override void Init(float autoCloseDelay, Action<AutoClosePopup.CloseType> onCloseCallback)
		{
			Init(false, autoCloseDelay, onCloseCallback);
		}

		public void Init(bool IsExtra, float autoCloseDelay, Action<AutoClosePopup.CloseType> onCloseCallback)
		{
			base.Init(autoCloseDelay, onCloseCallback);
			this.IsExtra = IsExtra;
			m_BGFree.gameObject.SetActive(!IsExtra);
			m_BGFreeExtra.gameObject.SetActive(IsExtra);
			m_StartButton.gameObject.SetActive(!IsExtra);
			// Even in the normal look the button stays disabled until the intro coroutine has
			// waited its one second.
			m_StartButton.GetComponent<Button>().interactable = false;
			StartCoroutine(AnimationCoroutine());
		}

		private void OnDisable()
		{
			m_BGFree.gameObject.SetActive(false);
			m_BGFreeExtra.gameObject.SetActive(false);
		}

		public override void onSpaceInput()
		{
			Close();
		}

		public override void Close()
		{
			// Stays true after the first close until the next Init's intro completes, so
			// base.Close runs once per opening.
			if (!m_IsClose)
			{
				m_IsClose = true;
				StopAllCoroutines();
				m_StartButton.gameObject.SetActive(false);
				m_StartButton.GetComponent<Button>().interactable = false;
				base.Close();
			}
		}

		private IEnumerator AnimationCoroutine()
		{
			GameObject bgTmp = IsExtra ? m_BGFreeExtra : m_BGFree;
			m_StartButton.gameObject.SetActive(false);
			m_IsClose = true;
			bgTmp.gameObject.SetActive(true);
			if (!IsExtra)
			{
				m_StartButton.gameObject.SetActive(true);
			}
			yield return new WaitForSeconds(1f);
			m_IsClose = false;
			if (!IsExtra)
			{
				m_EnableSpaceKey = true;
				m_StartButton.GetComponent<Button>().interactable = true;
			}
		}
	}
}
