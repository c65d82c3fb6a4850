using System.Collections.Generic;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// The multiplier symbols of one reel: the win before multiplying and the coins they add.
    /// </summary>
    public struct MultiplyDataGroup
    {
        public ulong oriCoins;
        public ulong coins;
        public List<MultiplyData> datas;
    }
}
