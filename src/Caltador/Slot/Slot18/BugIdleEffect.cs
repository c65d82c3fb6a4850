/*
 * Polls every frame and, while the reel is not spinning and neither auto spin nor free spin is on,
 * waits f_Time seconds and plays the particle effect.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Caltador.Slot.Slot18
{
	public class BugIdleEffect : MonoBehaviour
	{
		[SerializeField]
		Slot18 m_slot;
		[SerializeField]
		ParticleSystem m_Particle;
		[SerializeField]
		float f_Time = 8f;


		void Start()
		{
			StartCoroutine(UpdateCoroutine());
		}


		IEnumerator UpdateCoroutine()
		{
			while (true)
			{

				if (!m_slot.reelController.IsSpin() && !m_slot.model.activateAutoSpin.Value && !m_slot.isFreeSpin)
				{
					yield return new WaitForSeconds(f_Time);

					// Rechecked after the wait, so a spin started during it skips the effect.
					if (!m_slot.reelController.IsSpin() && !m_slot.model.activateAutoSpin.Value && !m_slot.isFreeSpin)
					{
						m_Particle.Play();
					}
				}

				yield return null;
			}

		}

	}

}
