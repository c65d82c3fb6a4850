// Stand-in for the game server: Slot22's free spins, the walking sticky wilds and the ghost gauge with its multiplier.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        // In free spins a wild (256) stays and walks one reel left each spin until it walks off reel 1. Each wild that lands
        // lights a ghost of the gauge ("gauge", 0-4); the fifth raises the multiplier (extras[0], from 1) and empties it.
        // The spin pays times the multiplier. A re-entry's enter answer carries the multiplier as extras[0].
        static readonly bool s_Slot22 = Feature(22, (u, ss, grid, res, next) =>
        {
            if (!next) { ss.state.Clear(); ss.state["mult"] = 1; return; }
            int cols = s_Spun.cols;
            long walked = 0, fill = ss.state.GetValueOrDefault("gauge"), mult = ss.state.GetValueOrDefault("mult", 1);
            for (int i = 0; i < grid.Length; i++)
            {
                if (grid[i] == 256) fill++;
                if (i % cols > 0 && (ss.state.GetValueOrDefault("wilds") >> i & 1) != 0) walked |= 1L << (i - 1);
            }
            for (int i = 0; i < grid.Length; i++) if ((walked >> i & 1) != 0) grid[i] = 256; else if (grid[i] == 256) walked |= 1L << i;
            mult += fill / 5;
            ss.state["gauge"] = fill %= 5;
            ss.state["mult"] = mult;
            ss.state["wilds"] = walked;
            Rescore(u, ss, grid, res, true, (int)mult * ss.choiceMul, false);
            res["syms"] = Arr(grid);
            res["gauge"] = fill;
            res["extras"] = Arr(new[] { mult });
            if (ss.InFreeSpins && walked != 0) res["lock_pos"] = walked;   // the held wilds, which walk on the next free spin
            if (!ss.InFreeSpins) ss.state.Clear();
        });

        static readonly bool s_Slot22Enter = OnEnter(22, (u, ss, res) =>
        {
            if (ss.InFreeSpins) res["extras"] = Arr(new[] { ss.state.GetValueOrDefault("mult", 1) });
        });
    }
}
