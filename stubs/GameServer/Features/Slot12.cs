// Stand-in for the game server: slot 12's own rule, wild conversion in free spins.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // On each free spin after the first, the high symbols (128, 256, 512) beside a wild (left, right, above, below)
        // turn wild: "changepos" marks them (bit n = server cell n) and the spin pays as converted. Scatters retrigger
        // as on any slot (extra free spins).
        static readonly bool s_Slot12 = Feature(12, (u, ss, grid, res, next) =>
        {
            if (!next) return;
            var s = s_Spun;
            int cols = s.cols, wild = s.wild.First();
            var g = (int[])grid.Clone();
            long mask = 0;
            for (int i = 0; i < g.Length; i++)
            {
                if (grid[i] < 128 || grid[i] > 512) continue;
                var near = new[] { i - cols, i + cols, i % cols > 0 ? i - 1 : -1, i % cols < cols - 1 ? i + 1 : -1 };
                if (!near.Any(n => n >= 0 && n < g.Length && s.wild.Contains(grid[n]))) continue;
                g[i] = wild;
                mask |= 1L << i;
            }
            ((JsonObject)res["caltador_extras"])["changepos"] = mask;
            if (mask != 0) Rescore(u, ss, g, res, true, ss.choiceMul, false);
        });
    }
}
