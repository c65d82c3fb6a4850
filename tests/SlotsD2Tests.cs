using System.Linq;
using Caltador;
using Caltador.Lobby;
using Caltador.Slot;
using JALNEDOR;
using JALNEDOR.Slot;
using LitJson;
using UnityEngine;
using Xunit;

// Slots 28, 29 and 30: each is entered the way GameScene joins it (SlotsBScene answers its spins) and fed spin answers.
public class SlotsD2Tests
{
    const ulong Coin = 1000000;
    const string Progs = ",\"progn\":5,\"progs\":[50000,10000,5000,2000,1000]";

    static string Enter(int kind, string free = "\"freegame\":0,\"freespin\":0,\"freeindx\":0,\"extras\":[]") =>
        "{\"kind\":" + kind + ",\"payline\":1,\"paylines\":[[5,6,7,8,9]],\"betchans\":[[1,2,5,10]],\"bet\":10,\"totwin\":0," + free + Progs + "}";

    static string Spin(int kind, int[] syms, string pays = "", string more = "", string free = "\"freegame\":0,\"freespin\":0,\"freeindx\":0") =>
        "{\"kind\":" + kind + ",\"ts\":" + (++s_Ts) + ",\"syms\":[" + string.Join(",", syms) + "],\"bet\":10,\"totwin\":0," + free + ",\"pays\":[" + pays + "]" + Progs + more + "}";
    static int s_Ts;

    static string Pay(int line, long pos, long pay, int free = 0) =>
        "{\"line\":" + line + ",\"pos\":" + pos + ",\"pay\":" + pay + ",\"ori\":" + pay + ",\"mul\":0,\"freegame\":" + free + ",\"bucks\":-1,\"prog\":0,\"jackpot\":-1}";

    static SlotMachine Join(int kind, string enter = null) =>
        SlotsBScene.Join(kind, Coin, enter ?? Enter(kind), "{\"kind\":" + kind + ",\"bet\":10" + Progs + "}", seconds: 60);

    static Symbol Cell(SlotMachine slot, int reel, int row) => slot.reelController.GetReel(reel).GetSymbol(row, true);
    static string Free(int freegame, int total, int index) => "\"freegame\":" + freegame + ",\"freespin\":" + total + ",\"freeindx\":" + index;

    [Fact]
    public void Slot28FullGaugeOpensTheTilePickThenTheJackpotPopup()
    {
        var slot = (Caltador.Slot.Slot28.Slot28)Join(28);
        var boxes = new[] { 1024, 1, 2, 4, 1024, 8, 1024, 16, 1024, 32, 1, 2, 1024, 4, 8 };
        long pos = 0;
        for (int i = 0; i < boxes.Length; i++) if (boxes[i] == 1024) pos |= 1L << i;
        // A line -2 pay equal to progs[3] is the MINOR jackpot.
        SlotsBScene.answers.Enqueue(Spin(28, boxes, Pay(-2, pos, 2000), ",\"gauge\":0"));
        slot.Spin();
        var game = slot.GetComponentInChildren<Caltador.Slot.Slot28.Slot28_Minigame>(true);
        Assert.True(Engine.RunUntil(() => game.m_IsMinigameReady, 30));
        // The player picks tiles until the third MINOR.
        for (int i = 0; i < 12 && game.m_IsMinigameReady; i++) { Engine.Click("m_Buttons" + i); Engine.Run(0.3f); }
        Assert.True(Engine.RunUntil(() => Engine.Tree().Contains("Slot28_JackpotPopup"), 30));
        Engine.Run(1.5f);
        Assert.True(Engine.Click("m_Collect") || Engine.Click("m_Share"));
        Assert.True(Engine.RunUntil(() => slot.GetCurrentState() == SlotState.IdleState && !game.gameObject.activeSelf, 60));
        Assert.Equal(Coin - slot.model.totalBet.Value + 2000, User.Instance.coin.Value);
    }

    [Fact]
    public void Slot29TheFourthGoldPigFillsItsPanelAndTurnsThePigsWild()
    {
        // Re-entry in free spins with three of the first gold pigs (66048) already collected.
        var slot = Join(29, Enter(29, Free(1, 5, 2) + ",\"extras\":[3,0,0,0]"));
        const int B = 60000;   // the blank between symbols on the reels
        var grid = new[] { B, B, B, B, B, 32, 64, 66048, 1, 2, B, B, B, B, B };
        SlotsBScene.answers.Enqueue(Spin(29, grid, "", ",\"extras\":[4,0,0,0]", Free(1, 5, 3)));
        Assert.True(Engine.RunUntil(() => SlotsBScene.log.Contains("next") && slot.model.freeSpinCount.Value == 3 && slot.GetCurrentState() == SlotState.IdleState, 60));
        Assert.Equal(1024, slot.reelController.GetReel(2).GetSymbol(1, false).ID);
        Assert.Equal(64, slot.reelController.GetReel(1).GetSymbol(1, false).ID);
        Assert.Equal(4, slot.model.spinResult.Value.extras[0]);
    }

    [Fact]
    public void Slot30CoinsLockForTheBonusRespinsAndTheHudCountsThem()
    {
        var slot = Join(30);
        var hud = slot.GetComponentInChildren<Caltador.Slot.Slot30.Slot30_BonusHUD>(true);
        Assert.Contains("50,000", Engine.Tree());
        int C = 4096;
        var six = new[] { C, 1, 2, C, 4, 8, C, C, 16, 32, 1, C, 2, C, 4 };
        string locked = ",\"extras\":[" + string.Join(",", six.Select(x => x == C ? C : 0)) + "]";
        SlotsBScene.answers.Enqueue(Spin(30, six, "", ",\"respin\":3" + locked));
        SlotsBScene.answers.Enqueue(Spin(30, six, "", ",\"respin\":2" + locked));
        SlotsBScene.answers.Enqueue(Spin(30, six, "", ",\"respin\":1" + locked));
        SlotsBScene.answers.Enqueue(Spin(30, six, Pay(-2, 0, 60), ",\"respin\":0,\"extras\":[]"));
        slot.Spin();
        Assert.True(Engine.RunUntil(() => slot.model.mode.Value == "bonus" && slot.reelController.GetReel(0).IsStickySymbol(2), 30));
        Assert.True(hud.transform.Find("m_RespinTab").gameObject.activeSelf);
        Assert.True(Engine.RunUntil(() => SlotsBScene.log.Count(x => x == "next") == 3 && slot.GetCurrentState() == SlotState.IdleState, 90));
        Assert.Equal("normal", slot.model.mode.Value);
        Assert.False(hud.transform.Find("m_RespinTab").gameObject.activeSelf);
        Assert.Equal(Coin - slot.model.totalBet.Value + 60, User.Instance.coin.Value);
    }
}
