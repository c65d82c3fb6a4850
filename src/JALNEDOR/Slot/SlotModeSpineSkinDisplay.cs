/*
 * Switches the skin of the SkeletonAnimation on the same object to match the mode. The first entry
 * whose mode equals m_CurrentMode supplies the skin name, and the skeleton is then rebuilt so the
 * skin applies. When no entry matches, the skin is left as it was.
 */
using Spine.Unity;
using UnityEngine;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// Mode에 따라 지정된 Spine Skeleton의 Skin을 설정하는 Display.
    /// </summary>
    [RequireComponent(typeof(SkeletonAnimation))]
    public class SlotModeSpineSkinDisplay : BaseSlotModeDisplay
    {
        private SkeletonAnimation m_Skel;
        /// <summary>Mode 별 Skin 정보들.</summary>
        [SerializeField] private SlotModeSkinInfo[] m_SkinInfoList;

        private void Awake()
        {
            // Cached once, which is possible because the required component is always on this
            // object.
            m_Skel = GetComponent<SkeletonAnimation>();
        }

        protected override void UpdateMode(string mode)
        {
            base.UpdateMode(mode);

            // 순회를 돌며 현재 Mode인 값의 Skin 이름으로 설정한다.
            for (var i = 0; i < m_SkinInfoList.Length; i++)
            {
                var info = m_SkinInfoList[i];
                if (string.Equals(info.mode, m_CurrentMode))
                {
                    m_Skel.initialSkinName = info.skinName;
                    // initialSkinName is only read during initialization. Initialize(true)
                    // rebuilds the skeleton, and this happens on every matching call, even when
                    // the skin has not changed.
                    m_Skel.Initialize(true);
                    return;
                }
            }
        }

        [System.Serializable]
        public class SlotModeSkinInfo
        {
            public string mode;
            public string skinName;
        }
    }
}
