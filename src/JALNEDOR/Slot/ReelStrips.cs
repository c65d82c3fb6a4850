/*
 * Holds one reel's circular sequence of symbol infos together with a cursor. CalcIndex wraps every
 * index into 0..length-1, so Next, Prev, Jump, GetInfo and SetInfo treat the list as a ring.
 * Because this is a struct, copies share the list but each keeps its own cursor, so moving the
 * cursor on a copy leaves the original where it was.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    public struct ReelStrips
    {
        int m_CurrentIndex;

        public List<ReelStripsSymbolInfo> reelStripsSymbolInfoList;
        public int reelIndex;
        public int stopSymbolIndex;

        public ReelStrips(int reelIndex, int stopSymbolIndex, List<ReelStripsSymbolInfo> reelStripsSymbolInfoList)
        {
            this.reelIndex = reelIndex;
            this.reelStripsSymbolInfoList = reelStripsSymbolInfoList;
            this.stopSymbolIndex = stopSymbolIndex;

            m_CurrentIndex = 0;
        }

        /// <summary>
        /// Matches on originID and sets id, storing each element back at its index so the change
        /// stays in the list even when the element is a value type.
        /// </summary>
        public void ChangeID(int originID, int newID)
        {
            for (int i = 0; i < reelStripsSymbolInfoList.Count; ++i)
            {
                var info = reelStripsSymbolInfoList[i];
                if (info.originID == originID)
                {
                    info.id = newID;
                }
                reelStripsSymbolInfoList[i] = info;
            }
        }

        public void Next()
        {
            m_CurrentIndex = CalcIndex(m_CurrentIndex + 1);
        }

        public void Prev()
        {
            m_CurrentIndex = CalcIndex(m_CurrentIndex - 1);
        }

        public void Jump(int index)
        {
            m_CurrentIndex = CalcIndex(index);
        }

        /// <summary>
        /// Wraps in both directions. With length 10, 23 gives 3, -1 gives 9 and -23 gives 7, while
        /// 0..9 pass through unchanged.
        /// </summary>
        public int CalcIndex(int targetIndex)
        {
            if (targetIndex >= length)
            {
                targetIndex = targetIndex % length;
            }
            else if (targetIndex < 0)
            {
                targetIndex = (length - Mathf.Abs(targetIndex) % length) % length;
            }
            return targetIndex;
        }

        public ReelStripsSymbolInfo GetCurrentInfo()
        {
            return reelStripsSymbolInfoList[m_CurrentIndex];
        }

        public ReelStripsSymbolInfo GetInfo(int index)
        {
            return reelStripsSymbolInfoList[CalcIndex(index)];
        }

        public void SetInfo(int index, ReelStripsSymbolInfo info)
        {
            reelStripsSymbolInfoList[CalcIndex(index)] = info;
        }

        public int GetCurrentIndex()
        {
            return m_CurrentIndex;
        }

        public int length
        {
            get
            {
                return reelStripsSymbolInfoList == null ? 0 : reelStripsSymbolInfoList.Count;
            }
        }
    }
}
