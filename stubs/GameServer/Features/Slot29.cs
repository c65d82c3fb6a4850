// Stand-in for the game server: slot 29's own rule, the four gold-pig counters of the free spins.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // Gold pigs 66048, 65792, 65664 and 65600 that land in free spins each fill their own panel of four; extras[0..3]
        // carry the four counters (4: full). A new round of free spins starts them at 0.
        static readonly int[] s_Slot29Pigs = { 66048, 65792, 65664, 65600 };
        static readonly bool s_Slot29 = Feature(29, (u, ss, grid, res, next) =>
        {
            var counts = new long[4];
            for (int k = 0; k < 4; k++)
            {
                long c = 0;
                if (next) ss.state.TryGetValue("pig" + k, out c);
                if (next) c = System.Math.Min(4, c + grid.Count(x => x == s_Slot29Pigs[k]));
                counts[k] = ss.state["pig" + k] = c;
            }
            res["extras"] = Arr(counts);
        });
    }
}
