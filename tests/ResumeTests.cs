using System.Linq;
using Caltador;
using JALNEDOR.Slot;
using UnityEngine;
using Xunit;

// A round left unfinished (the game closed) and resumed after a new login, through the lobby, the loading scene and the server.
public class ResumeTests
{
    [Fact]
    public void ResumedFreeSpinsCreditEachWinOnce()
    {
        var slot = TestSetup.EnterSlot(3).slot;
        string device = Settings.deviceUniqueIdentifier;
        // Slot 3 (blank 1): scatters (256) on reels 0, 2 and 4 give 10 free spins; the first two pay three 2s on the middle line.
        var win = new[] { 1, 1, 1, 1, 1, 2, 2, 2, 4, 8, 1, 1, 1, 1, 1 };
        var plain = new[] { 1, 1, 1, 1, 1, 2, 4, 8, 16, 32, 1, 1, 1, 1, 1 };
        TestSetup.Spin(new[] { new[] { 256, 32, 256, 1, 256, 1, 1, 1, 128, 1, 2, 2, 32, 1, 16 }, win, win }.Concat(Enumerable.Repeat(plain, 8)).ToArray());
        Assert.True(Engine.RunUntil(() => slot.model.freeSpinCount.Value == 2, 60));
        // The game closes and starts again: the free spins go on where they were, and the client credits their total at the end.
        slot = TestSetup.EnterSlot(3, device).slot;
        Assert.True(Engine.RunUntil(() => slot.model.isFreeSpinEnd.Value && slot.GetCurrentState() == SlotState.IdleState, 200));
        ulong shown = User.Instance.coin.Value;
        // The server's balance, read by one more login, is the one the player saw.
        TestSetup.GuestInLobby(device);
        Assert.Equal(shown, User.Instance.coin.Value);
    }
}
