// Stand-in for the game server: slot 30's own rule, the bonus respins (hold and spin) on coin symbols.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // Six or more coins (4096) on a paid spin lock in place and start 3 bonus respins; each respin that lands a new coin
        // locks it and resets the count to 3. Respins pay no lines; when they run out (or the grid is full) each coin pays a
        // total bet, and a full grid pays the GRAND (progs[0]) besides. extras: the locked coins, cell by cell (0: none).
        static readonly bool s_Slot30 = Feature(30, (u, ss, grid, res, next) =>
        {
            const int Coin = 4096;
            long locked;
            ss.state.TryGetValue("lock", out locked);
            bool respin = next && locked != 0;
            if (!respin && grid.Count(x => x == Coin) < 6) { ss.state["lock"] = 0; return; }
            long was = N(res["win"]), win = was, total = N(res["progs"][4]) / 100;   // progs[4] is 100 total bets
            if (respin)
            {
                win = 0;        // respins pay no lines
                res["pays"] = new JsonArray();
                for (int i = 0; i < grid.Length; i++) if ((locked >> i & 1) != 0) grid[i] = Coin;
                res["syms"] = Arr(grid);
            }
            long now = 0, full = (1L << grid.Length) - 1;
            for (int i = 0; i < grid.Length; i++) if (grid[i] == Coin) now |= 1L << i;
            if (now != locked) ss.respinLeft = 3;
            if (now == full) ss.respinLeft = 0;
            if (ss.respinLeft == 0)
            {
                win += Pay((JsonArray)res["pays"], -2, now, total * grid.Count(x => x == Coin), 1, 0);
                if (now == full) win += Pay((JsonArray)res["pays"], -2, now, N(res["progs"][0]), 1, 0);
                now = 0;
            }
            u.coin += win - was;
            if (next) res["totwin"] = ss.totWin += win - was;
            res["win"] = win;
            res["earn"] = win.ToString();
            res["coin"] = u.coin;
            ss.state["lock"] = now;
            res["respin"] = ss.respinLeft;
            res["extras"] = Arr(grid.Select((x, i) => (now >> i & 1) != 0 ? Coin : 0));
        });
    }
}
