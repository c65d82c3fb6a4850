// Stand-in for the game server: slot 6's own rule, three jackpot symbols (32) on a line pay its jackpot.
namespace GameServer
{
    public sealed partial class Server
    {
        // The client calls a win of 1000 line bets or more a jackpot (popup and symbol effects).
        static readonly bool s_Slot6 = Feature(6, (u, ss, grid, res, next) => LineJackpot(u, ss, grid, res, next, 32, 1000));
    }
}
