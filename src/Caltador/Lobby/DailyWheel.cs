/*
 * Spins a set of wheel transforms with DOTween so that each one lands on the segment the server
 * chose. Spin stores one callback and starts a tween for each configured wheel. Each tween fires
 * the picker's Spin trigger at start. On completion it fires End, runs the callback, then plays
 * the hit effect and the stop sound, so with several wheels the callback runs once per wheel.
 * OnInteractable and GetInteractable control the spin button and its effect.
 */
using System;
using JALNEDOR;
using JALNEDOR.Sound;
using DG.Tweening;
using Caltador.Model;
using UnityEngine;
using UnityEngine.UI;

namespace Caltador.Lobby
{
	[Serializable]
	public class DailyWheelInfo {
		public Transform trWheel;
		public bool isRightDir;
		public float duration;
	}

    public class DailyWheel : MonoBehaviour
	{
		[SerializeField] private DailyWheelInfo[] m_DailyWheelInfos;
		/// <summary>
		/// Shared by all wheels in a spin; a later Spin call replaces it, including for tweens that
		/// are still running.
		/// </summary>
		private Action m_OnSpinCallback;

		[SerializeField] private Animator m_Picker;
		[SerializeField] private Button m_btnSpin;

		[Header ("- FX")]
		[SerializeField] private Animator m_hitFX;
		[SerializeField] private GameObject m_btnSpinFX;
		[SerializeField] private ParticleSystem m_wheelFX;

		[Header ("- Sound")]
		[SerializeField] private SFXAudioClipInfo wheelStopSFX;

		public void SetActiveWheelFx(bool isOn) {
			m_wheelFX.gameObject.SetActive(isOn);
		}

        public void Spin(Caltador.Model.DailySpinInfo dailySpinInfo, Action onSpinCallback) {
			m_OnSpinCallback = onSpinCallback;
            foreach (DailyWheelInfo dailyWheelInfo in m_DailyWheelInfos) {
                WheelSpin(dailyWheelInfo, dailySpinInfo);
            }
        }

		private void WheelSpin(DailyWheelInfo dailyWheelInfo, Caltador.Model.DailySpinInfo dailySpinInfo) {
			try {
				float wheelDirection = 0;
				if (dailySpinInfo.dailySpinClaimInfo != null) {
					// Segments are 30 degrees apart and indices start at zero, so index 2 gives
					// 90. Right-turning wheels use outWheelIndex, negated, and left-turning wheels
					// use inWheelIndex. Without claim info the offset stays 0.
					wheelDirection = dailyWheelInfo.isRightDir ? - (dailySpinInfo.dailySpinClaimInfo.outWheelIndex + 1) * 30
					: (dailySpinInfo.dailySpinClaimInfo.inWheelIndex + 1) * 30;
				}

				// The wheel is set back to zero rotation with a zero-length tween, so the relative
				// rotation added below is measured from zero.
				dailyWheelInfo.trWheel.DOLocalRotate(Vector3.zero, 0f);
				// Four full turns are added to the offset and the sign follows the direction. For
				// a right wheel with outWheelIndex 2, wheelDirection is -90, so value is -1 × (-90
				// + 1440) = -1350; for a left wheel with inWheelIndex 2 it is 1530.
				float value = (dailyWheelInfo.isRightDir ? -1 : 1) 
				* (wheelDirection + (360 * 4f));
				dailyWheelInfo.trWheel.DOLocalRotate(new Vector3(0f, 0f, value), dailyWheelInfo.duration, RotateMode.LocalAxisAdd)
					.OnStart(() => m_Picker.SetTrigger("Spin"))
					.OnComplete(() => {
						m_Picker.SetTrigger("End");
						m_OnSpinCallback();

						m_hitFX.SetTrigger("Effect");
						GameObjectSingleton<SoundManager>.Instance.PlayFX(wheelStopSFX.id,
										wheelStopSFX.audioClip, 1.0f, 1, 0.0f, 0.0f, 0.0f, 
										false, 0.3f);
					});
			}
			catch (Exception) {
				m_OnSpinCallback();
			}
		}

		public void OnInteractable(bool isOn) {
			m_btnSpin.interactable = isOn;
			if (m_btnSpinFX != null) {
				m_btnSpinFX.SetActive(isOn);
			}
		}

		public bool GetInteractable()
		{
			return m_btnSpin.interactable;
		}
	}
}
