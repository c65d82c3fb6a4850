/*
 * Repaints every skeleton found among the child objects with skeletonColor on each frame while the
 * component is enabled. The skeletons are collected once in Awake, the loop starts in OnEnable and
 * it stops in OnDisable.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

namespace Caltador.Slot.Slot16
{
    /// <summary>
    /// Applies a color to all child skeletons every frame while enabled.
    /// </summary>
    public class Slot16_SymbolSkeletonTrigger : MonoBehaviour
    {
        ISkeletonComponent[] m_SkeletonComponents;
        public Color skeletonColor = Color.white;

        void Awake()
        {
            m_SkeletonComponents = GetComponentsInChildren<ISkeletonComponent>();
        }

        void OnEnable()
        {
            StartCoroutine(ColorApplyCoroutine());
        }

        void OnDisable()
        {
            StopAllCoroutines();
        }

        /// <summary>
        /// The loop has no exit of its own. It ends only through StopAllCoroutines when the
        /// component is disabled, and it runs again on the next enable.
        /// </summary>
        IEnumerator ColorApplyCoroutine()
        {
            while (true)
            {
                ApplySettings();
                yield return null;
            }
        }

        void ApplySettings()
        {
            if (m_SkeletonComponents.Length > 0)
            {
                foreach (var s in m_SkeletonComponents)
                {
                    s.Skeleton.SetColor(skeletonColor);
                }
            }
        }
    }
}
