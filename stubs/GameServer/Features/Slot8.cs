// Stand-in for the game server: slot 8's own rule, the sun and moon nudge of the side reels and the jackpot line.
namespace GameServer
{
    public sealed partial class Server
    {
        // Moon (64) or sun (512) on the centre of reel 1 nudges each side reel whose centre holds the jackpot symbol
        // (32768) by one row: the moon brings the row below onto the centre, the sun the row above (the client moves the
        // reels the same way and lights the symbols moved in). The nudged grid is paid; three jackpot symbols on a line
        // pay the jackpot (1000 line bets, what the client calls a jackpot).
        static readonly bool s_Slot8 = Feature(8, (u, ss, grid, res, next) =>
        {
            var s = s_Spun;
            int mid = s.rows / 2, centre = grid[s.Cell(1, mid)];
            var g = (int[])grid.Clone();
            bool moved = false;
            if (centre == 64 || centre == 512)
                foreach (int reel in new[] { 0, s.cols - 1 })
                {
                    if (grid[s.Cell(reel, mid)] != 32768) continue;
                    int d = centre == 64 ? 1 : -1;
                    for (int row = 0; row < s.rows; row++)
                    {
                        int from = (row + d + s.rows) % s.rows, sym = grid[s.Cell(reel, from)];
                        // A jackpot symbol does not scroll in again at the far end: the client shows the one that was
                        // next to the centre on the other side there.
                        g[s.Cell(reel, row)] = sym == 32768 && from != row + d ? grid[s.Cell(reel, mid - d)] : sym;
                    }
                    moved = true;
                }
            if (moved) Rescore(u, ss, g, res, next, ss.choiceMul, false);
            LineJackpot(u, ss, g, res, next, 32768, 1000);
        });
    }
}
