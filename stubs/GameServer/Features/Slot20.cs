// Stand-in for the game server: Slot20's cascades (each winning spin plays a further respin) and the dragon that hatches on the chain.
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // A win keeps the chain going one more respin; the 4th cascade (3rd in free spins) hatches a dragon of type 1 to 4 on a cell.
        static readonly bool s_Slot20 = Feature(20, (u, ss, grid, res, next) =>
        {
            long chain;
            ss.state.TryGetValue("cascade", out chain);
            if (!next) chain = 0;
            bool win = res["pays"].AsArray().Count > 0;
            var ex = new JsonObject { ["cascadecount"] = win ? ++chain : chain };
            if (win && chain == (ss.InFreeSpins ? 3 : 4))
            {
                ex["dragontype1"] = 1 + s_Rand20.Next(4);
                ex["dragonpos1"] = 1 << s_Rand20.Next(grid.Length);
            }
            res["caltador_extras"] = ex;
            ss.respinLeft = win && chain < 10 ? 1 : 0;
            res["respin"] = ss.respinLeft;
            if (ss.respinLeft == 0) chain = 0;
            ss.state["cascade"] = chain;
        });
        static readonly System.Random s_Rand20 = new System.Random();
    }
}
