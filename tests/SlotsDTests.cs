using System;
using System.Linq;
using Caltador;
using Caltador.Lobby;
using Caltador.Slot;
using JALNEDOR;
using JALNEDOR.Slot;
using LitJson;
using UnityEngine;
using Xunit;

// SlotsBScene with the choice request answered by the test too.
public class SlotsDScene : SlotsBScene, ISlotHandler
{
    public new void RequestSlotChoice(int choice, int kind, int betChansIndex, ulong lineBet, int lines, bool autoSpin, int lob, object debug, int[] userDefinedArr, Action<JsonData> callback)
    {
        log.Add("choice" + choice);
        if (answers.Count > 0) callback(JsonMapper.ToObject(answers.Dequeue()));
    }
}

// Slots 23, 24, 26 and 27: each is entered the way GameScene joins it and fed spin answers.
public class SlotsDTests
{
    const ulong Coin = 1000000;

    static string Enter(int kind, string more = "") =>
        "{\"kind\":" + kind + ",\"payline\":1,\"paylines\":[[5,6,7,8,9]],\"betchans\":[[1,2,5,10]],\"bet\":10,\"totwin\":0,\"freegame\":0,\"freespin\":0,\"freeindx\":0,\"extras\":[]" + more + "}";

    // A spin answer: the grid row by row from the top, then the pays and any further fields.
    static string Spin(int kind, int[] syms, string pays = "", string more = "", string free = "\"freegame\":0,\"freespin\":0,\"freeindx\":0") =>
        "{\"kind\":" + kind + ",\"ts\":" + (++s_Ts) + ",\"syms\":[" + string.Join(",", syms) + "],\"bet\":10,\"totwin\":0," + free + ",\"pays\":[" + pays + "]" + more + "}";
    static int s_Ts;

    static string Pay(int line, long pos, long pay, int free = 0) =>
        "{\"line\":" + line + ",\"pos\":" + pos + ",\"pay\":" + pay + ",\"ori\":" + pay + ",\"mul\":0,\"freegame\":" + free + ",\"bucks\":-1,\"prog\":0,\"jackpot\":-1}";

    static SlotMachine Join(int kind, string enter = null) =>
        SlotsBScene.Join(kind, Coin, enter ?? Enter(kind), "{\"kind\":" + kind + ",\"bet\":10}", "SlotsDScene", 60);

    static string Free(int freegame, int total, int index) => "\"freegame\":" + freegame + ",\"freespin\":" + total + ",\"freeindx\":" + index;
    static readonly int[] Plain = { 1, 2, 4, 8, 16, 32, 64, 128, 1, 2, 4, 8, 16, 32, 64 };

    // A grid, row by row, of windows of the mode's strips: on the named reels the window that starts with id, elsewhere one without it.
    static int[] Window(SlotMachine slot, string mode, int id, params int[] reels)
    {
        var strips = slot.model.reelStripList.First(s => s.id == mode).symbolIdList;
        var grid = new int[15];
        for (int c = 0; c < 5; c++)
        {
            var st = Array.ConvertAll(strips[c].Split(','), int.Parse);
            int k = reels.Contains(c) ? Array.IndexOf(st, id) : Enumerable.Range(0, st.Length).First(i => Enumerable.Range(i, 3).All(j => st[j % st.Length] != id));
            for (int r = 0; r < 3; r++) grid[r * 5 + c] = st[(k + r) % st.Length];
        }
        return grid;
    }

    [Fact]
    public void Slot23FreeSpinsOfTheClonedReelsPlayThroughARetrigger()
    {
        var slot = (Caltador.Slot.Slot23.Slot23)TestSetup.EnterSlot(23).slot;
        var plain = Window(slot, "choice2", 1024);
        // Scatters (1024) on reels 1 to 3; then the free spins of choice 2: the first (the choice's answer) plain, the
        // second a scatter on reel 1, which the cloned reels 2 and 3 repeat, then plain ones.
        var grids = new[] { Window(slot, "normal", 1024, 1, 2, 3), plain, Window(slot, "choice2", 1024, 1) };
        var answer = TestSetup.Spin(grids.Concat(Enumerable.Repeat(plain, 18)).ToArray());
        Assert.Equal(10, (int)answer["freespin"]);
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_BtnChoice2") != null, 60));
        Assert.True(Engine.Click("m_BtnChoice2"));
        Assert.True(Engine.RunUntil(() => slot.bRetrigger, 60));
        Assert.Equal("choice2", slot.model.mode.Value);
        Assert.True(Engine.RunUntil(() => slot.model.isFreeSpinEnd.Value && !slot.bClone && slot.GetCurrentState() == SlotState.IdleState, 300));
        Assert.Equal(20, slot.model.freeSpins.Value);
    }

