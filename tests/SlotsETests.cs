using System.Linq;
using Caltador;
using JALNEDOR.Slot;
using UnityEngine;
using Xunit;

// Slots 28, 29 and 30: each entered from the lobby, its grids dealt by the server stand-in.
public class SlotsETests
{

    [Fact]
    public void Slot28FullGaugeOpensTheTilePickThenTheJackpotPopup()
    {
        var slot = (Caltador.Slot.Slot28.Slot28)TestSetup.EnterSlot(28).slot;
        // Ten fortune boxes (1024) on reels 1 to 4, no line from reel 0: they fill the gauge, which pays a jackpot.
        var boxes = new[] { 1, 1024, 1024, 1024, 1024, 2, 1024, 1024, 1024, 1024, 4, 1024, 1024, 8, 16 };
        ulong before = User.Instance.coin.Value;
        long win = (long)TestSetup.Spin(boxes)["win"];
        var game = slot.GetComponentInChildren<Caltador.Slot.Slot28.Slot28_Minigame>(true);
        Assert.True(Engine.RunUntil(() => game.m_IsMinigameReady, 30));
        // The player picks tiles until three alike.
        for (int i = 0; i < 12 && game.m_IsMinigameReady; i++) { Engine.Click("m_Buttons" + i); Engine.Run(0.3f); }
        Assert.True(Engine.RunUntil(() => Engine.Tree().Contains("Slot28_JackpotPopup"), 30));
        Assert.True(Engine.RunUntil(() => Engine.Tree().Contains(win.ToString("n0")), 10));
        Engine.Run(1.5f);
        Assert.True(Engine.Click("m_Collect") || Engine.Click("m_Share"));
        Assert.True(Engine.RunUntil(() => TestSetup.Idle(slot) && !game.gameObject.activeSelf, 60));
        Assert.Equal(before - slot.model.totalBet.Value + (ulong)win, User.Instance.coin.Value);
    }

    [Fact]
    public void Slot29TheFourthGoldPigFillsItsPanelAndTurnsThePigsWild()
    {
        var slot = TestSetup.EnterSlot(29).slot;
        const int B = 60000;   // the blank between symbols on the reels
        // Three scatters (4096) start free spins; the first lands three gold pigs (66048), the second the fourth, mid reel 2.
        TestSetup.Spin(new[] { 4096, B, 4096, B, 4096, B, 1, B, 2, B, 4, B, 8, B, 16 },
            new[] { 66048, B, 66048, B, 66048, B, 2, B, 4, B, 8, B, 16, B, 32 }, new[] { B, B, B, B, B, 32, 64, 66048, 1, 2, B, B, B, B, B });
        // The fourth completes the pig's panel, then the pig turns wild (1024); the symbol beside it stays.
        Assert.True(Engine.RunUntil(() => GameObject.Find("b1_face")?.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationState.GetCurrent(0)?.Animation.Name == "complit", 90));
        Assert.True(Engine.RunUntil(() => slot.reelController.GetReel(2).GetSymbol(1, false).ID == 1024, 10));
        Assert.Equal(64, slot.reelController.GetReel(1).GetSymbol(1, false).ID);
    }

    [Fact]
    public void Slot30CoinsLockForTheBonusRespinsAndTheHudCountsThem()
    {
        var slot = TestSetup.EnterSlot(30).slot;
        var hud = slot.GetComponentInChildren<Caltador.Slot.Slot30.Slot30_BonusHUD>(true);
        var tab = hud.transform.Find("m_RespinTab").gameObject;
        const int C = 4096, B = 2048;
        // Six coins, none on reel 1 so no line pays: three respins that land none end the round.
        var six = new[] { C, 1, C, C, 4, 8, 2, C, 16, 32, C, 4, 2, C, 16 };
        var none = Enumerable.Repeat(B, 15).ToArray();
        ulong before = User.Instance.coin.Value;
        TestSetup.Spin(six, none, none, none);
        Assert.True(Engine.RunUntil(() => slot.model.mode.Value == "bonus" && slot.reelController.GetReel(0).IsStickySymbol(2), 30));
        Assert.True(tab.activeSelf);
        var counted = new System.Collections.Generic.List<string>();
        var text = hud.transform.Find("m_TxtRespinCnt").GetComponent<UnityEngine.UI.Text>();
        Assert.True(Engine.RunUntil(() =>
        {
            if (counted.LastOrDefault() != text.text) counted.Add(text.text);
            return slot.model.mode.Value == "normal" && TestSetup.Idle(slot);
        }, 90));
        Assert.Equal(new[] { "3", "2", "1" }, counted.Take(3));
        Assert.False(tab.activeSelf);
        ulong won = slot.model.spinResult.Value.totalWinCoin;
        Assert.True(won > 0);
        Assert.Equal(before - slot.model.totalBet.Value + won, User.Instance.coin.Value);
    }
}
