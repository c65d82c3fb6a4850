// Stand-in for the game server: slot 15's own rule, the bonus pot and its pick-a-box game, free spins with sticky wilds and two gauges.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // extras, as the client reads them: [0..14] sticky wild per cell (row by row from the top), [16] bonus symbols
        // collected, [17] the pot; in free spins [18] multiplier, [19] spins added, [20]/[21] stars on the multiplier and
        // spin gauges; with 30 entries [22] boxes picked, [23..27] their rewards, [28] the pick game's pay.
        static long S15(SlotSession ss, string key) { long v; return ss.state.TryGetValue(key, out v) ? v : 0; }

        static JsonArray S15Extras(SlotSession ss, long[] ex)
        {
            long sticky = S15(ss, "sticky");
            for (int i = 0; i < 15; i++) ex[i] = (sticky >> i) & 1;
            ex[16] = S15(ss, "bonus"); ex[17] = S15(ss, "pot");
            if (ss.freeTotal > 0) { ex[18] = Math.Max(1, S15(ss, "mul")); ex[19] = S15(ss, "added"); ex[20] = S15(ss, "mstar"); ex[21] = S15(ss, "fstar"); }
            return Arr(ex);
        }

        // Normal spins: each bonus symbol (1024) adds one to the count and the line bet to the pot; at 60 the pot is
        // played for in the box game: 3 picks from 10 boxes (2 each of dust, 1x, 2x, 3x, one 5x, one +2 picks), paying
        // the pot times the multiples picked (at least once), then count and pot start again.
        // Free spins: a scatter (2048) or sticky wild (16384) landing stays a sticky wild to the round's end; each 8192 is a
        // star on the multiplier gauge (4 stars: multiplier +1, up to 4), each 4096 a star on the spin gauge (4 stars: 2
        // more spins); the spin pays with its sticky wilds, times the multiplier.
        static readonly bool s_Slot15 = Feature(15, (u, ss, grid, res, next) =>
        {
            var st = ss.state;
            var ex = new long[22];
            if (!next)
            {
                int bonus = grid.Count(x => x == 1024);
                st["bonus"] = S15(ss, "bonus") + bonus;
                st["pot"] = S15(ss, "pot") + bonus * ss.lineBet;
                foreach (var k in new[] { "sticky", "mul", "added", "mstar", "fstar" }) st[k] = 0;
                if (S15(ss, "bonus") >= 60)
                {
                    var pool = new List<long> { 0, 0, 1, 1, 2, 2, 3, 3, 5, -2 }.OrderBy(x => Random.Shared.Next()).ToList();
                    var picks = new List<long>();
                    for (int left = 3; left > 0; left += pool[picks.Count - 1] == -2 ? 1 : -1) picks.Add(pool[picks.Count]);
                    long pay = S15(ss, "pot") * Math.Max(1, picks.Where(x => x > 0).Sum());
                    ex = new long[30];
                    ex[22] = picks.Count;
                    for (int i = 0; i < picks.Count; i++) ex[23 + i] = picks[i];
                    ex[28] = pay;
                    u.coin += pay;
                    res["coin"] = u.coin;
                    res["extras"] = S15Extras(ss, ex);
                    st["bonus"] = st["pot"] = 0;
                    return;
                }
                res["extras"] = S15Extras(ss, ex);
                return;
            }
            var g = (int[])grid.Clone();
            long sticky = S15(ss, "sticky");
            for (int i = 0; i < g.Length && i < 15; i++)
            {
                if (grid[i] == 2048 || grid[i] == 16384) sticky |= 1L << i;
                if ((sticky >> i & 1) != 0) g[i] = 16384;
            }
            long mul = Math.Max(1, S15(ss, "mul")), mstar = S15(ss, "mstar") + grid.Count(x => x == 8192), fstar = S15(ss, "fstar") + grid.Count(x => x == 4096);
            for (; mul < 4 && mstar >= 4; mstar -= 4) mul++;
            if (mul >= 4) mstar = 0;
            int added = 0;
            for (; fstar >= 4; fstar -= 4) added += 2;
            st["sticky"] = sticky; st["mul"] = mul; st["mstar"] = mstar; st["fstar"] = fstar; st["added"] = S15(ss, "added") + added;
            Rescore(u, ss, g, res, true, (int)mul, true);
            ss.freeTotal += added;
            res["freespin"] = ss.freeTotal;
            res["extras"] = S15Extras(ss, ex);
        });

        // Enter: the pot and count for the bonus panel; back in free spins, their sticky wilds and gauges.
        static readonly bool s_Slot15Enter = OnEnter(15, (u, ss, res) =>
        {
            res["bet_coin"] = S15(ss, "pot");
            res["bonus_count"] = S15(ss, "bonus");
            if (ss.InFreeSpins) res["extras"] = S15Extras(ss, new long[22]);
        });
    }
}
