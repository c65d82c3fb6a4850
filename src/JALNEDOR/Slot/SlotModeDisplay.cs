using UnityEngine;
using System;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// Mode에 따라 지정된 GameObject를 On/Off하는 클래스.
    /// </summary>
    public class SlotModeDisplay : BaseSlotModeDisplay
    {
        /// <summary>Mode에 따라 지정된 GameObject를 On/Off된 정보들.</summary>
        [SerializeField] private SlotModeGameObjectInfo[] m_InfoList;

        /// <summary>
        /// Only acts when the mode matches an entry; an unknown mode leaves every object as it was
        /// instead of hiding them all.
        /// </summary>
        protected override void UpdateMode(string mode)
        {
            base.UpdateMode(mode);

            // mode 문자열이 m_InfoList에 없는 경우에는 스킵한다.
            var invalid = true;
            for (var i = 0; i < m_InfoList.Length; i++)
            {
                if (string.Equals(m_InfoList[i].mode, m_CurrentMode))
                {
                    invalid = false;
                    break;
                }
            }

            if (invalid)
            {
                return;
            }

            // 순회를 돌며 현재 Mode인 값만 활성화.
            for (var i = 0; i < m_InfoList.Length; i++)
            {
                var info = m_InfoList[i];
                // Every listed object is set each call, so two entries sharing one GameObject end
                // in whichever entry comes last.
                info.gameObject.SetActive(string.Equals(info.mode, m_CurrentMode));
            }
        }

        /// <summary>Mode 별 GameObject On/Off 정보.</summary>
        [Serializable]
        public class SlotModeGameObjectInfo
        {
            /// <summary>Mode 문자열.</summary>
            public string mode;
            /// <summary>On/Off할 GameObject.</summary>
            public GameObject gameObject;
        }
    }
}
