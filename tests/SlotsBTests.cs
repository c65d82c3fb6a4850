using System;
using Caltador;
using JALNEDOR.Slot;
using UnityEngine;
using Xunit;

// Slots 12 and 14 to 17: each entered from the lobby, its grids dealt by the server stand-in.
public class SlotsBTests
{
    static Symbol Cell(SlotMachine slot, int reel, int row) => slot.reelController.GetReel(reel).GetSymbol(row, true);
    static bool Sticky(SlotMachine slot, int reel, int row) => slot.reelController.GetReel(reel).IsStickySymbol(row);
    // Slots 12 and 15 strips alternate symbol and blank (32768), so each column deals symbol/blank/symbol or blank/symbol/blank.
    const int B = 32768;

    [Fact]
    public void Slot12FreeSpinsTurnTheChangedCellsWild()
    {
        var slot = TestSetup.EnterSlot(12).slot;
        // Three scatters (2048) start free spins; on the first, the high 128 beside a wild (1024) turns wild, the 256 apart does not.
        TestSetup.Spin(new[] { 2048, B, 2048, B, 2048, B, 64, B, 1, B, 4, B, 16, B, 64 }, new[] { B, B, B, B, B, 16, 1024, 128, 1, 256, 2, B, 4, B, 8 });
        Assert.True(Engine.RunUntil(() => Cell(slot, 2, 1).GetComponent<Caltador.Slot.Slot12.Slot12_SymbolStateDisplay>().HitWild, 60));
        Assert.Equal(1, slot.model.freeSpinCount.Value);
        Assert.False(Cell(slot, 4, 1).GetComponent<Caltador.Slot.Slot12.Slot12_SymbolStateDisplay>().HitWild);
    }

    [Fact]
    public void Slot14ClonedReelsAndTheBigWinPopupWithSkip()
    {
        var slot = (Caltador.Slot.Slot14.Slot14)TestSetup.EnterSlot(14).slot;
        ulong before = User.Instance.coin.Value;
        // Reel 1 repeats reel 0; reel 2 differs by a wild (1024): 2s pay on every line.
        var win = (ulong)(long)TestSetup.Spin(new[] { 2, 2, 2, 8, 16, 2, 2, 1024, 1, 4, 2, 2, 2, 32, 64 })["win"];
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_SkipButton") != null, 30));
        Assert.True(slot.reelCloneInfo.ContainsIndex(1));
        Assert.False(slot.reelCloneInfo.ContainsIndex(2));
        Assert.Equal(2, slot.hitEffectNum);
        Assert.True(Engine.Click("m_SkipButton"));
        Assert.True(Engine.RunUntil(() => slot.GetCurrentState() == SlotState.IdleState, 30));
        Assert.Equal(before - slot.model.totalBet.Value + win, User.Instance.coin.Value);
    }

    [Fact]
    public void Slot15StickyWildsInFreeSpinsOnReentry()
    {
        string device = "slot-15-" + Guid.NewGuid().ToString("N");
        var slot = TestSetup.EnterSlot(15, device).slot;
        // Three scatters (2048) start free spins; the first lands one on the middle of reel 2, the second none.
        TestSetup.Spin(new[] { 2048, B, 2048, B, 2048, B, B, B, B, B, 1, B, 2, B, 4 },
            new[] { B, B, B, B, B, 32, 64, 2048, 1, 2, B, B, B, B, B }, new[] { B, B, B, B, B, 32, 64, 128, 1, 2, B, B, B, B, B });
        Assert.True(Engine.RunUntil(() => Sticky(slot, 2, 1), 60));
        // The game is closed and started again: back in the slot, the next free spin keeps the wild.
        slot = TestSetup.EnterSlot(15, device).slot;
        Assert.True(slot.model.isFreeSpin.Value);
        Assert.True(Engine.RunUntil(() => Sticky(slot, 2, 1), 60));
        Assert.Equal(16384, Cell(slot, 2, 1).ID);
        Assert.False(Sticky(slot, 1, 1));
    }

