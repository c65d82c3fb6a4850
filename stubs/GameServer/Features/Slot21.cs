// Stand-in for the game server: Slot21's sticky wilds in free spins and the golden gloves that retrigger them.
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // In free spins a wild (512) stays where it landed until the round ends. Each free spin that lands a new wild lights a
        // glove (glove_cnt, up to 3); three gloves by the 10th spin of 10 add 5 more.
        static readonly bool s_Slot21 = Feature(21, (u, ss, grid, res, next) =>
        {
            if (!next) { ss.state.Clear(); return; }
            bool fresh = false;
            for (int i = 0; i < grid.Length; i++)
            {
                if (ss.state.ContainsKey("w" + i)) grid[i] = 512;
                else if (grid[i] == 512) fresh = ss.state.TryAdd("w" + i, 1);
            }
            // Paid again with the held wilds in place; scatters in free spins give none (the gloves retrigger).
            Rescore(u, ss, grid, res, true, ss.choiceMul, true);
            long gloves;
            ss.state.TryGetValue("gloves", out gloves);
            if (fresh && gloves < 3) ss.state["gloves"] = ++gloves;
            if (gloves == 3 && ss.freeIndex == 10 && ss.freeTotal == 10) ss.freeTotal = 15;
            res["syms"] = Arr(grid);
            res["freespin"] = ss.freeTotal;
            res["caltador_extras"] = new JsonObject { ["glove_cnt"] = gloves };
            if (!ss.InFreeSpins) ss.state.Clear();
        });
    }
}
