using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;
using Caltador.Lobby;

namespace Caltador.Slot.Slot24
{
	public class Slot24_BonusHUD : MonoBehaviour
	{
		// popup
		const string POPUP_BONUSMAP = "Slot24_BonusMapPopup";

		[SerializeField] GameObject m_Body;

		[SerializeField] SkeletonGraphic m_SkelCompass = null;
		[SerializeField] GameObject m_CompassFx = null;

		[SerializeField] Button m_BtnCompass = null;
		[SerializeField] Button m_BtnInfo = null;

		[SerializeField] Slider m_GaugeBar = null;
		[SerializeField] ParticleSystem[] m_GaugeFX = null;

		public JALNEDOR.SFXAudioClipInfo compassBurstSFX;

		/// <summary>
		/// Gauge value that means full; the map popup divides by the literal 120, so both must
		/// change together.
		/// </summary>
		[SerializeField] int m_MaxCount = 120;
		[SerializeField] int m_GaugeValue;

		// info
		BonusInfo m_BonusInfo = new BonusInfo();

		void Awake()
		{
			m_BtnCompass.onClick.AddListener(OnClickInfo);
			m_BtnInfo.onClick.AddListener(OnClickInfo);

			m_Body.SetActive(false);
		}

		void OnDestroy()
		{
			m_BtnCompass.onClick.RemoveListener(OnClickInfo);
			m_BtnInfo.onClick.RemoveListener(OnClickInfo);
		}

		public void Init(int gaugeValue = 0)
		{
			m_GaugeValue = gaugeValue;
			FillGauge(gaugeValue, false);
		}

		void SetLayout()
		{
		}

		public void PlayCompassFX(int bnsCount)
		{
			// Restarting by name cancels a burst still in progress, so only the latest bonus count
			// plays.
			StopCoroutine("CompassFXCoroutine");
			StartCoroutine("CompassFXCoroutine", bnsCount);
		}

		IEnumerator CompassFXCoroutine(int bnsCount)
		{
			yield return new WaitForSeconds(1f);
			m_CompassFx.SetActive(true);
			GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(compassBurstSFX.id, compassBurstSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
			yield return new WaitForSeconds(1f);
			m_CompassFx.SetActive(false);

			// A count above 10 plays a second burst.
			if (bnsCount > 10)
			{
				m_CompassFx.SetActive(true);
				GameObjectSingleton<JALNEDOR.Sound.SoundManager>.Instance.PlayFX(compassBurstSFX.id, compassBurstSFX.audioClip, 1f, 1, 0f, 0f, 0f, false, 0.3f);
				yield return new WaitForSeconds(1f);
				m_CompassFx.SetActive(false);
			}
		}

		public void Open()
		{
			m_Body.SetActive(true);
		}

		public void Close()
		{
			m_Body.SetActive(false);
		}

		public void SetInteractableButton(bool isOn)
		{
			m_BtnCompass.interactable = isOn;
			m_BtnInfo.interactable = isOn;
		}

		public void UpdateBonusInfo(BonusInfo bonusInfo, bool playFX = true)
		{
			m_BonusInfo = bonusInfo;
			FillGauge(m_BonusInfo.GaugeCount, playFX);
		}
		
		public void FillGauge(int gaugeValue, bool playFX = true)
		{
			// 값이 줄었을 때에는 무조건 게이지만 채운다.
			if( gaugeValue < m_GaugeValue )
			{
				playFX = false;
			}	

			m_GaugeValue = gaugeValue;

			float val = (float)m_GaugeValue / (float)m_MaxCount;

			if (playFX == true)
			{
				m_SkelCompass.AnimationState.SetAnimation(0, "stop", false);

				// Lights the particle effects in fifths of the bar: val 0.5 gives fxIdx 2, so
				// effects 0-2 play. Clamped to 4 because val 1.0 would give 5.
				int fxIdx = (int)(val * 5f);
				if (fxIdx > 4)
				{
					fxIdx = 4;
				}

				for (int i = 0; i <= fxIdx; i++)
				{
					m_GaugeFX[i].Play();
				}

				// The bar is drawn 0.07 ahead of the real ratio, but a value just under full is
				// held at 0.99 so it never looks complete early; for example 115/120 (about 0.958)
				// shows 0.99.
				m_GaugeBar.DOValue(val > 0.92f && val < 1f? 0.99f : val+0.07f, 1f).SetDelay(0.2f);
			}
			else
			{
				m_GaugeBar.DOValue(val > 0.92f && val < 1f? 0.99f : val+0.07f, 0f);
			}
		}

		void OnClickInfo()
		{
			GameObjectSingleton<JALNEDOR.Popup.PopupManager>.Instance.OpenCachedPopup<Slot24_BonusMapPopup>(
				POPUP_BONUSMAP
				, 
				(popup) => {
					popup.Init(m_BonusInfo);
				}
			);
		}
	}
}
