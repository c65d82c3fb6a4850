using System;
using System.Linq;
using Caltador;
using JALNEDOR.Slot;
using LitJson;
using UnityEngine;
using Xunit;

// Slots 23, 24, 26 and 27: each entered from the lobby, its grids dealt by the server stand-in.
public class SlotsDTests
{
    static readonly int[] Plain = { 1, 2, 4, 8, 16, 32, 64, 128, 1, 2, 4, 8, 16, 32, 64 };

    [Fact]
    public void Slot23FreeSpinsOfTheClonedReelsPlayThroughARetrigger()
    {
        var slot = (Caltador.Slot.Slot23.Slot23)TestSetup.EnterSlot(23).slot;
        var plain = TestSetup.Grid(slot, "choice2", 1024);
        // Scatters (1024) on reels 1 to 3; then the free spins of choice 2: the first (the choice's answer) plain, the
        // second a scatter on reel 1, which the cloned reels 2 and 3 repeat, then plain ones.
        var grids = new[] { TestSetup.Grid(slot, "normal", 1024, (1, 1024, 0), (2, 1024, 0), (3, 1024, 0)), plain,
            TestSetup.Grid(slot, "choice2", 1024, (1, 1024, 0)) };
        // The free spins the client plays (the choice's answer the first), and the most the server gave.
        int played = 0, given = 0;
        Action<Caltador.Net.CFHTTPResponse> free = r => { played++; given = Math.Max(given, (int)r.json["freespin"]); };
        Caltador.Net.CFHTTPManager.Instance.AddListener(slot, "choice", free);
        Caltador.Net.CFHTTPManager.Instance.AddListener(slot, "next", free);
        TestSetup.Spin(grids.Concat(Enumerable.Repeat(plain, 18)).ToArray());
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_BtnChoice2") != null, 60));
        Assert.True(Engine.Click("m_BtnChoice2"));
        Assert.True(Engine.RunUntil(() => slot.bRetrigger, 60));
        Assert.Equal("choice2", slot.model.mode.Value);
        Assert.True(Engine.RunUntil(() => slot.model.isFreeSpinEnd.Value && !slot.bClone && slot.GetCurrentState() == SlotState.IdleState, 300));
        Caltador.Net.CFHTTPManager.Instance.RemoveListener(slot, "choice");
        Caltador.Net.CFHTTPManager.Instance.RemoveListener(slot, "next");
        // The retrigger's free spins are played too: as many as the server gave.
        Assert.Equal(given, played);
    }

