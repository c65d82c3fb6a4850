// Stand-in for the game server: slot 23's free game: the cloned reels of choice 2 and the retriggers (caltador_extras.choice counts them).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // Three scatters (1024) give free spins and the choice of a bonus. The client takes the free-spin total from that
        // answer, before the choice, so it carries the total; the choice answer is the first free spin, played on the
        // chosen "choiceN" strips (the client switches to that mode).
        static readonly bool s_Slot23 = Feature(23, (u, ss, grid, res, next) =>
        {
            if (!next && L(res, "freegame") == 2) res["freespin"] = ss.freeTotal = res["pays"].AsArray().Sum(p => (int)L(p, "freegame"));
            if (next && ss.freeKind > 0)
            {
                // Choice 2: reels 2 and 3 show reel 1's symbols (the client gives them reel 1's strips); that grid is paid.
                // Three scatters retrigger 10 more spins, three times a round at most (the cloned reels would retrigger
                // without end).
                var g = (int[])grid.Clone();
                if (ss.freeKind == 2) for (int i = 0; i < g.Length; i += 5) g[i + 2] = g[i + 3] = g[i + 1];
                Rescore(u, ss, g, res, true, ss.choiceMul, true);
                res["syms"] = Arr(g);
                var scatter = res["pays"].AsArray().FirstOrDefault(p => (int)p["line"] == -1);
                if (scatter != null && ss.state.GetValueOrDefault("retrigger") < 3)
                {
                    scatter["freegame"] = 10;
                    ss.freeTotal += 10;
                    res["freespin"] = ss.freeTotal;
                }
            }
            long n;
            ss.state.TryGetValue("retrigger", out n);
            if (!next) n = 0;
            else if (res["pays"].AsArray().Any(p => (int)p["line"] == -1 && (int)p["freegame"] > 0)) n++;
            ss.state["retrigger"] = n;
            if (ss.freeKind > 0) res["caltador_extras"] = new JsonObject { ["choice"] = n };
        });
    }
}
