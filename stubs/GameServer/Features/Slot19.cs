// Stand-in for the game server: Slot19's wanted posters, the H1G symbols collected in free spins.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public sealed partial class Server
    {
        // In free spins each H1 symbol (1) that lands is an H1G for the posters: extras marks them cell by cell (0: none) and
        // the round's count (16 fill the four posters) is kept for a re-entry, whose enter answer carries it as extras[0].
        static readonly bool s_Slot19 = Feature(19, (u, ss, grid, res, next) =>
        {
            if (!next) { ss.state["h1g"] = 0; return; }
            ss.state["h1g"] = ss.state.GetValueOrDefault("h1g") + grid.Count(x => x == 1);
            res["extras"] = Arr(grid.Select(x => x == 1 ? 1 : 0));
        });

        static readonly bool s_Slot19Enter = OnEnter(19, (u, ss, res) =>
        {
            if (ss.InFreeSpins) res["extras"] = Arr(new[] { ss.state.GetValueOrDefault("h1g") });
        });
    }
}
