// Stand-in for the game server: Slot20's cascades (each winning spin plays a further respin) and the dragon that hatches on the chain.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // A win keeps the chain going one more respin; the 4th cascade (3rd in free spins) hatches the egg, and the next
        // cascade is the dragon's, which ends the chain. The eggs hatch the four dragons in turn: fire (1) doubles the
        // chain's win, water (2) turns a reel wild, wood (3) three to five cells, light (4) two cells of a reel (wild 256).
        static readonly bool s_Slot20 = Feature(20, (u, ss, grid, res, next) =>
        {
            var st = ss.state;
            long chain = next ? st.GetValueOrDefault("cascade") : 0, hit = next ? st.GetValueOrDefault("hit") : 0;
            int cols = s_Spun.cols, rows = grid.Length / cols;
            if (chain == 0) { st["chainwin"] = 0; st["egg"] = 0; st["trigger"] = L(res, "freegame"); }
            if (hit != 0)
            {
                // A cascade: the last grid's winning cells fall away, the cells above drop into the gaps and the freshly
                // drawn cells fill the column from the top; the new grid is paid again.
                var fresh = (int[])grid.Clone();
                for (int c = 0; c < cols; c++)
                {
                    int to = rows - 1;
                    for (int r = rows - 1; r >= 0; r--)
                        if ((hit >> (r * cols + c) & 1) == 0) grid[to-- * cols + c] = (int)st["g" + (r * cols + c)];
                    for (int r = to; r >= 0; r--) grid[r * cols + c] = fresh[r * cols + c];
                }
                res["syms"] = Arr(grid);
                Rescore(u, ss, grid, res, true, ss.choiceMul, true);
            }
            bool free = next && ss.freeTotal > 0 && st["trigger"] == 0, dragon = st["egg"] != 0;
            var ex = new JsonObject();
            if (dragon)
            {
                // The reels land on the drawn grid; the client then plays the dragon, and this result pays as it shows it.
                int type = (int)(st.GetValueOrDefault("dragons") % 4) + 1, reel = s_Rand20.Next(cols), top = s_Rand20.Next(rows - 1);
                st["dragons"] = st.GetValueOrDefault("dragons") + 1;
                var cells = type == 2 ? Enumerable.Range(0, rows).Select(r => r * cols + reel)
                    : type == 3 ? Enumerable.Range(0, grid.Length).OrderBy(_ => s_Rand20.Next()).Take(3 + s_Rand20.Next(3))
                    : type == 4 ? new[] { top * cols + reel, (top + 1) * cols + reel } : new[] { s_Rand20.Next(grid.Length) };
                ex["dragontype1"] = type;
                ex["dragonpos1"] = cells.Aggregate(0, (m, i) => m | 1 << i);
                if (type == 1)
                {
                    // As the client counts it: fire doubles the chain's win with this result's, which it then draws and adds once more.
                    long w = L(res, "win"), extra = st["chainwin"] + 2 * w;
                    u.coin += extra;
                    if (next) ss.totWin += extra;
                    res["win"] = w + extra; res["earn"] = (w + extra).ToString(); res["coin"] = u.coin; res["totwin"] = ss.totWin;
                }
                else
                {
                    var wild = (int[])grid.Clone();
                    foreach (int i in cells) wild[i] = 256;
                    Rescore(u, ss, wild, res, true, ss.choiceMul, true);
                }
            }
            bool win = res["pays"].AsArray().Count > 0;
            ex["cascadecount"] = win ? ++chain : chain;
            res["caltador_extras"] = ex;
            st["egg"] = win && !dragon && chain == (free ? 3 : 4) ? 1 : 0;
            ss.respinLeft = win && !dragon && chain < 10 ? 1 : 0;
            res["respin"] = ss.respinLeft;
            st["chainwin"] += L(res, "win");
            if (ss.respinLeft == 0)
            {
                chain = 0;
                // Free spins a spin's scatters gave start once its chain is over (the client takes them only then).
                if (st["trigger"] != 0) res["freegame"] = 1;
            }
            st["cascade"] = chain;
            hit = 0;
            if (ss.respinLeft > 0) foreach (var p in res["pays"].AsArray()) hit |= (long)p["pos"];
            st["hit"] = hit;
            for (int i = 0; i < grid.Length; i++) st["g" + i] = grid[i];
        });
        static readonly System.Random s_Rand20 = new System.Random();
    }
}
