// Stand-in for the game server: slot 27's six free spins on the big board and its coin hold-and-spin (six or more coins start it; jackpot coins and a full board pay the progressives).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // Coin ids paying a bet multiple, and the jackpot coins with the progressive each pays (index into progs).
        static readonly int[] s_Slot27Coins = { 32768, 65536, 131072, 262144, 524288, 1048576, 2097152, 4194304, 8388608, 16777216, 33554432, 67108864 };
        static readonly int[] s_Slot27Mul = { 1, 2, 3, 4, 5, 6, 7, 8, 13, 15, 20, 25 };
        static readonly Random s_Slot27Rand = new Random();

        static long Slot27Value(int id, long totalBet, JsonArray progs)
        {
            int k = Array.IndexOf(s_Slot27Coins, id);
            if (k >= 0) return totalBet * s_Slot27Mul[k];
            int jp = id == 4096 ? 3 : id == 8192 ? 2 : id == 16384 ? 1 : -1;
            return jp > 0 ? (long)progs[jp] : totalBet;
        }

        // extras: the 15 cells' final coins row by row, then for each round the spins it took (1 to 3) and the cells
        // its new coins landed on. A round of three empty spins ends it; a full board wins the grand (progs[0]).
        static readonly bool s_Slot27 = Feature(27, (u, ss, grid, res, next) =>
        {
            if (next)
            {
                // The big board: one 3x3 symbol from reel 2's strip covers reels 2 to 4. A big scatter counts once (its centre),
                // so a scatter on reels 1 and 5 with it adds six spins.
                var s = s_Spun;
                var strip = s.Strip("freespin")[1];
                int at = s_Slot27Rand.Next(strip.Length), big;
                while (s.blank.Contains(big = strip[at++ % strip.Length])) { }
                var score = (int[])grid.Clone();
                for (int c = 1; c < 14; c++)
                    if (c % 5 >= 1 && c % 5 <= 3) { grid[c] = big; score[c] = s.scatter.Contains(big) && c != 6 ? s.blank.First() : big; }
                res["syms"] = Arr(grid);
                Rescore(u, ss, score, res, true, 1, true);
            }
            // Scatters give six free spins, on the trigger and again on the big board (the popups say six).
            foreach (var p in (JsonArray)res["pays"])
                if (L(p, "line") == -1)
                {
                    p["freegame"] = 6;
                    if (next) ss.freeTotal += 6;
                    else ss.freeTotal = 6;
                    res["freespin"] = ss.freeTotal;
                }
            // In free spins (after the start spin) the big coin board's 7 cells: reel 1, the big symbol's top cell, reel 5.
            var cells = next ? new[] { 0, 5, 10, 1, 4, 9, 14 } : Enumerable.Range(0, 15).ToArray();
            if (cells.Count(c => grid[c] >= 4000) < 6) return;
            var board = new long[15];
            foreach (int c in cells) if (grid[c] >= 4000) board[c] = grid[c];
            var extras = new JsonArray();
            var rounds = new System.Collections.Generic.List<int>();
            while (cells.Any(c => board[c] == 0))
            {
                int spins = 0, landed = 0;
                for (int s = 1; s <= 3 && landed == 0; s++)
                {
                    spins = s;
                    foreach (int c in cells.Where(c => board[c] == 0))
                        if (s_Slot27Rand.Next(10) == 0)
                        {
                            int r = s_Slot27Rand.Next(40);
                            board[c] = r == 0 ? 16384 : r < 3 ? 8192 : r < 6 ? 4096 : s_Slot27Coins[s_Slot27Rand.Next(r < 30 ? 3 : s_Slot27Coins.Length)];
                            landed |= 1 << c;
                        }
                }
                if (landed == 0) break;
                rounds.Add(spins);
                rounds.Add(landed);
            }
            var progs = (JsonArray)res["progs"];
            long total = (long)progs[4] / 100;   // the progressives are multiples of the total bet (Progs)
            long pay = cells.Where(c => board[c] != 0).Sum(c => Slot27Value((int)board[c], total, progs));
            if (cells.All(c => board[c] != 0)) pay += (long)progs[0];
            foreach (long v in board) extras.Add(v);
            foreach (int n in rounds) extras.Add(n);
            // A board the spin itself filled is the client's direct grand jackpot, which it reads from no extras.
            if (!cells.All(c => grid[c] >= 4000)) res["extras"] = extras;
            ((JsonArray)res["pays"]).Add(new JsonObject
            {
                ["line"] = -3, ["pos"] = 0, ["pay"] = pay, ["ori"] = pay, ["mul"] = 0, ["freegame"] = 0, ["bucks"] = -1, ["prog"] = 0, ["jackpot"] = -1,
            });
            u.coin += pay;
            if (next) ss.totWin += pay;
            res["win"] = (long)res["win"] + pay;
            res["earn"] = ((long)res["win"]).ToString();
            res["coin"] = u.coin;
            res["totwin"] = ss.totWin;
        });
    }
}
