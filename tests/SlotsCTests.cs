using System.Linq;
using Caltador;
using Caltador.Lobby;
using Caltador.Slot;
using JALNEDOR;
using JALNEDOR.Slot;
using LitJson;
using UnityEngine;
using Xunit;

// Slots 18 to 22: each is entered the way GameScene joins it (SlotsBScene) and fed spin answers.
public class SlotsCTests
{
    const ulong Coin = 1000000;
    static int s_Ts;
    static readonly int[] Plain = { 1, 2, 4, 8, 16, 32, 64, 128, 1, 2, 4, 8, 16, 32, 64 };
    static string Free(int total, int index) => "\"freegame\":1,\"freespin\":" + total + ",\"freeindx\":" + index;
    const string NoFree = "\"freegame\":0,\"freespin\":0,\"freeindx\":0";

    static string Spin(int kind, int[] syms, string more = "", string free = NoFree, long pay = 0) =>
        "{\"kind\":" + kind + ",\"ts\":" + (++s_Ts) + ",\"syms\":[" + string.Join(",", syms) + "],\"bet\":10,\"totwin\":0," + free + ",\"pays\":[" +
        (pay > 0 ? "{\"line\":0,\"pos\":" + (31L << 5) + ",\"pay\":" + pay + ",\"ori\":" + pay + ",\"mul\":0,\"freegame\":0,\"bucks\":-1,\"prog\":0,\"jackpot\":-1}" : "") + "]" + more + "}";

    static SlotMachine Join(int kind, string free = NoFree) =>
        SlotsBScene.Join(kind, Coin, "{\"kind\":" + kind + ",\"payline\":1,\"paylines\":[[5,6,7,8,9]],\"betchans\":[[1,2,5,10]],\"bet\":10,\"totwin\":0,\"progs\":[5000,1000,500,200,100]," + free + ",\"extras\":[]}",
            "{\"kind\":" + kind + ",\"bet\":10,\"progn\":5,\"progs\":[5000,1000,500,200,100]}");

    static bool Idle(SlotMachine slot) => slot.GetCurrentState() == SlotState.IdleState;

    // Six bonus symbols (2048) on reels 0 and 2, none on reel 1 so no line pays: a respin round on the minigame.
    static readonly int[] Six18 = { 2048, 1, 2048, 8, 16, 2048, 2, 2048, 32, 64, 2048, 4, 2048, 128, 1 };
    static int[] Respin18(params int[] bonusCells) { var g = Enumerable.Repeat(32768, 15).ToArray(); foreach (int i in bonusCells) g[i] = 2048; return g; }
    static int Held18(SlotMachine slot) => slot.GetComponentInChildren<Caltador.Slot.Slot18.Slot18_Minigame>(true).GetComponentsInChildren<Reel>().Count(r => r.IsStickySymbol(0));

    // Runs the round to its end; gives the most the bonus panel counted up to.
    static ulong Round18(SlotMachine slot)
    {
        ulong shown = 0, v;
        Assert.True(Engine.RunUntil(() =>
        {
            if (ulong.TryParse(GameObject.Find("m_BonusCoinText")?.GetComponent<UnityEngine.UI.Text>().text, System.Globalization.NumberStyles.AllowThousands, null, out v)) shown = System.Math.Max(shown, v);
            return GameObject.Find("m_Minigame") == null && Idle(slot);
        }, 90));
        return shown;
    }

    [Fact]
    public void Slot18BonusSymbolsHoldThroughTheRespinMinigame()
    {
        var slot = TestSetup.EnterSlot(18).slot;
        ulong before = User.Instance.coin.Value;
        // The first respin lands a seventh bonus symbol (three respins again), three more land none: the round ends.
        TestSetup.Spin(Six18, Respin18(1), Respin18(), Respin18(), Respin18());
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_Minigame") != null && Held18(slot) == 6, 30));
        Assert.True(Engine.RunUntil(() => Held18(slot) == 7, 30));
        // The seven awards the panel counts up (a total bet or more each) are paid.
        ulong won = Round18(slot);
        Assert.True(won >= 7 * slot.model.totalBet.Value);
        Assert.Equal(before - slot.model.totalBet.Value + won, User.Instance.coin.Value);
    }

