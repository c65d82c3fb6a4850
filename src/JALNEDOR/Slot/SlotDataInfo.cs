/*
 * Stores a slot machine's setup as a ScriptableObject asset: general settings, symbol definitions,
 * reel acceleration effects, reel strip sets, mystery symbol sets and cheat key entries, with each
 * list starting empty. Clone copies the setup into a new in-memory instance; SlotDataGeneralInfo
 * is copied field by field, while the lists are copied shallowly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JALNEDOR.Slot
{
    public class SlotDataInfo : ScriptableObject
    {
        public SlotDataGeneralInfo general = new SlotDataGeneralInfo();
        public List<SlotDataSymbolInfo> symbolList = new List<SlotDataSymbolInfo>();
        public List<SlotDataReelAccelerationEffectInfo> reelAccEffectList = new List<SlotDataReelAccelerationEffectInfo>();
        public List<SlotDataReelStrips> reelStripList = new List<SlotDataReelStrips>();
        public List<SlotDataMysterySymbols> mysterySymbolList = new List<SlotDataMysterySymbols>();
        public List<SlotDataCheatkey> cheatkeyList = new List<SlotDataCheatkey>();
        
        /// <summary>
        /// CreateInstance makes an unsaved instance. Each list is new, but class-type elements such
        /// as SlotDataSymbolInfo are shared with the source, so editing one in place changes both
        /// copies; only adding or removing items stays separate.
        /// </summary>
        public SlotDataInfo Clone()
        {
            var temp = CreateInstance<SlotDataInfo>();
            temp.general = general.Clone();
            temp.symbolList = new List<SlotDataSymbolInfo>(symbolList.ToArray());
            temp.reelAccEffectList = new List<SlotDataReelAccelerationEffectInfo>(reelAccEffectList.ToArray());
            temp.reelStripList = new List<SlotDataReelStrips>(reelStripList.ToArray());
            temp.mysterySymbolList = new List<SlotDataMysterySymbols>(mysterySymbolList.ToArray());
            temp.cheatkeyList = new List<SlotDataCheatkey>(cheatkeyList.ToArray());
            return temp;
        }
    }

    [Serializable]
    public class SlotDataGeneralInfo
    {
        public int kind;
        public string name;
        public string version = "1.0";
        public int reelRowCount;
        public int reelColumnCount;
        public SlotOrientationType orientation;
        public bool includeSlotUI;
        public List<SlotDataGeneralActiveRowInfo> activeRows = new List<SlotDataGeneralActiveRowInfo>();
        public string properties = string.Empty;

        /// <summary>
        /// Copies field by field and makes a new activeRows list, whose row objects are still
        /// shared with the source.
        /// </summary>
        public SlotDataGeneralInfo Clone()
        {
            return new SlotDataGeneralInfo()
            {
                kind = this.kind,
                name = this.name,
                version = this.version,
                reelRowCount = this.reelRowCount,
                reelColumnCount = this.reelColumnCount,
                orientation = this.orientation,
                includeSlotUI = this.includeSlotUI,
                activeRows = new List<SlotDataGeneralActiveRowInfo>(activeRows.ToArray()),
                properties = this.properties
            };
        }
    }

    [Serializable]
    public class SlotDataGeneralActiveRowInfo
    {
        /// <summary>
        /// Starts empty rather than null, so a new row can be read or appended to without a null
        /// check.
        /// </summary>
        public List<bool> list = new List<bool>();
    }

    [Serializable]
    public class SlotDataSymbolInfo
    {
        public int id;
        public Symbol symbol;
        public bool ignoreUD;
        public bool scatter;
        public bool wild;
        public bool multiply;
        public bool jackpot;
        public bool extra;
        public bool blank;
    }
}
