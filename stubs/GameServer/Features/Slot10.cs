// Stand-in for the game server: slot 10's own rule, the 2x, 3x and 5x wilds.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // Wilds 64, 128 and 256 multiply the line they complete by 2, 3 and 5 (together by the product); a line of three
        // wilds pays the jackpot, 1000 line bets (what the client calls a jackpot).
        static readonly bool s_Slot10 = Feature(10, (u, ss, grid, res, next) =>
        {
            var s = s_Spun;
            foreach (JsonObject p in (JsonArray)res["pays"])
            {
                int li = (int)L(p, "line", -1);
                if (li < 0) continue;
                var cells = Enumerable.Range(0, s.cols).Select(r => grid[s.Cell(r, s.lines[li][r])]).ToArray();
                int mul = cells.Aggregate(1, (m, c) => m * (c == 64 ? 2 : c == 128 ? 3 : c == 256 ? 5 : 1));
                long ori = L(p, "ori"), pay = L(p, "pay");
                if (cells.All(c => s.wild.Contains(c))) { ori = ss.lineBet * 1000; mul = 1; }
                else if (mul == 1) continue;
                p["ori"] = ori; p["pay"] = ori * mul; p["mul"] = mul > 1 ? mul : 0;
                AddWin(u, ss, res, next, ori * mul - pay);
            }
        });
    }
}
