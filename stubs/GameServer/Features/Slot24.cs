// Stand-in for the game server: slot 24's compass gauge, its bonus map and the pick game a full gauge plays.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // Each compass (4096) that lands adds 4 to the gauge ("bonus_count" the points, a line -2 pay on the compasses so
        // they fly to it); 120 is full. A full gauge walks one leg of the map (5 markers: legs 1 to 4, the last the prize)
        // and plays the pick game: its gauge (1-4 paying x2, x3, x5, x10 the seed, the smaller the likelier) is drawn here.
        static readonly int[] s_Slot24Mul = { 2, 3, 5, 10 };
        static readonly bool s_Slot24 = Feature(24, (u, ss, grid, res, next) =>
        {
            long gauge, map, pos = 0, points = 0;
            ss.state.TryGetValue("gauge", out gauge);
            ss.state.TryGetValue("map", out map);
            for (int i = 0; i < grid.Length; i++) if (grid[i] == 4096) { points += 4; pos |= 1L << i; }
            if (points == 0) { res["caltador_extras"] = new JsonObject { ["map"] = map }; res["gauge"] = gauge; return; }
            var extras = new JsonObject();
            long win = 0;
            if ((gauge += points) >= 120)
            {
                gauge -= 120;
                map++;
                int r = Random.Shared.Next(100), choice = r < 45 ? 1 : r < 75 ? 2 : r < 93 ? 3 : 4;
                long seed = (map == 4 ? 25 : 5) * ss.lineBet * s_Spun.lines.Count;   // 5 times the total bet, 25 for the prize leg
                win = seed * s_Slot24Mul[choice - 1];
                extras["choice"] = choice; extras["seed"] = seed; extras["jackpot"] = map == 4 ? 1 : 0;
            }
            extras["map"] = map;
            Pay((JsonArray)res["pays"], -2, pos, win, 1, 0);
            if (win > 0)
            {
                u.coin += win;
                if (next) res["totwin"] = ss.totWin += win;
                res["win"] = N(res["win"]) + win;
                res["earn"] = N(res["win"]).ToString();
                res["coin"] = u.coin;
            }
            if (map == 4) map = 0;   // the prize ends the map; the next leg starts from the first marker
            ss.state["gauge"] = gauge;
            ss.state["map"] = map;
            res["gauge"] = gauge;
            res["bonus_count"] = points;
            res["caltador_extras"] = extras;
        });
        static readonly bool s_Slot24Enter = OnEnter(24, (u, ss, res) =>
        {
            long map;
            ss.state.TryGetValue("map", out map);
            res["caltador_extras"] = new JsonObject { ["map"] = map };
        });
    }
}