    [Fact]
    public void Slot16HoneyRoundHoldsItsCellsAndItsGaugeGrantsTheFreeSpinsOnce()
    {
        var slot = (Caltador.Slot.Slot16.Slot16)TestSetup.EnterSlot(16).slot;
        var count = slot.uiController.transform.Find("m_FreeSpinCount").GetComponent<JALNEDOR.UI.AnimatedNumberCount>().text;
        // Three honey symbols (256) and three scatters (512) lock and start three respins, which bring nothing new.
        var plain = new[] { 1, 2, 4, 8, 16, 32, 64, 128, 1, 2, 4, 8, 16, 32, 64 };
        TestSetup.Spin(new[] { 256, 512, 256, 512, 256, 32, 64, 128, 1, 2, 4, 8, 512, 16, 32 }, plain, plain, plain);
        Assert.True(Engine.RunUntil(() => Sticky(slot, 0, 2) && Sticky(slot, 2, 0), 30));
        Assert.True(Engine.RunUntil(() => JALNEDOR.Popup.PopupManager.Instance.GetPopup<Caltador.Slot.Slot16.Slot16_FreespinsPopup>() != null, 120));
        Assert.Equal(256, slot.model.spinResult.Value.symbols[0][0]);
        // Three scatters give the free spins the server sent, shown once by the gauge.
        int free = slot.model.spinResult.Value.freeSpin;
        Assert.True(free > 0);
        Assert.Equal(free, slot.model.freeSpins.Value);
        Assert.Equal(free.ToString(), count.text);
    }

    [Fact]
    public void Slot17HeldWildMovesLeftOnTheServersGridAndPays()
    {
        var slot = (Caltador.Slot.Slot17.Slot17)TestSetup.EnterSlot(17).slot;
        // Windows of the reel strips, row by row: scatters (1024) on reels 0 to 2; in the first free spin a wild (512) in
        // the middle of reel 2; in the second 4s in the middle of reels 0 and 2, and reels 2 to 4 alike, a block of 4s.
        TestSetup.Spin(new[] { 1024, 1024, 1024, 64, 4, 16, 32, 16, 128, 16, 256, 1, 128, 64, 1 },
            new[] { 8, 128, 256, 256, 1, 4, 64, 512, 32, 64, 4, 8, 64, 64, 4 },
            new[] { 4, 128, 4, 4, 4, 4, 64, 4, 4, 4, 8, 8, 4, 4, 4 });
        Assert.True(Engine.RunUntil(() => slot.model.freeSpinCount.Value == 2 && slot.GetCurrentState() == SlotState.IdleState, 60));
        // The reels stand side by side, left to right.
        Assert.True(slot.reelController.GetReel(0).transform.localPosition.x < slot.reelController.GetReel(4).transform.localPosition.x);
        // The wild held from the first free spin moved to reel 1, where the server pays it: 4, wild, 4 on the middle line.
        Assert.Equal(512, slot.model.spinResult.Value.symbols[1][1]);
        Assert.Contains(slot.model.spinResult.Value.paylineHitDataList, p => p.line == 0);
        Assert.True(Sticky(slot, 1, 1));
        Assert.False(Sticky(slot, 2, 1));
        var exp = slot.reelController.GetReel(2).GetComponent<Caltador.Slot.Slot17.Slot17_SymbolExpDisplay>();
        Assert.True(exp.m_Expanding);
        Assert.Equal(3, exp.m_Swap_scale);
    }

    [Fact]
    public void Slot15AFullPotPlaysTheBoxGameAndPaysIt()
    {
        var slot = TestSetup.EnterSlot(15).slot;
        // Twelve bonus symbols (1024) on reels 1 to 4 and none on reel 0, so no line pays: the fifth such spin makes 60.
        var bonus = new[] { 1, 1024, 1024, 1024, 1024, 2, 1024, 1024, 1024, 1024, 4, 1024, 1024, 1024, 1024 };
        for (int i = 0; i < 4; i++) TestSetup.Spin(bonus);
        Assert.True(Engine.RunUntil(() => slot.GetCurrentState() == SlotState.IdleState, 30));
        ulong before = User.Instance.coin.Value;
        long pay = (long)TestSetup.Spin(bonus)["extras"][28];
        Assert.True(Engine.RunUntil(() => Engine.Click("m_BtnStart"), 30));
        // The player opens boxes until the picks run out; the win popup shows the pot's pay, which the coins then take.
        int box = 0;
        Assert.True(Engine.RunUntil(() => Engine.Click("Box" + box++ % 10) && false || 
            GameObject.Find("Slot15_MinigameWinPopup")?.transform.Find("m_WinCoinText").GetComponent<UnityEngine.UI.Text>().text == pay.ToString("#,#0"), 90));
        Assert.True(Engine.RunUntil(() => slot.GetCurrentState() == SlotState.IdleState, 60));
        Assert.Equal(before - slot.model.totalBet.Value + (ulong)pay, User.Instance.coin.Value);
    }
}
