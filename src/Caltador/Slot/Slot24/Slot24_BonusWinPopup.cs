/*
 * Shows the pick game's coin prize. Init plays sounds, passes the auto-close delay and callback to
 * the base popup, scales the body in, picks the normal or jackpot headline and counts the coin
 * text up from zero. The player closes it with Collect, or the base auto close does. Either way,
 * Close scales the body out before the base close runs.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.Popup;
using Caltador.Lobby;

namespace Caltador.Slot.Slot24
{
	// xx: 2차 보너스에서 코인 획득시
	public class Slot24_BonusWinPopup : AutoClosePopup
	{
		[SerializeField] GameObject m_Body = null;
		[SerializeField] JALNEDOR.UI.AnimatedNumberCount m_BonusWinCoinsText = null;
		[SerializeField] Button m_BtnCollect = null;
		[SerializeField] GameObject[] m_TxtYouWin = null;
		public JALNEDOR.SFXAudioClipInfo popupSFX;
		public JALNEDOR.SFXAudioClipInfo bonusWinCoinSFX;
		bool m_IsClosing;

		void Awake()
		{
			m_BtnCollect.onClick.AddListener(OnClickCollect);
			m_Body.SetActive(false);
		}

		void OnDestroy()
		{
			m_BtnCollect.onClick.RemoveListener(OnClickCollect);
		}

		public void Init(long bonusWinCoins, bool isJackpot, float autoCloseDelay, Action<AutoClosePopup.CloseType> onCloseCallback = null)
		{
			GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(popupSFX.id, popupSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

			base.Init(autoCloseDelay, onCloseCallback);
			// Reset on every Init so a reused popup can close again.
			m_IsClosing = false;

			m_Body.transform.localScale = Vector3.zero;
			m_Body.SetActive (true);
			m_Body.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);

			// Exactly one headline is active: index 0 for a normal win and 1 for a jackpot.
			m_TxtYouWin[0].SetActive(isJackpot == false);
			m_TxtYouWin[1].SetActive(isJackpot == true);

			GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(bonusWinCoinSFX.id, bonusWinCoinSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
			// Setting zero without animation first makes the count always start from zero.
			m_BonusWinCoinsText.SetNumber(0L, false);
			m_BonusWinCoinsText.SetNumber(bonusWinCoins, true);
		}

		public void OnClickCollect()
		{
			CaltadorLobbySound.Instance.PlayButtonInfoSFX(0.5f);
			Close();
		}

		public override void Close()
		{
			// Only the first call after Init closes, so the auto close and a tap on Collect during
			// the scale-out close once. base.Close runs only after the scale-out finishes.
			if (m_IsClosing) return;
			m_IsClosing = true;
			m_Body.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack)
												.OnComplete
												(
													()=>
													{
														m_Body.SetActive(false);
														base.Close();
													}
												);
		}
	}
}