    [Fact]
    public void Slot27CoinHoldAndSpinPaysCoinsAndAJackpot()
    {
        var slot = (Caltador.Slot.Slot27.Slot27)Join(27);
        // Six coins: bet x1 (32768) at cells 0, 1 and 9, x2 (65536) at 8, x3 (131072) at 10, the minor jackpot (4096) at 7.
        var grid = new[] { 32768, 32768, 4, 8, 16, 32, 64, 4096, 65536, 32768, 131072, 2, 4, 8, 16 };
        // extras: the final coins row by row, then one round: a coin lands on cell 12 at the second spin.
        var extras = new long[] { 32768, 32768, 0, 0, 0, 0, 0, 4096, 65536, 32768, 131072, 0, 65536, 0, 0, 2, 1 << 12 };
        long pay = 10 + 10 + 10 + 20 + 30 + 20 + 2000;
        SlotsBScene.answers.Enqueue(Spin(27, grid, Pay(-3, 0, pay), ",\"progn\":5,\"progs\":[50000,10000,5000,2000,1000],\"extras\":[" + string.Join(",", extras) + "]"));
        slot.Spin();
        Assert.True(Engine.RunUntil(() => slot.reelController.name == "CoinReelController", 60));
        Assert.True(Engine.RunUntil(() => Engine.Tree().Contains("Slot27_JackpotPopup"), 120));
        Assert.True(Engine.RunUntil(() => slot.reelController.name == "ReelController" && slot.GetCurrentState() == SlotState.IdleState, 120));
        Assert.Equal(65536, slot.reelController.GetReel(2).GetSymbol(0, true).ID);
        Assert.Equal(Coin - 10 + (ulong)pay, User.Instance.coin.Value);
    }
    [Fact]
    public void Slot27FreeSpinsPlayOnTheBigBoard()
    {
        var slot = (Caltador.Slot.Slot27.Slot27)Join(27);
        // Three scatters give the free spins; on the big board one 3x3 symbol (32) covers reels 2 to 4, reel 5 shows 4, blank, 8.
        var scatters = new[] { 1024, 2048, 4, 2048, 16, 2048, 64, 1024, 128, 2048, 2, 2048, 8, 2048, 1024 };
        var big = new[] { 2048, 32, 32, 32, 4, 32, 32, 32, 32, 2048, 2048, 32, 32, 32, 8 };
        SlotsBScene.answers.Enqueue(Spin(27, scatters, Pay(-1, (1L << 0) | (1L << 7) | (1L << 14), 20, 6), "", Free(1, 1, 0)));
        SlotsBScene.answers.Enqueue(Spin(27, big, Pay(0, 15L << 5, 500), "", Free(1, 1, 1)));
        slot.Spin();
        Assert.True(Engine.RunUntil(() => SlotsBScene.log.Contains("next") && slot.GetCurrentState() == SlotState.ResultState, 60));
        Assert.Equal("BigReelController", slot.reelController.name);
        // The big board's reel 2 stops on the big form (id + 1) and its reel 3 on reel 5's symbols.
        Assert.Equal(3, slot.reelController.GetCount());
        Assert.Equal(new[] { 33, 33, 33 }, slot.model.spinResult.Value.symbols[1]);
        Assert.Equal(new[] { 4, 2048, 8 }, slot.model.spinResult.Value.symbols[2]);
        // The stopped reels show the answer's symbols, top first (the big reel has one cell).
        Assert.Equal(33, slot.reelController.GetReel(1).GetSymbol(0).ID);
        for (int r = 0; r < 3; r += 2)
            Assert.Equal(slot.model.spinResult.Value.symbols[r], Array.ConvertAll(new[] { 2, 1, 0 }, i => slot.reelController.GetReel(r).GetSymbol(i).ID));
        Assert.True(Engine.RunUntil(() => slot.reelController.name == "ReelController" && slot.GetCurrentState() == SlotState.IdleState, 120));
    }
    [Fact]
    public void Slot26BigWinLightsTheHitTextAndPays()
    {
        var slot = Join(26);
        // Five alike on the middle row, 100 times the total bet of 10.
        SlotsBScene.answers.Enqueue(Spin(26, new[] { 1, 2, 4, 8, 16, 4, 4, 4, 4, 4, 1, 2, 4, 8, 16 }, Pay(0, 31L << 5, 1000), ",\"win_type\":3"));
        slot.Spin();
        Assert.True(Engine.RunUntil(() => slot.GetCurrentState() == SlotState.ResultState, 30));
        Assert.True(slot.IsBigWin(1000));
        Assert.True(Engine.RunUntil(() => slot.GetCurrentState() == SlotState.IdleState, 60));
        var text = slot.reelController.GetReel(2).GetSymbol(1, true).transform.Find("hitText").GetComponent<MeshRenderer>();
        Assert.Equal(3005, text.material.renderQueue);
        Assert.Equal(Coin - 10 + 1000, User.Instance.coin.Value);
    }
    [Fact]
    public void Slot26WinTierOpensItsWinPopup()
    {
        var slot = Join(26);
        SlotsBScene.answers.Enqueue(Spin(26, new[] { 1, 2, 4, 8, 16, 4, 4, 4, 4, 4, 1, 2, 4, 8, 16 }, Pay(0, 31L << 5, 1000), ",\"win_type\":2"));
        slot.Spin();
        Assert.True(Engine.RunUntil(() => Engine.Tree().Contains("Slot26_SlotWinPopup"), 30));
        Assert.True(Engine.RunUntil(() => Engine.Tree().Contains("1,000"), 10));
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
