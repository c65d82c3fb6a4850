/*
 * Plain serializable data holders for slot configuration with no behaviour of their own: reel
 * acceleration effect settings, reel strips as ordered lists of string symbol ids, mystery symbol
 * groups of integer symbol ids, and named cheat key entries. The [Serializable] attribute lets
 * Unity store them as fields of other serialized objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    [Serializable]
	public class SlotDataReelAccelerationEffectInfo
    {
        public int accStartCount = 0;
        public bool ignoreSequence = false;
        public GameObject effectObject;
        public bool includeWild = false;
        public int itemLength = 1;
        public List<SlotDataReelAccSymbolItem> itemList = new List<SlotDataReelAccSymbolItem>();

        public List<bool> enabledColumns = new List<bool>();
        public List<bool> enabledRows = new List<bool>();
        public float delayTime = 2.5f;
        public int wildCount = 1;

        public bool ignorePaylines = true;
        public bool ignoreMultipleSymbols = true;
    }

    [Serializable]
    public class SlotDataReelStrips
    {
        public string id;
        public List<string> symbolIdList = new List<string>();
    }

    [Serializable]
    public class SlotDataMysterySymbols
    {
        public int id;
        /// <summary>
        /// Stored separately from symbolIdList, and nothing in this class keeps it equal to
        /// symbolIdList.Count.
        /// </summary>
        public int symbolIdCount;
        public List<int> symbolIdList = new List<int>();
    }

    [Serializable]
    public class SlotDataCheatkey
    {
        public string name;
        public SlotDataCheatKeyType type;
    }
}
