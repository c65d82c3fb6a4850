/*
 * Swaps the skeleton data of each listed SkeletonAnimation to the asset chosen by a size index and
 * rebuilds it, as the Spine form of the Slot17_SymbolExpand resize.
 */
using UnityEngine;

namespace Caltador.Slot.Slot17
{
    /// <summary>
    /// Slot17 ResizeSpine
    /// </summary>
    public class Slot17_SymbolExpandSpine : Slot17_SymbolExpand
    {
        [SerializeField]
        Spine.Unity.SkeletonDataAsset[] m_Spines = null;
        [SerializeField]
        Spine.Unity.SkeletonAnimation[] m_Objects = null;
        [SerializeField]
        float[] m_ScaleValues = null;

        /// <summary>
        /// 등록된 SkeletonDataAsset로 갱신.
        /// </summary>
        /// <param name="sizeIndex">코디네이터에서 적용하라고 준 SizeIndex</param>
        public override void Resize(int sizeIndex)
        {
            foreach(var skel in m_Objects)
            {
                // sizeIndex picks one asset from m_Spines for all objects, so it must be below the
                // length of m_Spines.
                skel.skeletonDataAsset = m_Spines[sizeIndex];
                skel.Initialize(true);
            }
        }
    }
}
