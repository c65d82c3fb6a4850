using UnityEngine;

namespace Caltador.Slot.Slot17
{
	/// <summary>
	/// 스파인 애니메이션에서 설정한 트리거 이름으로 받아서 실행
	/// </summary>
	public class Slot17_SymbolAnimatorTrigger : MonoBehaviour
    {
        Spine.Unity.SkeletonAnimation m_Skel = null;
        /// <summary>
        /// When true, m_HideFX must be assigned; StickyHideEndEvent plays it without a null check.
        /// </summary>
        public bool useHideFX;

		/// <summary>
		/// Sticky Symbol가 사라질 때 사용하는 파티클
		/// </summary>
		[ConditionalField("useHideFX", true)]
		[SerializeField]
		ParticleSystem m_HideFX = null;

		void Awake()
        {
            m_Skel = GetComponent<Spine.Unity.SkeletonAnimation>();
        }

		//이벤트가 없을 경우
		public void NoneEvent()
		{
			// Stopping the hide particles here keeps them from carrying over into a state that has
			// no event.
			if (m_HideFX != null)
			{
				m_HideFX.Stop();
			}
		}

		/// <summary>
		/// Move-start and hide-start play the same one-shot move animation; they differ only in
		/// what their end event does.
		/// </summary>
		public void StickyMoveStartEvent()
		{
			m_Skel.state.SetAnimation(0, "06_Free_Move", false);
		}

		public void StickyMoveEndEvent()
		{
			m_Skel.state.SetAnimation(0, "05_Free_Idle", true);
		}

		public void StickyHideStartEvent()
		{			
            m_Skel.state.SetAnimation(0, "06_Free_Move", false);
		}

		public void StickyHideEndEvent()
		{
			// The end animation is not looped, so the symbol stays on its last frame.
			m_Skel.state.SetAnimation(0, "12_Free_End", false);
            m_HideFX.Play();
		}
    }
}
