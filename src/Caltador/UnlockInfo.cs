using System;
using System.Collections.Generic;

namespace Caltador
{
    /// <summary>
    /// Premium slot unlock progress: the slot being unlocked, its gauge out of maxGauge, and the
    /// slots already unlocked. Public fields, so JsonUtility can save it.
    /// </summary>
    [Serializable]
    public class UnlockInfo
    {
        public int slotID;
        public int gauge;
        public int maxGauge;
        public List<int> unlockedList = new List<int>();
    }
}
