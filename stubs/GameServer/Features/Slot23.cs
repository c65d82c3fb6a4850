// Stand-in for the game server: slot 23's free game: the cloned reels of choice 2 and the retriggers (caltador_extras.choice counts them).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        static readonly bool s_Slot23 = Feature(23, (u, ss, grid, res, next) =>
        {
            if (next && ss.freeKind > 0)
            {
                // The free game plays on the chosen "choiceN" strips (the client switches to that mode). Choice 2: reels 2
                // and 3 show reel 1's symbols. The drawn grid is paid instead, its scatters giving the retrigger.
                var strip = s_Spun.Strip("choice" + ss.freeKind);
                var g = new int[grid.Length];
                for (int reel = 0; reel < 5; reel++)
                {
                    int stop = Random.Shared.Next(strip[reel].Length);
                    for (int i = reel; i < g.Length; i += 5) g[i] = strip[reel][(stop + i / 5) % strip[reel].Length];
                }
                if (ss.freeKind == 2) for (int i = 0; i < g.Length; i += 5) g[i + 2] = g[i + 3] = g[i + 1];
                Rescore(u, ss, g, res, true, ss.choiceMul, true);
                res["syms"] = Arr(g);
                var scatter = res["pays"].AsArray().FirstOrDefault(p => (int)p["line"] == -1);
                if (scatter != null)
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
