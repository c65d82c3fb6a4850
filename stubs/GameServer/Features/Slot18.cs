// Stand-in for the game server: Slot18's bonus respins (six or more bonus symbols hold; each new one resets three respins).
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // Bonus ids: 2048 a coin of 1 to 20 total bets, 4096/8192/16384 the jackpots progs[3], progs[2], progs[1]; all 15 held is the grand (progs[0]).
        static bool Bonus18(int id) { return id >= 2048 && id <= 16384; }

        static readonly bool s_Slot18 = Feature(18, (u, ss, grid, res, next) =>
        {
            var progs = res["progs"].AsArray().Select(p => (long)p).ToArray();
            long total = progs[0] / 5000;
            bool round = ss.state.ContainsKey("s0");
            if (!round && grid.Count(Bonus18) < 6) return;
            bool fresh = false;
            if (round)
            {
                long lines = N(res["win"]);   // respins pay no lines: the held awards are paid at the round's end
                u.coin -= lines;
                ss.totWin -= lines;
                res["pays"] = new JsonArray();
                res["win"] = 0L;
                res["earn"] = "0";
                res["coin"] = u.coin;
            }
            for (int i = 0; i < 15; i++)
            {
                long held;
                if (round && ss.state.TryGetValue("s" + i, out held) && held > 0) grid[i] = (int)held;
                else if (round) fresh |= Bonus18(grid[i]);   // a free cell shows the respin's dealt symbol
                if (Bonus18(grid[i]) && !(ss.state.TryGetValue("s" + i, out held) && held > 0))
                {
                    ss.state["s" + i] = grid[i];
                    ss.state["v" + i] = grid[i] == 2048 ? total * new[] { 1, 2, 3, 4, 5, 6, 8, 10, 15, 20 }[s_Rand18.Next(10)] : progs[16384 / grid[i]];
                }
                else if (!ss.state.ContainsKey("s" + i)) ss.state["s" + i] = ss.state["v" + i] = 0;
            }
            ss.respinLeft = !round || fresh ? 3 : ss.respinLeft;
            res["syms"] = Arr(grid);
            res["extras"] = Arr(Enumerable.Range(0, 15).Select(i => ss.state["v" + i]));
            res["respin"] = ss.respinLeft;
            if (ss.respinLeft > 0) return;
            // The round ends: every held award is paid, and all 15 held adds the grand jackpot as payline -2.
            var pays = res["pays"].AsArray();
            long pos = Enumerable.Range(0, 15).Where(i => ss.state["s" + i] > 0).Aggregate(0L, (a, i) => a | 1L << i);
            long win = Pay(pays, 0, pos, Enumerable.Range(0, 15).Sum(i => ss.state["v" + i]), 1, 0);
            if (pos == (1L << 15) - 1) win += Pay(pays, -2, pos, progs[0], 1, 0);
            ss.state.Clear();
            u.coin += win;
            res["win"] = (long)res["win"] + win;
            res["earn"] = ((long)res["win"]).ToString();
            res["coin"] = u.coin;
        });
        static readonly System.Random s_Rand18 = new System.Random();
    }
}
