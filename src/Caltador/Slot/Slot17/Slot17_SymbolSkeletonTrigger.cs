using System.Collections;
using Spine.Unity;
using UnityEngine;

namespace Caltador.Slot.Slot17
{
	/// <summary>
	/// 각 심볼에 대한 SkeletonAnimation을 초기화하는 스크립트
	/// </summary>
	public class Slot17_SymbolSkeletonTrigger : MonoBehaviour
    {
        Spine.Unity.ISkeletonComponent[] m_SkeletonComponents;
        Spine.Unity.SkeletonAnimation[] m_SkeletonAnims;
        
        // 해당 심볼의 리셋 기능 사용 여부
        public bool isReset = false;
        // 해당 심볼의 색 조정 기능 사용 여부
        public bool isColor = false;
        
        [HideInInspector]
        public Color skeletonColor = Color.white;

		private void Awake()
		{
            // 심볼의 리셋 작업이 필요한 경우
            if(isReset)
            {
				// Children are collected once in Awake, so skeletons added later are not reset.
				m_SkeletonAnims = GetComponentsInChildren<Spine.Unity.SkeletonAnimation>();
			}
            // 심볼의 색 조정 작업이 필요한 경우
            if (isColor)
            {
				// isReset and isColor are read only in Awake for the lookups; turning either on
				// later leaves its array null.
				m_SkeletonComponents = GetComponentsInChildren<Spine.Unity.ISkeletonComponent>(); 
			}
		}

		private void OnEnable()
		{
            // 심볼의 리셋 작업이 필요한 경우
            if(isReset)
            {
				InitSkelAnim();
			}
            // 심볼의 색 조정 작업이 필요한 경우
            if (isColor)
			{
				StartCoroutine(ColorApplyCoroutine()); 
			}
		}

		private void OnDisable()
		{
            // 심볼의 색 조정 작업에 사용된 코루틴이 활성화 중일 경우
            if(isColor)
            {
				// Coroutines do not survive disabling anyway; stopping them explicitly matches the
				// restart in OnEnable.
				StopAllCoroutines(); 
			}
		}

        // 스켈레톤 초기화용 메소드
        void InitSkelAnim()
        {
            foreach (var skelAnim in m_SkeletonAnims)
            {
                // Rebuilding and clearing state on each enable stops a pooled symbol from resuming
                // its previous animation.
                skelAnim.Initialize(true);
                skelAnim.ClearState();
            }
        }

        // 스켈레톤에 대한 색변경 코루틴
        IEnumerator ColorApplyCoroutine()
        {
            // The colour is set again every frame, so other code that changes skeleton colour is
            // overwritten while this runs.
            while (true)
            {
                ColorApplySettings();
                yield return null;
            }
        }
        // 스켈레톤에 대한 색변경 작업 메소드
        void ColorApplySettings()
        {
            if(m_SkeletonComponents.Length > 0)
            {
                foreach(var skelAnime in m_SkeletonComponents)
                {
                    var skel = skelAnime.Skeleton;
                    skel.SetColor(skeletonColor);
                }
            }
        }
    }
}
