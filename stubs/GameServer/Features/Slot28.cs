// Stand-in for the game server: slot 28's own rule, the fortune-box gauge and its jackpot pick.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // Each fortune box (bok, 1024) that lands fills the gauge by 2200; 22000 is full (the client's step 9 and beyond).
        // A full gauge pays one of the first four progs (GRAND, MEGA, MAJOR, MINOR; the smaller the likelier) as a
        // line -2 pay on the boxes that filled it, and empties.
        static readonly bool s_Slot28 = Feature(28, (u, ss, grid, res, next) =>
        {
            long gauge, pos = 0;
            ss.state.TryGetValue("gauge", out gauge);
            for (int i = 0; i < grid.Length; i++) if (grid[i] == 1024) { gauge += 2200; pos |= 1L << i; }
            if (gauge >= 22000)
            {
                int r = Random.Shared.Next(100), j = r < 3 ? 0 : r < 12 ? 1 : r < 40 ? 2 : 3;
                long jp = Pay((JsonArray)res["pays"], -2, pos, N(res["progs"][j]), 1, 0), win = N(res["win"]) + jp;
                u.coin += jp;
                if (next) res["totwin"] = ss.totWin += jp;
                res["win"] = win;
                res["earn"] = win.ToString();
                res["coin"] = u.coin;
                gauge = 0;
            }
            res["gauge"] = ss.state["gauge"] = gauge;
        });
    }
}
