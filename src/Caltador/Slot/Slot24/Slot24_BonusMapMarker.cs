/*
 * One stop on the bonus map. SetState switches between the normal, completed and current-position
 * visuals and can trigger their animations; SetActivePin shows or hides the pin. A marker flagged
 * empty ignores both calls.
 */
using UnityEngine;
using DG.Tweening;

namespace Caltador.Slot.Slot24
{
	// xx: map 의 표시등
	public class Slot24_BonusMapMarker : MonoBehaviour
	{
		[SerializeField] GameObject m_Normal = null;
		[SerializeField] Animator m_Completed = null;
		[SerializeField] Animator m_Here = null;
		[SerializeField] Animator m_Pin = null;
		[SerializeField] Animator m_BurstFx = null;

		MarkerState m_State;

		[SerializeField] bool m_IsEmpty;

		public void SetState(MarkerState newState, bool anim = false)
		{
			// Returns before m_State is stored, so an empty marker's GetState never changes.
			if (m_IsEmpty == true)
				return;

			m_State = newState;

			switch (newState)
			{
				case MarkerState.Normal:
					m_Normal.SetActive(true);
					m_Completed.gameObject.SetActive(false);
					m_Here.gameObject.SetActive(false);
					break;
				case MarkerState.Completed:
					m_Normal.SetActive(false);
					m_Completed.gameObject.SetActive(true);
					if (anim)
						m_Completed.SetTrigger("Play");
					m_Here.gameObject.SetActive(false);
					break;
				// Here keeps the normal visual active alongside the current-position one.
				case MarkerState.Here:
					m_Normal.SetActive(true);
					m_Completed.gameObject.SetActive(false);
					m_Here.gameObject.SetActive(true);
					if (anim)
						m_Here.SetTrigger("Play");
					break;
			}
		}

		public MarkerState GetState() { return m_State; }

		public void SetActivePin(bool isOn, bool anim = false)
		{
			if (m_IsEmpty == true)
				return;

			m_Pin.gameObject.SetActive(isOn);
			if (anim == true)
			{
				m_Pin.SetTrigger("Play");
			}
		}

		public void PlayBurstFx()
		{
			// Unlike the other calls, this ignores m_IsEmpty and only checks that a burst animator
			// is assigned.
			if( m_BurstFx != null )
			{
				m_BurstFx.SetTrigger( "Play" );
			}
		}
	}
}
