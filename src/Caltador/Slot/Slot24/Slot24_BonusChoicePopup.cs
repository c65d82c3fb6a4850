/*
 * Shows the pick game after the map. Init picks the jackpot or normal background and fades it in.
 * PopupCoroutine plays the intro for three seconds, starts the bonus music, runs the choice panel
 * and waits for its close callback. Close then fades the same background out and, once the fade
 * ends, closes the popup and calls the caller's callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using JALNEDOR.Popup;
using Caltador.Lobby;

namespace Caltador.Slot.Slot24
{
	// xx: 2차 보너스 - 1차 메인 보너스 끝난 후 뜨는 팝업
	public class Slot24_BonusChoicePopup : JALNEDOR.Popup.Popup
	{
		/// <summary>
		/// Index 0 is the normal background and 1 the jackpot one; Close picks the index by the
		/// same IsJackpot test.
		/// </summary>
		[SerializeField] CanvasGroup[] m_Bg = null;
		[SerializeField] GameObject m_IntroPanel = null;
		[SerializeField] Slot24_BonusChoicePanel m_ChoicePanel = null;
		public AudioClip bonusBGM;
		public JALNEDOR.SFXAudioClipInfo popupSFX;
	
		// Bonus Info
		System.Action m_OnCloseCallback;
		BonusInfo m_BonusInfo = new BonusInfo();

		public void Init(BonusInfo bonusInfo, Action onCloseCallback)
		{
			m_BonusInfo = bonusInfo;
			// Stops any coroutine left from an earlier Init so only one intro sequence runs.
			StopAllCoroutines();
			m_OnCloseCallback = onCloseCallback;

			if (m_BonusInfo.IsJackpot == true)
			{
				m_Bg[0].gameObject.SetActive(false);
				m_Bg[1].alpha = 0f;
				m_Bg[1].gameObject.SetActive(true);
				m_Bg[1].DOFade(1f, 0.5f);
			}
			else
			{
				m_Bg[0].alpha = 0f;
				m_Bg[0].gameObject.SetActive(true);
				m_Bg[0].DOFade(1f, 0.5f);
				m_Bg[1].gameObject.SetActive(false);
			}

			StartCoroutine(PopupCoroutine());
		}

		IEnumerator PopupCoroutine()
		{
			// Intro
			m_IntroPanel.SetActive(true);
			GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(popupSFX.id, popupSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

			yield return new WaitForSeconds(3f);
			m_IntroPanel.SetActive(false);
			GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayBGM(bonusBGM, 1f, 0f, 0f, 0f, false, 0.3f);

			// Play Choice
			bool isDone = false;
			m_ChoicePanel.gameObject.SetActive(true);
			m_ChoicePanel.Init(m_BonusInfo.ChoiceResult, m_BonusInfo.SeedCoin, 
				() => {
					isDone = true;
				}
			);

			// Polls once per frame. The panel sets isDone as its own fade-out starts, so this fade
			// overlaps the panel's.
			while(isDone == false) { yield return null; }

			Close();
		}

		public override void Close()
		{
			this.m_Bg[m_BonusInfo.IsJackpot == true? 1:0].DOFade(0f, 0.5f)
												.OnComplete
												(
													()=>
													{
														base.Close();
														
														if (m_OnCloseCallback != null)
														{
															m_OnCloseCallback();
														}
													}
												);
		}
	}
}
