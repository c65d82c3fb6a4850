using System;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// A symbol that counts toward the reel acceleration effect, and how much it counts.
    /// </summary>
    [Serializable]
    public class SlotDataReelAccSymbolItem
    {
        public int id;
        public int count;
    }
}
