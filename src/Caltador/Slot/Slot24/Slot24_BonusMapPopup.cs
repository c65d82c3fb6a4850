/*
 * Shows bonus map progress, with the markers and connecting ways below MapCount completed. Init
 * resets everything, scales the body in and picks a mode by whether a close callback is given.
 * With a callback, PopupCoroutine animates the newest leg and closes the popup after five seconds.
 * Without one, SetContents draws the current position statically and the player can close at once.
 * m_CanClose guards both the close button and the auto close so only one of them closes the popup.
 * Close calls the callback after the scale-out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JALNEDOR.Popup;
using Caltador.Lobby;

namespace Caltador.Slot.Slot24
{
	// xx: 2차 보너스 진행 상황이 표시되는 Info 팝업
	public class Slot24_BonusMapPopup : JALNEDOR.Popup.Popup
	{
		[SerializeField] GameObject m_Body = null;
		[SerializeField] Slot24_BonusMapMarker[] m_Markers = null;
		[SerializeField] Image[] m_Ways = null;
		[SerializeField] Button m_BtnClose = null;

		public JALNEDOR.SFXAudioClipInfo bonusMapOpenSFX;
		public JALNEDOR.SFXAudioClipInfo bonusMapCloseSFX;
		public JALNEDOR.SFXAudioClipInfo checkOutSFX;
		public JALNEDOR.SFXAudioClipInfo checkInSFX;

		System.Action m_OnCloseCallback;
		/// <summary>
		/// True only while closing is allowed; whichever close path runs first clears it.
		/// </summary>
		bool m_CanClose = false;

		BonusInfo m_BonusInfo = new BonusInfo();

		void Awake()
		{
			GetComponent<RectTransform>().Fit();
			m_BtnClose.image.rectTransform.Fit();

			m_BtnClose.onClick.AddListener(OnClickClose);
			m_Body.SetActive(false);
		}

		void OnDestroy()
		{
			m_BtnClose.onClick.RemoveListener(OnClickClose);
		}

		public void Init(BonusInfo bonusInfo, Action onCloseCallback = null)
		{
			m_BonusInfo = bonusInfo;

			ResetContents();
			// Starts at zero scale so the OutBack tween grows it in.
			m_Body.transform.localScale = Vector3.zero;
			m_Body.SetActive(true);
			m_Body.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);

			GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(bonusMapOpenSFX.id, bonusMapOpenSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

			if (onCloseCallback != null)
			{
				m_CanClose = false;
				m_OnCloseCallback = onCloseCallback;
				StartCoroutine(PopupCoroutine());
			}
			else
			{
				m_CanClose = true;
				m_OnCloseCallback = null;
				StartCoroutine(SetContents());
			}
		}

		IEnumerator PopupCoroutine()
		{
			// The whole leg animation finishes before closing is allowed.
			yield return StartCoroutine(SetContents(true));

			m_CanClose = true;
			yield return new WaitForSeconds(5f);
			// A tap on Close during the five seconds has already cleared the flag, so the auto
			// close stops here.
			if (m_CanClose == false)
				yield break;
			m_CanClose = false;
			GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(bonusMapCloseSFX.id, bonusMapCloseSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
			Close();
		}

		void ResetContents()
		{
			foreach (Slot24_BonusMapMarker marker in m_Markers)
			{
				marker.SetState(MarkerState.Normal);
				marker.SetActivePin(false);
			}

			foreach (Image imgWay in m_Ways)
			{
				imgWay.gameObject.SetActive(false);
				imgWay.fillAmount = 0f;
			}
		}

		IEnumerator SetContents(bool anim = false)
		{
			// completed marker
			for (int i = 0; i < m_BonusInfo.MapCount; i++)
			{
				m_Markers[i].SetState(MarkerState.Completed);
			}

			// way
			for (int i = 0; i < m_BonusInfo.MapCount; i++)
			{
				m_Ways[i].gameObject.SetActive(true);
			 	m_Ways[i].fillAmount = 1f;
			}

			// current pos 애니메이션
			if (anim == true)
			{
				// Animated path: the way into stop MapCount fills over two seconds while the pin
				// sits on that stop. The stop then bursts, loses the pin and turns completed.
				m_Ways[m_BonusInfo.MapCount].gameObject.SetActive(true);
				m_Ways[m_BonusInfo.MapCount].fillAmount = 0f;
				m_Ways[m_BonusInfo.MapCount].DOFillAmount(1f, 2f);

				m_Markers[m_BonusInfo.MapCount].SetActivePin(true);
				m_Markers[m_BonusInfo.MapCount].SetState(MarkerState.Normal);

				yield return new WaitForSeconds(2f);

				m_Markers[m_BonusInfo.MapCount].PlayBurstFx();
				GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(checkOutSFX.id, checkOutSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);

				yield return new WaitForSeconds(0.25f);
				m_Markers[m_BonusInfo.MapCount].SetActivePin(false);
				m_Markers[m_BonusInfo.MapCount].SetState(MarkerState.Completed, true);

				// get prize이면 다음 마커 없음
				if (m_BonusInfo.IsJackpot == false)
				{
					yield return new WaitForSeconds(1f);
					// After one more second the pin and the Here animation move to the next stop.
					m_Markers[m_BonusInfo.MapCount + 1].SetActivePin(true, true);
					m_Markers[m_BonusInfo.MapCount + 1].SetState(MarkerState.Here, true);
					GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(checkInSFX.id, checkInSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
				}
			}
			else
			{
				// Static path: stop MapCount is drawn completed too, and the way beyond it shows
				// the gauge share. For example, MapCount 2 with gauge 30 gives stops 0 to 2
				// completed, ways 0 to 2 full, way 3 at 0.25 and the pin on stop 3.
				m_Ways[m_BonusInfo.MapCount].gameObject.SetActive(true);
				m_Ways[m_BonusInfo.MapCount].fillAmount = 1f;
				m_Markers[m_BonusInfo.MapCount].SetState(MarkerState.Completed);

				m_Ways[m_BonusInfo.MapCount+1].gameObject.SetActive(true);
				// GaugeCount is an int, but dividing by the float 120f keeps the fraction.
				m_Ways[m_BonusInfo.MapCount+1].fillAmount = m_BonusInfo.GaugeCount / 120f;

				m_Markers[m_BonusInfo.MapCount+1].SetActivePin(true);
				m_Markers[m_BonusInfo.MapCount+1].SetState(MarkerState.Here);
			}
		}

		public void OnClickClose()
		{
			if ( m_CanClose == true)
			{
				m_CanClose = false;
				GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(bonusMapCloseSFX.id, bonusMapCloseSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
				Close();
			}
		}

		public override void Close()
		{
			// The body is deactivated and the callback runs only after the 0.5 s scale-out.
			m_Body.transform.DOScale(0f, 0.5f).SetEase(Ease.InBack)
											.OnComplete
											(
												()=>
												{
													m_Body.SetActive(false);
													base.Close();

													if (m_OnCloseCallback != null)
														m_OnCloseCallback();
												}
											);
		}
	}
}
