/*
 * Shows the jackpot win popup with one of four backgrounds and the won amount. Init picks the
 * background by type, sizes the font by amount and shows Share to signed-in users or Collect to
 * guests. The coroutine then animates the amount and fades in the buttons group. Until that 1 s
 * sequence ends, Close is ignored and the buttons are disabled.
 */
using System;
using System.Collections;
using JALNEDOR.Popup;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot28
{
	public class Slot28_JackpotPopup : AutoClosePopup
	{
		[Header("Jackpot")]
		[SerializeField]
		private Image m_BGGrand;

		[SerializeField]
		private Image m_BGMega;

		[SerializeField]
		private Image m_BGMajor;

		[SerializeField]
		private Image m_BGMinor;

		[SerializeField]
		private Text m_TextCoins;

		[Header("Button")]
		[SerializeField]
		private CanvasGroup m_Buttons;

		[SerializeField]
		private GameObject m_Share;

		[SerializeField]
		private GameObject m_Collect;

		private bool m_IsClose;

		private ulong m_coins;

		/// <summary>
		/// The parameterless form shows the Minor background with zero coins.
		/// </summary>
		public override void Init(float autoCloseDelay, Action<AutoClosePopup.CloseType> onCloseCallback)
		{
			Init(Slot28.JACKPOT_TYPE.MINOR, 0uL, autoCloseDelay, onCloseCallback);
		}

		public void Init(Slot28.JACKPOT_TYPE type, ulong coins, float autoCloseDelay, Action<AutoClosePopup.CloseType> onCloseCallback)
		{
			bool flag = true;
			base.Init(autoCloseDelay, onCloseCallback);
			m_TextCoins.text = StringUtil.ToComma(coins.ToString());
			// These steps sit one digit above the free-spins result popup's: 9,999,999,999 keeps
			// 18, 10,000,000,000 gets 16, and one trillion or more gets 14.
			if (coins < 10000000000)
			{
				m_TextCoins.fontSize = 18;
			}
			else if (coins < 100000000000)
			{
				m_TextCoins.fontSize = 16;
			}
			else if (coins < 1000000000000)
			{
				m_TextCoins.fontSize = 15;
			}
			else
			{
				m_TextCoins.fontSize = 14;
			}
			m_coins = coins;
			m_BGGrand.gameObject.SetActive(type == Slot28.JACKPOT_TYPE.GRAND);
			m_BGMega.gameObject.SetActive(type == Slot28.JACKPOT_TYPE.MEGA);
			m_BGMajor.gameObject.SetActive(type == Slot28.JACKPOT_TYPE.MAJOR);
			m_BGMinor.gameObject.SetActive(type == Slot28.JACKPOT_TYPE.MINOR);
			m_Buttons.alpha = 0f;
			m_Share.GetComponent<Button>().interactable = false;
			m_Collect.GetComponent<Button>().interactable = false;
			// Comparing isGuest with a true flag makes Collect visible exactly when Share is
			// hidden.
			m_Share.gameObject.SetActive(!Singleton<User>.Instance.isGuest);
			m_Collect.gameObject.SetActive(Singleton<User>.Instance.isGuest == flag);
			StartCoroutine(AnimationCoroutine());
		}

		public override void onSpaceInput()
		{
			Share();
		}

		public void Share()
		{
		}

		public override void Close()
		{
			if (!m_IsClose)
			{
				// Unlike the free-spins result popup, this closes at once with no fade and then
				// hides the buttons group.
				base.Close();
				m_IsClose = true;
				m_Buttons.alpha = 0f;
				StopAllCoroutines();
			}
		}

		private IEnumerator AnimationCoroutine()
		{
			m_IsClose = true;
			m_Buttons.alpha = 0f;
			m_TextCoins.transform.DOKill(true);
			m_TextCoins.transform.localScale = new Vector3(1f, 1f);
			m_TextCoins.transform.DOScale(new Vector3(3f, 3f), 0.5f).SetEase(Ease.OutSine).From();
			m_TextCoins.DOFade(1f, 0.5f);
			yield return new WaitForSeconds(0.5f);
			m_Buttons.DOFade(1f, 0.5f);
			yield return new WaitForSeconds(0.5f);
			m_IsClose = false;
			m_EnableSpaceKey = true;
			m_Share.GetComponent<Button>().interactable = true;
			m_Collect.GetComponent<Button>().interactable = true;
		}
	}
}
