using System.Collections.Generic;
using System.Linq;
using JALNEDOR.Slot;
using Xunit;

public class ReelStripsTests
{
    // The reels join the server's column to the slot's strip: the symbol under the window must be the strip's own
    // neighbour of that run, wherever the run stands, overlapping runs and runs wrapping past the end included, and
    // runs holding a mystery symbol that the reels show as another.
    [Fact]
    public void AnyRunOfTheStripContinuesWithItsOwnNeighbour()
    {
        int[] strip = { 5, 8, 1, 8, 1, 16, 1, 16, 7, 1 };
        var helper = new ReelStripsHelper(new List<SlotDataReelStrips>
        {
            new SlotDataReelStrips { id = "normal", symbolIdList = new List<string> { string.Join(",", strip) } },
        }, null);
        helper.AddMysterySymbol(16, 7);
        for (int n = 3; n <= 5; n++)
            for (int k = 0; k < strip.Length; k++)
            {
                var window = Enumerable.Range(k, n).Select(i => strip[i % strip.Length]).ToList();
                var reel = helper.CreateReelStrips(0, window);
                Assert.Equal(strip[(k + strip.Length - 1) % strip.Length], reel.reelStripsSymbolInfoList[n].originID);
            }
    }
}
