// Stand-in for the game server: slot 1's own rule, three wilds on a line pay its jackpot (plus the jackpot helpers of the three-reel slots).
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // The client calls a win of 2000 line bets or more a jackpot: a line of three wilds (64) pays exactly that.
        static readonly bool s_Slot1 = Feature(1, (u, ss, grid, res, next) => LineJackpot(u, ss, grid, res, next, 64, 2000));

        // A payline whose every cell is sym or a wild (sym at least once) pays mul line bets in place of its line pay.
        static void LineJackpot(User u, SlotSession ss, int[] g, JsonObject res, bool next, int sym, long mul)
        {
            var s = s_Spun;
            foreach (JsonObject p in (JsonArray)res["pays"])
            {
                int li = (int)L(p, "line", -1);
                if (li < 0) continue;
                var cells = Enumerable.Range(0, s.cols).Select(r => g[s.Cell(r, s.lines[li][r])]).ToArray();
                if (!cells.Contains(sym) || !cells.All(c => c == sym || s.wild.Contains(c))) continue;
                long add = ss.lineBet * mul - L(p, "pay");
                p["pay"] = ss.lineBet * mul;
                p["ori"] = ss.lineBet * mul;
                p["mul"] = 0;
                AddWin(u, ss, res, next, add);
            }
        }

        // Adds coins a slot's rule gave to this answer's win, the user's coins and the free-spin total.
        static void AddWin(User u, SlotSession ss, JsonObject res, bool next, long add)
        {
            long win = L(res, "win") + add, total = ss.lineBet * s_Spun.lines.Count;
            u.coin += add;
            if (next) ss.totWin += add;
            res["win"] = win; res["earn"] = win.ToString(); res["coin"] = u.coin; res["totwin"] = ss.totWin;
            res["win_type"] = win >= total * 50 ? 3 : win >= total * 25 ? 2 : win >= total * 10 ? 1 : 0;
        }
    }
}
