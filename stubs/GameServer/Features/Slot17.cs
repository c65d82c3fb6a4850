// Stand-in for the game server: slot 17's free spins, the held wilds that move one reel to the left each spin.
using System.Collections.Generic;

namespace GameServer
{
    public sealed partial class Server
    {
        // In free spins every wild (512) stays: from the next free spin on it moves one reel to the left each spin until it
        // leaves reel 0, as the client's Slot17.ShiftWildsCoroutine shows it. The held wilds sit on the grid ("syms"),
        // which is paid with them. A wild landing on a held one's cell is that one.
        static readonly bool s_Slot17 = Feature(17, (u, ss, grid, res, next) =>
        {
            int cols = s_Spun.cols;
            long held = next ? ss.state.GetValueOrDefault("wilds") : 0, moved = 0;
            for (int i = 0; i < grid.Length; i++) if (i % cols > 0 && (held >> i & 1) != 0) moved |= 1L << (i - 1);
            bool changed = false;
            for (int i = 0; i < grid.Length; i++)
                if ((moved >> i & 1) != 0) { changed |= grid[i] != 512; grid[i] = 512; }
                else if (grid[i] == 512) moved |= 1L << i;
            ss.state["wilds"] = next && ss.InFreeSpins ? moved : 0;
            if (changed) Rescore(u, ss, grid, res, true, ss.choiceMul, false);
            res["syms"] = Arr(grid);
        });

        // The client shows no held wilds when it enters again during free spins: they are let go.
        static readonly bool s_Slot17Enter = OnEnter(17, (u, ss, res) => ss.state.Remove("wilds"));
    }
}
