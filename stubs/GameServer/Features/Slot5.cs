// Stand-in for the game server: slot 5's own rule, the wheels bonus and its jackpot.
using System;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        static readonly int[] s_Slot5Wheel = { 2, 2, 3, 3, 4, 5, 10 };

        // Bonus symbols (1024) on three or more reels in a row from reel 0: each of them spins a wheel, one pay a symbol
        // (its cell, total bet times the wheel's multiplier, "mul"), in the client's order (by reel, bottom row first).
        // Fifteen wheels (a full screen) win the jackpot, 2500 line bets: a pay of its own, as the client credits the pays
        // and adds the jackpot itself to the win it shows (their ori), so its ori is 0.
        static readonly bool s_Slot5 = Feature(5, (u, ss, grid, res, next) =>
        {
            var s = s_Spun;
            long total = ss.lineBet * s.lines.Count;
            int chain = 0;
            while (chain < s.cols && ColumnHas(s, grid, chain, 1024)) chain++;
            if (chain < 3) return;
            var pays = (JsonArray)res["pays"];
            int wheels = 0;
            long pos = 0;
            for (int reel = 0; reel < chain; reel++)
                for (int row = s.rows - 1; row >= 0; row--)
                {
                    if (grid[s.Cell(reel, row)] != 1024) continue;
                    int mul = s_Slot5Wheel[Random.Shared.Next(s_Slot5Wheel.Length)];
                    AddWin(u, ss, res, next, Pay(pays, -1, 1L << s.Cell(reel, row), total, mul, 0));
                    pos |= 1L << s.Cell(reel, row);
                    wheels++;
                }
            if (wheels >= 15)
            {
                pays.Add(new JsonObject { ["line"] = -1, ["pos"] = pos, ["pay"] = ss.lineBet * 2500, ["ori"] = 0, ["mul"] = 0, ["freegame"] = 0, ["bucks"] = -1, ["prog"] = 0, ["jackpot"] = -1 });
                AddWin(u, ss, res, next, ss.lineBet * 2500);
            }
        });

        static bool ColumnHas(SlotInfo s, int[] g, int reel, int id)
        {
            for (int row = 0; row < s.rows; row++) if (g[s.Cell(reel, row)] == id) return true;
            return false;
        }
    }
}
