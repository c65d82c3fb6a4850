// Stand-in for the game server: slot 4's own rule, the progressive values and the J/A/T jackpot letters.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // The five values are 5000, 1000, 500, 200 and 100 total bets; the first grows by a hundredth of each paid spin
        // until it is won. Letters count as the client counts them, one a reel, the first from the top (a scatter
        // continuing the 0-2-4 chain ends a reel first): J 1, A 2, T 3. A total of 5 to 9 (more shows no tier) pays value 9 - total
        // (the LCD tier the client shows; 9 is the jackpot), and 9 empties the pot. The pay is a win (jackpot -1): the client
        // shows its jackpot popup and earns the coins only for win coins.
        static readonly bool s_Slot4 = Feature(4, (u, ss, grid, res, next) =>
        {
            var s = s_Spun;
            long total = ss.lineBet * s.lines.Count, pos = 0;
            if (!next) ss.state["pot"] = Slot4Pot(ss) + total / 100;
            var progs = Slot4Progs(ss, total);
            int sum = 0, chain = 0;
            for (int reel = 0; reel < s.cols; reel++)
                for (int row = 0; row < s.rows; row++)
                {
                    int id = grid[s.Cell(reel, row)];
                    if (id >= 1024) { sum += id == 1024 ? 1 : id == 2048 ? 2 : id == 4096 ? 3 : 0; pos |= 1L << s.Cell(reel, row); break; }
                    if (id == 512 && chain == reel) { chain += 2; break; }
                }
            if (sum >= 5 && sum <= 9)
            {
                long value = (long)progs[9 - sum];
                var p = new JsonObject { ["line"] = -1, ["pos"] = pos, ["pay"] = value, ["ori"] = value, ["mul"] = 0, ["freegame"] = 0, ["bucks"] = -1, ["prog"] = value, ["jackpot"] = -1 };
                ((JsonArray)res["pays"]).Add(p);
                AddWin(u, ss, res, next, value);
                if (sum == 9) ss.state["pot"] = 0;
            }
            res["progs"] = Slot4Progs(ss, total);
        });
        static readonly bool s_Slot4Enter = OnEnter(4, (u, ss, res) => res["progs"] = Slot4Progs(ss, L(res, "bet") * L(res, "payline")));

        static long Slot4Pot(SlotSession ss) { long pot; return ss.state.TryGetValue("pot", out pot) ? pot : 0; }
        static JsonArray Slot4Progs(SlotSession ss, long total)
        {
            long pot = Slot4Pot(ss);
            return Arr(new[] { 5000L, 1000, 500, 200, 100 }.Select((m, i) => m * total + (i == 0 ? pot : 0)));
        }
    }
}