    // A big win on the first free spin, which the choice answers, opens the win popup once.
    [Fact]
    public void Slot23BigWinOnTheChoicesFreeSpinOpensOneWinPopup()
    {
        var slot = (Caltador.Slot.Slot23.Slot23)TestSetup.EnterSlot(23).slot;
        int opened = 0;
        JALNEDOR.Popup.PopupManager.EventPopupDelegate count = p => { if (p.name == "Slot23_SlotWinPopup") opened++; };
        JALNEDOR.Popup.PopupManager.Instance.EventOpenPopup += count;
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 1024, (1, 1024, 0), (2, 1024, 0), (3, 1024, 0)), Enumerable.Repeat(1, 15).ToArray());
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_BtnChoice1") != null, 60));
        Assert.True(Engine.Click("m_BtnChoice1"));
        Assert.True(Engine.RunUntil(() => slot.model.freeSpinCount.Value == 1 && TestSetup.Idle(slot), 120));
        JALNEDOR.Popup.PopupManager.Instance.EventOpenPopup -= count;
        Assert.Equal(1, opened);
    }

    // The top win tier (all alike) opens the slot's win popup counting up to the win, lights the hit texts and pays.
    [Fact]
    public void Slot26WinTierOpensItsWinPopupLightsTheHitTextAndPays()
    {
        var slot = TestSetup.EnterSlot(26).slot;
        ulong coin = User.Instance.coin.Value;
        var answer = TestSetup.Spin(Enumerable.Repeat(1, 15).ToArray());
        Assert.True(Engine.RunUntil(() => Engine.Tree().Contains("Slot26_SlotWinPopup"), 10));
        Assert.True(Engine.RunUntil(() => Engine.Tree().Contains(((long)answer["win"]).ToString("#,#0")), 10));
        Assert.True(Engine.RunUntil(() => slot.GetCurrentState() == SlotState.IdleState, 30));
        Assert.True(slot.reelController.GetReel(0).transform.localPosition.x < slot.reelController.GetReel(4).transform.localPosition.x);
        Assert.Equal(3005, slot.reelController.GetReel(2).GetSymbol(1, true).transform.Find("hitText").GetComponent<MeshRenderer>().material.renderQueue);
        Assert.Equal(coin - slot.model.totalBet.Value + (ulong)(long)answer["win"], User.Instance.coin.Value);
    }

    // Six coins start the coin hold-and-spin: the coin reels play the server's rounds out, the main reels take the final
    // coins, and the player gets what the server paid.
    [Fact]
    public void Slot27SixCoinsPlayTheCoinBonusOutPayAndReturnToTheReels()
    {
        var slot = TestSetup.EnterSlot(27).slot;
        ulong coin = User.Instance.coin.Value;
        var answer = TestSetup.Spin(new[] { 32768, 32768, 4, 8, 16, 32, 64, 4096, 65536, 32768, 131072, 2, 4, 8, 16 });
        Assert.True(Engine.RunUntil(() => slot.reelController.name == "CoinReelController", 30));
        Assert.True(Engine.RunUntil(() => slot.reelController.name == "ReelController" && slot.GetCurrentState() == SlotState.IdleState, 300));
        // The main reels take the final coins; where the rounds filled the board, the grand shows the plain coin (4000) on each.
        bool full = Enumerable.Range(0, 15).All(c => (long)answer["extras"][c] != 0);
        for (int c = 0; c < 15; c++)
            if ((long)answer["extras"][c] >= 32768) Assert.Equal(full ? 4000 : (int)answer["extras"][c], slot.reelController.GetReel(c % 5).GetSymbol(2 - c / 5, true).ID);
        Assert.Equal(coin - slot.model.totalBet.Value + (ulong)(long)answer["win"], User.Instance.coin.Value);
    }

    // A spin that fills the board with coins wins the grand jackpot at once: its popup opens, it pays what the server paid
    // and the slot returns to the reels.
    [Fact]
    public void Slot27FullBoardOfCoinsPaysTheGrandAndReturnsToTheReels()
    {
        var slot = TestSetup.EnterSlot(27).slot;
        ulong coin = User.Instance.coin.Value;
        var answer = TestSetup.Spin(Enumerable.Repeat(32768, 15).ToArray());
        Assert.True(Engine.RunUntil(() => Engine.Tree().Contains("Slot27_JackpotPopup"), 60));
        Assert.True(Engine.RunUntil(() => slot.reelController.name == "ReelController" && slot.GetCurrentState() == SlotState.IdleState, 60));
        Assert.Equal(coin - slot.model.totalBet.Value + (ulong)(long)answer["win"], User.Instance.coin.Value);
    }

    // Three scatters give six free spins on the big board: one 3x3 reel between reels 1 and 5, which stop on the server's grid.
    [Fact]
    public void Slot27FreeSpinsPlayOnTheBigBoard()
    {
        var slot = TestSetup.EnterSlot(27).slot;
        JsonData first = null;
        Caltador.Net.CFHTTPManager.Instance.AddListener(slot, "next", r => first = first ?? r.json);
        var scatters = new[] { 1024, 2048, 4, 2048, 16, 2048, 64, 1024, 128, 2048, 2, 2048, 8, 2048, 1024 };
        TestSetup.Spin(scatters, Plain, Plain, Plain, Plain, Plain, Plain);
        Assert.True(Engine.RunUntil(() => first != null && slot.GetCurrentState() == SlotState.ResultState, 60));
        Caltador.Net.CFHTTPManager.Instance.RemoveListener(slot, "next");
        Assert.Equal("BigReelController", slot.reelController.name);
        Assert.Equal(3, slot.reelController.GetCount());
        int big = (int)first["syms"][1];
        Assert.Equal(big == 1 ? 10 : big + 1, slot.reelController.GetReel(1).GetSymbol(0).ID);
        for (int r = 0; r < 3; r++)
        {
            Assert.Equal((int)first["syms"][r * 5], slot.reelController.GetReel(0).GetSymbol(2 - r).ID);
            Assert.Equal((int)first["syms"][r * 5 + 4], slot.reelController.GetReel(2).GetSymbol(2 - r).ID);
        }
        Assert.True(Engine.RunUntil(() => slot.reelController.name == "ReelController" && slot.model.mode.Value == "normal" && slot.GetCurrentState() == SlotState.IdleState, 200));
    }

    [Fact]
    public void Slot24FullGaugeWalksTheMapAndPlaysThePickGame()
    {
        var slot = TestSetup.EnterSlot(24).slot;
        // Twelve compasses (4096, 4 points each) on reels 1 to 4 and no line from reel 0: the third such spin fills the gauge's 120.
        var compasses = new[] { 1, 4096, 4096, 4096, 4096, 2, 4096, 4096, 4096, 4096, 8, 4096, 4096, 4096, 4096 };
        TestSetup.Spin(compasses);
        TestSetup.Spin(compasses);
        var answer = TestSetup.Spin(compasses);
        long win = (long)answer["win"];
        Assert.True(Engine.RunUntil(() => Engine.Tree().Contains("Slot24_BonusMapPopup"), 60));
        // The player picks until one gauge has three (the panel takes a pick only while its buttons are open); the win shows and is paid.
        int pick = 0;
        Assert.True(Engine.RunUntil(() => Engine.Click("Pick" + (pick++ % 12) + "Button") && false || Engine.Tree().Contains("Slot24_BonusWinPopup"), 90));
        Assert.True(Engine.RunUntil(() => Engine.Tree().Contains(win.ToString("n0")), 10));
        Assert.True(Engine.RunUntil(() => !Engine.Tree().Contains("Slot24_BonusWinPopup") && slot.GetCurrentState() == SlotState.IdleState, 30));
        // The coins are the server's: the bet, the win and any level-up or quest reward on the way.
        Assert.True(Engine.RunUntil(() => User.Instance.coin.Value == (ulong)(long)answer["coin"], 10));
    }
}
