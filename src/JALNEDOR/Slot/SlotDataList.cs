/*
 * A ScriptableObject asset holding the catalogue of slot entries along with asset bundle path
 * settings. GetShowSlotList filters the catalogue down to entries whose show flag is set and
 * caches that result, while GetItem looks up a single entry by its kind value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    public class SlotDataList : ScriptableObject
    {
        /// <summary>
        /// NonSerialized keeps this cache out of the saved asset. It is built on the first
        /// GetShowSlotList call and reused after that, so later edits to slotList or to show flags
        /// are not reflected in it.
        /// </summary>
        [NonSerialized]
        List<SlotDataListItem> m_ShowSlotList = null;
        public List<SlotDataListItem> slotList = new List<SlotDataListItem>();


        public string slotNameSpace = "Sample.Slot";

        public string assetBundleSlotPath = string.Empty;
        public string assetBundleSlotVariant = "unity3d";

        public List<SlotDataListItem> GetShowSlotList()
        {
            if (m_ShowSlotList == null)
            {
                m_ShowSlotList = new List<SlotDataListItem>();

                for (int i = 0; i < slotList.Count; i++)
                {
                    SlotDataListItem item = slotList[i];
                    if (item.show)
                    {
                        m_ShowSlotList.Add(item);
                    }
                }
            }

            return m_ShowSlotList;
        }

        /// <summary>
        /// A linear scan that returns the first entry in list order, or null if none matches; with
        /// kinds [3, 5, 3], GetItem(3) returns the entry at index 0.
        /// </summary>
        public SlotDataListItem GetItem(int kind)
        {
            for (int i = 0; i < slotList.Count; i++)
            {
                SlotDataListItem item = slotList[i];

                if (item.kind == kind)
                {
                    return item;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// kind is the key GetItem matches on, and show decides whether GetShowSlotList includes the
    /// entry.
    /// </summary>
    [Serializable]
    public class SlotDataListItem
    {        
        public int kind;
        public string name;
        public Texture2D image;
        public Texture2D image_2;
        public Texture2D image_3;
        public Texture2D image_4;
        public GameObject posterObject;
        public SlotOrientationType orientation;
        public bool show;
    }
}
