// Stand-in for the game server: slot 16's own rule, lock and respin with the scatter gauge into free spins.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        static long S16(SlotSession ss, string key) { long v; return ss.state.TryGetValue(key, out v) ? v : 0; }

        // Three or more honey symbols (256) lock, with any scatters (512), and start a lock-and-respin round: 3 respins,
        // back to 3 whenever a new honey or scatter locks on a free cell; locked cells keep their symbols ("lock_pos",
        // bit n = server cell n). The round pays once, at its end: the final grid's pays and the total bet for each
        // locked honey. In the base game the scatters
        // fill the gauge ("freekind", locked scatters during a round): 3 or more start 7 free spins, 2 more for each
        // further scatter; in free spins each scatter landing adds 1 spin. Scatter line pays stay as on any slot.
        // The client grants the gauge's spins whenever a respin's freekind reaches 3 (and adds more on each one after),
        // so a round's respins show at most 2 and the answer that starts the free spins carries the count.
        static readonly bool s_Slot16 = Feature(16, (u, ss, grid, res, next) =>
        {
            var s = s_Spun;
            long locks = S16(ss, "locks"), all = (1L << grid.Length) - 1;
            int given = ((JsonArray)res["pays"]).Sum(p => (int)L(p, "freegame"));   // the free spins this grid's scatters just gave
            bool round = locks != 0, inFree = ss.freeTotal - given > 0;
            var g = (int[])grid.Clone();
            long fresh = 0;
            for (int i = 0; i < g.Length; i++)
            {
                if ((locks >> i & 1) != 0) g[i] = (int)S16(ss, "c" + i);
                else if (g[i] == 256 || g[i] == 512) fresh |= 1L << i;
            }
            int newScatters = Enumerable.Range(0, g.Length).Count(i => (fresh >> i & 1) != 0 && g[i] == 512);
            if (!round && g.Count(x => x == 256) >= 3) { locks = fresh; ss.respinLeft = 3; }
            else if (round && fresh != 0) { locks |= fresh; ss.respinLeft = 3; }
            if (locks == all) ss.respinLeft = 0;
            Rescore(u, ss, g, res, next, ss.respinLeft > 0 ? 0 : 1, true);
            res["syms"] = Arr(g);
            int lockedScatters = Enumerable.Range(0, g.Length).Count(i => (locks >> i & 1) != 0 && g[i] == 512);
            if (ss.respinLeft > 0)
            {
                ss.state["locks"] = locks;
                for (int i = 0; i < g.Length; i++) if ((locks >> i & 1) != 0) ss.state["c" + i] = g[i];
                res["respin"] = ss.respinLeft;
                res["lock_pos"] = locks;
                if (!inFree) res["freekind"] = Math.Min(lockedScatters, 2);
            }
            else if (round || locks != 0)
            {
                ss.state["locks"] = 0;
                long honey = ss.lineBet * s.lines.Count * g.Where((x, i) => (locks >> i & 1) != 0 && x == 256).Count();
                var pays = (JsonArray)res["pays"];
                pays.Add(new JsonObject { ["line"] = -1, ["pos"] = locks, ["pay"] = honey, ["ori"] = honey, ["mul"] = 0, ["freegame"] = 0, ["bucks"] = -1, ["prog"] = 0, ["jackpot"] = -1 });
                u.coin += honey;
                if (next) ss.totWin += honey;
                res["win"] = L(res, "win") + honey; res["earn"] = L(res, "win").ToString(); res["coin"] = u.coin; res["totwin"] = ss.totWin;
            }
            if (inFree) ss.freeTotal += newScatters;
            else if (ss.respinLeft == 0 && g.Count(x => x == 512) >= 3)
            {
                int n = g.Count(x => x == 512);
                ss.freeTotal = 7 + 2 * (n - 3);
                ss.freeIndex = 0;
                ss.freeKind = round ? n : 0;
                ss.totWin = 0;
                res["freegame"] = 1; res["freekind"] = ss.freeKind; res["freeindx"] = 0; res["totwin"] = 0;
            }
            res["freespin"] = ss.freeTotal;
        });

        // Enter during a round: its respins and locked cells.
        static readonly bool s_Slot16Enter = OnEnter(16, (u, ss, res) =>
        {
            if (ss.respinLeft == 0) return;
            long locks = S16(ss, "locks");
            res["respin"] = ss.respinLeft;
            res["lock_pos"] = locks;
            if (ss.freeTotal == 0) res["freekind"] = Math.Min(Enumerable.Range(0, 15).Count(i => (locks >> i & 1) != 0 && S16(ss, "c" + i) == 512), 2);
        });
    }
}
