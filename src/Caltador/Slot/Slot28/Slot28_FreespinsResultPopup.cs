/*
 * Shows the free-spins total and the buttons that follow it. Init fills in the amount, chooses
 * which buttons appear and sizes the font, then the coroutine animates the amount and the
 * congratulations group. All buttons stay disabled and Close is ignored until that 1 s sequence
 * ends. Close fades the congratulations group out before handing over to the base popup.
 */
using System.Collections;
using JALNEDOR.Popup;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Slot.Slot28
{
	internal class Slot28_FreespinsResultPopup : AutoClosePopup
	{
		[Header("Congratulations")]
		[SerializeField]
		private CanvasGroup m_Cong;

		[SerializeField]
		private Text m_CoinsText;

		[Header("Button")]
		[SerializeField]
		private GameObject m_Share;

		[SerializeField]
		private GameObject m_Collect;

		[SerializeField]
		private GameObject m_OK;

		private bool m_IsClose;

		private ulong m_coins;

		/// <summary>
		/// With zero coins and zero bet this shows OK instead of Collect, and Share for non-guests
		/// because 0 &gt;= 0.
		/// </summary>
		public override void Init(float autoCloseDelay, System.Action<CloseType> onCloseCallback)
		{
			Init(0uL, 0uL, autoCloseDelay, onCloseCallback);
		}

		public void Init(ulong coins, ulong totalBet, float autoCloseDelay, System.Action<CloseType> onCloseCallback = null)
		{
			base.Init(autoCloseDelay, onCloseCallback);
			m_CoinsText.text = StringUtil.ToComma(coins.ToString());
			m_coins = coins;
			m_Share.GetComponent<Button>().interactable = false;
			m_Collect.GetComponent<Button>().interactable = false;
			m_OK.GetComponent<Button>().interactable = false;
			m_Share.gameObject.SetActive(coins >= totalBet && !Singleton<User>.Instance.isGuest);
			// Exactly one of Collect and OK is shown: Collect for any win, OK for a zero win.
			m_Collect.gameObject.SetActive(coins != 0);
			m_OK.gameObject.SetActive(!(coins != 0));
			m_Cong.alpha = 0f;
			// Longer amounts get smaller text: 999,999,999 keeps 18, 1,234,567,890 (ten digits)
			// drops to 16, and one trillion or more gets 12.
			if (coins < 1000000000)
			{
				m_CoinsText.fontSize = 18;
			}
			else if (coins < 10000000000)
			{
				m_CoinsText.fontSize = 16;
			}
			else if (coins < 100000000000)
			{
				m_CoinsText.fontSize = 15;
			}
			else if (coins < 1000000000000)
			{
				m_CoinsText.fontSize = 14;
			}
			else
			{
				m_CoinsText.fontSize = 12;
			}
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
				m_IsClose = true;
				StopAllCoroutines();
				// base.Close runs only when the 0.2 s fade completes, so the popup stays up until
				// then.
				m_Cong.DOFade(0f, 0.2f).OnComplete(base.Close);
			}
		}

		private IEnumerator AnimationCoroutine()
		{
			m_IsClose = true;
			m_Cong.alpha = 0f;
			m_CoinsText.transform.DOKill(true);
			m_CoinsText.transform.localScale = new Vector3(1f, 1f);
			// From() starts the text at 3x scale and shrinks it to its set 1x over 0.5 s.
			m_CoinsText.transform.DOScale(new Vector3(3f, 3f), 0.5f).SetEase(Ease.OutSine).From();
			m_CoinsText.DOFade(1f, 0.5f);
			yield return new WaitForSeconds(0.5f);
			m_Cong.DOFade(1f, 0.5f);
			yield return new WaitForSeconds(0.5f);
			m_IsClose = false;
			m_EnableSpaceKey = true;
			m_Share.GetComponent<Button>().interactable = true;
			m_Collect.GetComponent<Button>().interactable = true;
			m_OK.GetComponent<Button>().interactable = true;
		}
	}
}
