// Stand-in for the game server: slot 11's own rule, three wilds on a line pay its jackpot.
namespace GameServer
{
    public sealed partial class Server
    {
        // The client calls a win of 2000 line bets or more a jackpot: a line of three wilds (64) pays exactly that.
        static readonly bool s_Slot11 = Feature(11, (u, ss, grid, res, next) => LineJackpot(u, ss, grid, res, next, 64, 2000));
    }
}
