// Stand-in for the game server: Slot20's cascades (each winning spin plays a further respin) and the dragon that hatches on the chain.
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // A win keeps the chain going one more respin; the 4th cascade (3rd in free spins) hatches a dragon of type 1 to 4 on a cell.
        static readonly bool s_Slot20 = Feature(20, (u, ss, grid, res, next) =>
        {
            long chain;
            ss.state.TryGetValue("cascade", out chain);
            if (!next) chain = 0;
            long hit;
            if (next && ss.state.TryGetValue("hit", out hit) && hit != 0)
            {
                // A cascade: the last grid's winning cells fall away, the cells above drop into the gaps and the freshly
                // drawn cells fill the column from the top; the new grid is paid again.
                int cols = s_Spun.cols, rows = grid.Length / cols;
                var fresh = (int[])grid.Clone();
                for (int c = 0; c < cols; c++)
                {
                    int to = rows - 1;
                    for (int r = rows - 1; r >= 0; r--)
                        if ((hit >> (r * cols + c) & 1) == 0) grid[to-- * cols + c] = (int)ss.state["g" + (r * cols + c)];
                    for (int r = to; r >= 0; r--) grid[r * cols + c] = fresh[r * cols + c];
                }
                res["syms"] = Arr(grid);
                Rescore(u, ss, grid, res, true, ss.choiceMul, true);
            }
            bool win = res["pays"].AsArray().Count > 0;
            var ex = new JsonObject { ["cascadecount"] = win ? ++chain : chain };
            if (win && chain == (ss.InFreeSpins ? 3 : 4))
            {
                ex["dragontype1"] = 1 + s_Rand20.Next(4);
                ex["dragonpos1"] = 1 << s_Rand20.Next(grid.Length);
            }
            res["caltador_extras"] = ex;
            ss.respinLeft = win && chain < 10 ? 1 : 0;
            res["respin"] = ss.respinLeft;
            if (ss.respinLeft == 0) chain = 0;
            ss.state["cascade"] = chain;
            hit = 0;
            if (ss.respinLeft > 0) foreach (var p in res["pays"].AsArray()) hit |= (long)p["pos"];
            ss.state["hit"] = hit;
            for (int i = 0; i < grid.Length; i++) ss.state["g" + i] = grid[i];
        });
        static readonly System.Random s_Rand20 = new System.Random();
    }
}
