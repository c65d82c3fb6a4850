// Stand-in for the game server: paying again a spin whose grid a slot's own rule changed (held, converted or sticky cells).
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // Pays the grid g in place of the drawn one: coins, pays, win and totals follow. With dropFree the free spins the
        // drawn grid's scatters gave are taken back (the slot's rule gives its own). A mul of 0 pays nothing.
        static void Rescore(User u, SlotSession ss, int[] g, JsonObject res, bool next, int mul, bool dropFree)
        {
            var s = s_Spun;
            long total = ss.lineBet * s.lines.Count, old = L(res, "win");
            if (dropFree)
            {
                int given = ((JsonArray)res["pays"]).Sum(p => (int)L(p, "freegame"));
                if (next) ss.freeTotal -= given;
                else if (given > 0) { ss.freeTotal = 0; res["freegame"] = 0; }
            }
            var pays = new JsonArray();
            int free;
            bool five = false;
            long win = mul == 0 ? 0 : Eval(s, g, ss.lineBet, total, mul, pays, out free, out five);
            if (dropFree) foreach (var p in pays) p["freegame"] = 0;
            u.coin += win - old;
            if (next) ss.totWin += win - old;
            res["pays"] = pays; res["win"] = win; res["earn"] = win.ToString(); res["coin"] = u.coin; res["totwin"] = ss.totWin;
            res["fivekind"] = five ? 1 : 0; res["win_type"] = win >= total * 50 ? 3 : win >= total * 25 ? 2 : win >= total * 10 ? 1 : 0;
            res["freespin"] = ss.freeTotal;
        }
    }
}
