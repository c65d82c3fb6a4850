using System.Collections.Generic;

namespace JALNEDOR.Slot
{
    /// <summary>
    /// Draws won paylines over the reels. Each line is a list of grid cells (row * reels + reel).
    /// </summary>
    public interface IPaylines
    {
        void Init(ReelController reelController, List<List<int>> paylineList);
        void Draw(int lineIndex, int length, bool clear = true);
        void Clear();
    }
}