    [Fact]
    public void Slot18AllFifteenHeldOpenTheGrandJackpot()
    {
        var slot = TestSetup.EnterSlot(18).slot;
        ulong before = User.Instance.coin.Value, grand = (ulong)slot.model.progs.Value[0];
        TestSetup.Spin(Six18, Respin18(1, 3, 4, 6, 8, 9, 11, 13, 14));
        Assert.True(Engine.RunUntil(() => GameObject.Find(DEF.CACHED_SLOT_WIN_POPUP_ID) != null, 90));
        ulong won = Round18(slot);
        Assert.True(won >= grand + 15 * slot.model.totalBet.Value);
        Assert.Equal(before - slot.model.totalBet.Value + won, User.Instance.coin.Value);
    }

    [Fact]
    public void Slot19FreeSpinPopupsShowIntroAndRetrigger()
    {
        var slot = Join(19);
        SlotsBScene.answers.Enqueue(Spin(19, new[] { 512, 1, 512, 4, 512, 32, 64, 128, 1, 2, 4, 8, 16, 32, 64 }, "", Free(10, 0)));
        SlotsBScene.answers.Enqueue(Spin(19, new[] { 512, 1, 512, 4, 512, 32, 64, 128, 1, 2, 4, 8, 16, 32, 64 }, "", Free(13, 1)));
        slot.Spin();
        Assert.True(Engine.RunUntil(() => GameObject.Find("Intro") != null, 30));
        Assert.Equal("10", GameObject.Find("m_TxtFreeCount").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Engine.RunUntil(() => GameObject.Find("Retrigger") != null, 60));
        Assert.Equal("3", GameObject.Find("m_TxtFreeRetriggerCount").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("12", GameObject.Find("FreeSpinLCD").GetComponentInChildren<UnityEngine.UI.Text>(true).text);
    }

    [Fact]
    public void Slot19ThreeScattersStartFreeSpins()
    {
        var slot = Join(19);
        SlotsBScene.answers.Enqueue(Spin(19, new[] { 512, 1, 512, 4, 512, 32, 64, 128, 1, 2, 4, 8, 16, 32, 64 }, "", "\"freegame\":1,\"freespin\":10,\"freeindx\":0"));
        SlotsBScene.answers.Enqueue(Spin(19, Plain, "", Free(10, 1)));
        slot.Spin();
        Assert.True(Engine.RunUntil(() => SlotsBScene.log.Contains("next"), 60));
        Assert.True(slot.model.isFreeSpin.Value);
    }

    [Fact]
    public void Slot19FreeSpinH1GFillAWantedPoster()
    {
        var slot = Join(19, Free(10, 1));
        SlotsBScene.answers.Enqueue(Spin(19, Plain, ",\"extras\":[1,1,1,1,0,0,0,0,0,0,0,0,0,0,0]", Free(10, 2)));
        Assert.True(Engine.RunUntil(() => GameObject.Find("Wanted0").GetComponent<Caltador.Slot.Slot19.Slot19_WantedItem>().isFull && GameObject.Find("Slot19_CollectPopup") != null, 60));
        Assert.Equal("4", GameObject.Find("m_TxtCollectCount").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void Slot20AWinCascadesIntoARespin()
    {
        var slot = Join(20);
        SlotsBScene.answers.Enqueue(Spin(20, new[] { 1, 2, 4, 8, 16, 2, 2, 2, 1, 4, 4, 4, 16, 32, 64 }, ",\"respin\":1,\"caltador_extras\":{\"cascadecount\":1}", NoFree, 200));
        SlotsBScene.answers.Enqueue(Spin(20, Plain, ",\"respin\":0,\"caltador_extras\":{\"cascadecount\":1}"));
        slot.Spin();
        Assert.True(Engine.RunUntil(() => SlotsBScene.log.Contains("next") && Idle(slot), 60));
        Assert.Equal(Coin - slot.model.totalBet.Value + 200, User.Instance.coin.Value);
    }

    [Fact]
    public void Slot21FreeSpinWildsStickAndLightGloves()
    {
        var slot = TestSetup.EnterSlot(21).slot;
        long coin = 0;
        Caltador.Net.CFHTTPManager.Instance.AddListener(this, "next", r => coin = (long)r.json["coin"]);
        const int B = 1024;   // the blank between symbols on the strips
        // Three scatters (256) start free spins; the first lands a wild (512) mid reel 2, the second one mid reel 3.
        TestSetup.Spin(new[] { 256, B, 256, B, 256, B, 1, B, 2, B, 4, B, 8, B, 16 },
            new[] { B, B, B, B, B, 1, 2, 512, 4, 8, B, B, B, B, B }, new[] { B, B, B, B, B, 1, 2, 4, 512, 8, B, B, B, B, B });
        Assert.True(Engine.RunUntil(() => slot.reelController.GetReel(3).IsStickySymbol(1), 90));
        Assert.True(slot.reelController.GetReel(2).IsStickySymbol(1));
        Assert.Equal(512, slot.reelController.GetReel(2).GetSymbol(1, true).ID);
        Assert.True(Engine.RunUntil(() => GameObject.Find("gloveArray1").GetComponent<Slot21_GoldenGlove>().isOn, 10));
        Assert.False(GameObject.Find("gloveArray2").GetComponent<Slot21_GoldenGlove>().isOn);
        // Played out, the round's wins are credited once: the coins are the server's.
        Assert.True(Engine.RunUntil(() => slot.model.isFreeSpinEnd.Value && slot.GetCurrentState() == SlotState.IdleState, 600));
        Caltador.Net.CFHTTPManager.Instance.RemoveListener(this, "next");
        Assert.Equal((ulong)coin, User.Instance.coin.Value);
    }

    [Fact]
    public void Slot22ThreeScattersStartFreeSpins()
    {
        var slot = Join(22);
        SlotsBScene.answers.Enqueue(Spin(22, new[] { 512, 1, 512, 4, 512, 32, 64, 128, 1, 2, 4, 8, 16, 32, 64 }, "", "\"freegame\":1,\"freespin\":10,\"freeindx\":0"));
        SlotsBScene.answers.Enqueue(Spin(22, Plain, "", Free(10, 1)));
        slot.Spin();
        Assert.True(Engine.RunUntil(() => SlotsBScene.log.Contains("next"), 60));
        Assert.True(slot.model.isFreeSpin.Value);
    }

    [Fact]
    public void Slot22FreeSpinGaugeShowsTheMultiplier()
    {
        var slot = Join(22, Free(10, 1));
        SlotsBScene.answers.Enqueue(Spin(22, Plain, ",\"gauge\":2,\"extras\":[3]", Free(10, 2)));
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_txtMultiplier")?.GetComponent<UnityEngine.UI.Text>().text == "3", 60));
    }

    [Fact]
    public void Slot22HeldWildSlidesOneReelLeft()
    {
        var slot = Join(22, Free(10, 1));
        // Slot22's strips set a blank (1024) between symbols, as Slot21's: the middle row holds the symbols here.
        SlotsBScene.answers.Enqueue(Spin(22, new[] { 1024, 1024, 1024, 1024, 1024, 1, 2, 4, 256, 8, 1024, 1024, 1024, 1024, 1024 }, ",\"gauge\":1,\"extras\":[1],\"lock_pos\":256", Free(10, 2)));
        SlotsBScene.answers.Enqueue(Spin(22, new[] { 1024, 1024, 1024, 1024, 1024, 1, 2, 256, 8, 8, 1024, 1024, 1024, 1024, 1024 }, ",\"gauge\":1,\"extras\":[1],\"lock_pos\":128", Free(10, 3)));
        Assert.True(Engine.RunUntil(() => slot.reelController.GetReel(3).IsStickySymbol(1), 60));
        var held = slot.reelController.GetReel(3).GetSymbol(1, true).transform;
        float x = held.localPosition.x;
        Assert.True(Engine.RunUntil(() => held.localPosition.x <= x - 1.5f, 60));
        Assert.True(Engine.RunUntil(() => slot.reelController.GetReel(2).IsStickySymbol(1), 60));
        Assert.Equal(256, slot.reelController.GetReel(2).GetSymbol(1, true).ID);
        Assert.False(slot.reelController.GetReel(3).IsStickySymbol(1));
    }
}
