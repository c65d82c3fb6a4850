using System.Linq;
using Caltador;
using Caltador.Slot;
using JALNEDOR.Slot;
using LitJson;
using UnityEngine;
using Xunit;

// Slots 18 to 22: each entered from the lobby, its grids dealt by the server stand-in.
public class SlotsCTests
{
    static readonly int[] Plain = { 1, 2, 4, 8, 16, 32, 64, 128, 1, 2, 4, 8, 16, 32, 64 };

    // The free spins end with the slot's own result (its congratulation) and back on the normal reels, the common result
    // popup never opening meanwhile.
    static void EndWithTheSlotsOwnResultOnly(SlotMachine slot, float seconds)
    {
        bool common = false;
        Assert.True(Engine.RunUntil(() => (common |= JALNEDOR.Popup.PopupManager.Instance.GetPopup<FreeResultPopup>() != null) || GameObject.Find("Congratulation") != null, seconds));
        Assert.True(Engine.RunUntil(() => (common |= JALNEDOR.Popup.PopupManager.Instance.GetPopup<FreeResultPopup>() != null) || slot.model.mode.Value == "normal" && TestSetup.Idle(slot), 60));
        Assert.False(common);
    }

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
            return GameObject.Find("m_Minigame") == null && TestSetup.Idle(slot);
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
        // The panel counts up the seven awards to the round's pay the server sent, which is paid.
        ulong won = Round18(slot);
        Assert.Equal(slot.model.spinResult.Value.totalWinCoin, won);
        Assert.Equal(before - slot.model.totalBet.Value + won, User.Instance.coin.Value);
    }

    [Fact]
    public void Slot18AllFifteenHeldOpenTheGrandJackpot()
    {
        var slot = TestSetup.EnterSlot(18).slot;
        ulong before = User.Instance.coin.Value;
        TestSetup.Spin(Six18, Respin18(1, 3, 4, 6, 8, 9, 11, 13, 14));
        Assert.True(Engine.RunUntil(() => GameObject.Find(DEF.CACHED_SLOT_WIN_POPUP_ID) != null, 90));
        ulong won = Round18(slot);
        Assert.Equal(slot.model.spinResult.Value.totalWinCoin, won);
        Assert.Equal(before - slot.model.totalBet.Value + won, User.Instance.coin.Value);
    }

    // Three scatters open the intro, three more in a free spin the retrigger; the round ends with the slot's own result
    // popup alone. At the highest bet a new player's trigger spin also levels up, completing the level-up quest, whose
    // reward is kept with the round's wins: the coins end as the server's.
    [Fact]
    public void Slot19FreeSpinsOpenTheIntroAndRetriggerAndEndWithOneResult()
    {
        var slot = TestSetup.EnterSlot(19).slot;
        Assert.True(Engine.RunUntil(() => Engine.Click("MaxBetButton") && slot.IsLastBet(), 30));
        long coin = 0;
        Caltador.Net.CFHTTPManager.Instance.AddListener(this, "next", r => coin = (long)r.json["coin"]);
        var scatters = new[] { 512, 2, 4, 8, 16, 32, 64, 512, 1, 2, 4, 8, 16, 32, 512 };
        var grids = new int[21][];
        for (int i = 0; i < grids.Length; i++) grids[i] = i < 2 ? scatters : Plain;
        Assert.Contains("\"levelup\"", TestSetup.Spin(grids)["daily_quest"]["quest_complete"].ToJson());
        Assert.True(Engine.RunUntil(() => GameObject.Find("Intro") != null, 30));
        Assert.Equal("10", GameObject.Find("m_TxtFreeCount").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Engine.RunUntil(() => GameObject.Find("Retrigger") != null, 60));
        Assert.Equal("10", GameObject.Find("m_TxtFreeRetriggerCount").GetComponent<UnityEngine.UI.Text>().text);
        EndWithTheSlotsOwnResultOnly(slot, 300);
        Caltador.Net.CFHTTPManager.Instance.RemoveListener(this, "next");
        Assert.True(Engine.RunUntil(() => User.Instance.coin.Value == (ulong)coin, 10));
    }

    [Fact]
    public void Slot19FreeSpinH1GFillAWantedPoster()
    {
        TestSetup.EnterSlot(19);
        TestSetup.Spin(new[] { 512, 2, 4, 8, 16, 32, 64, 512, 1, 2, 4, 8, 16, 32, 512 }, new[] { 1, 1, 1, 1, 2, 32, 64, 128, 2, 4, 4, 8, 16, 32, 64 });
        Assert.True(Engine.RunUntil(() => GameObject.Find("Wanted0")?.GetComponent<Caltador.Slot.Slot19.Slot19_WantedItem>().isFull == true && GameObject.Find("Slot19_CollectPopup") != null, 60));
        Assert.Equal("4", GameObject.Find("m_TxtCollectCount").GetComponent<UnityEngine.UI.Text>().text);
    }

    // The fourth cascade of a win hatches the egg; the first dragon of a session is fire, which doubles the chain's win:
    // the win counter shows the chain's win as the server paid it, and the coins are the server's.
    [Fact]
    public void Slot20FourCascadesHatchTheFireDragonThatDoublesTheChain()
    {
        var slot = TestSetup.EnterSlot(20).slot;
        JsonData last = null;
        long won = 0;
        Caltador.Net.CFHTTPManager.Instance.AddListener(slot, "next", r => { last = r.json; won += (long)r.json["win"]; });
        var all = Enumerable.Repeat(1, 15).ToArray();
        won += (long)TestSetup.Spin(all, all, all, all, Plain)["win"];
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_Dragon0") != null, 60));
        Assert.True(Engine.RunUntil(() => last != null && (int)last["respin"] == 0 && TestSetup.Idle(slot), 60));
        Caltador.Net.CFHTTPManager.Instance.RemoveListener(slot, "next");
        var shown = Object.FindObjectOfType<Caltador.UI.WinCoinHUD>().GetComponentInChildren<JALNEDOR.UI.AnimatedNumberCount>().text;
        Assert.Equal(won.ToString("#,#0"), shown.text);
        Assert.True(Engine.RunUntil(() => User.Instance.coin.Value == (ulong)(long)last["coin"], 10));
    }

    // A win on the middle row only: each symbol above it drops one cell into its place.
    [Fact]
    public void Slot20ACascadeDropsTheSymbolsAboveAWinIntoPlace()
    {
        var slot = TestSetup.EnterSlot(20).slot;
        JsonData next = null;
        Caltador.Net.CFHTTPManager.Instance.AddListener(slot, "next", r => next = r.json);
        TestSetup.Spin(new[] { 2, 4, 8, 16, 32, 1, 1, 1, 1, 1, 4, 8, 16, 32, 64 }, Plain);
        Assert.True(Engine.RunUntil(() => next != null && TestSetup.Idle(slot), 60));
        Caltador.Net.CFHTTPManager.Instance.RemoveListener(slot, "next");
        var reel = slot.reelController.GetReel(0);
        Assert.Equal(3, Enumerable.Range(0, 3).Select(row => reel.GetSymbol(row).transform.localPosition.y).Distinct().Count());
    }

    [Fact]
    public void Slot20ThreeScattersPlayTheFreeSpinsToTheirEnd()
    {
        var slot = TestSetup.EnterSlot(20).slot;
        TestSetup.Spin(new[] { 512, 2, 4, 8, 16, 32, 64, 512, 1, 2, 4, 8, 16, 32, 512 }, Plain, Plain, Plain, Plain, Plain, Plain, Plain, Plain, Plain, Plain, Plain);
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_FreePopups0") != null, 60));
        Assert.True(Engine.RunUntil(() => slot.model.mode.Value == "freespin", 30));
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_FreePopups1") != null, 200));
        Assert.True(Engine.RunUntil(() => slot.model.mode.Value == "normal" && TestSetup.Idle(slot), 60));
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

    static readonly int[] Slot22Scatters = { 512, 2, 4, 8, 16, 32, 64, 512, 1, 2, 4, 8, 16, 32, 512 };

    // The slot's intro plays on entering; three scatters open the free-spin intro, and the round ends with the slot's own
    // result popup alone.
    [Fact]
    public void Slot22FreeSpinsOpenTheirIntroAndEndWithTheSlotsOwnPopup()
    {
        var slot = TestSetup.EnterSlot(22).slot;
        Assert.Contains("Slot22_IntroPopup", Engine.Tree());
        TestSetup.Spin(Enumerable.Range(0, 11).Select(i => i == 0 ? Slot22Scatters : Plain).ToArray());
        Assert.True(Engine.RunUntil(() => GameObject.Find("Intro") != null, 30));
        EndWithTheSlotsOwnResultOnly(slot, 200);
    }

    // Five wilds in a free spin fill the ghost gauge: the multiplier rises to 2, and the spin's win shows "x2" as paid.
    [Fact]
    public void Slot22FreeSpinGaugeRaisesTheMultiplierOfTheWin()
    {
        TestSetup.EnterSlot(22);
        TestSetup.Spin(Slot22Scatters, new[] { 1, 1, 1, 2, 4, 256, 256, 256, 256, 256, 2, 4, 8, 16, 32 });
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_MultiplyTextItem") != null, 60));
        Assert.Equal("x2", GameObject.Find("m_MultiplyTextItem").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_txtMultiplier").GetComponent<UnityEngine.UI.Text>().text == "2", 10));
    }

    [Fact]
    public void Slot22HeldWildSlidesOneReelLeft()
    {
        var slot = TestSetup.EnterSlot(22).slot;
        // The middle row holds the symbols, blanks (1024) above and below; the server holds the wild and walks it left.
        TestSetup.Spin(Slot22Scatters, new[] { 1024, 1024, 1024, 1024, 1024, 1, 2, 4, 256, 8, 1024, 1024, 1024, 1024, 1024 }, Plain);
        Assert.True(Engine.RunUntil(() => slot.reelController.GetReel(3).IsStickySymbol(1), 60));
        var held = slot.reelController.GetReel(3).GetSymbol(1, true).transform;
        float x = held.localPosition.x;
        Assert.True(Engine.RunUntil(() => held.localPosition.x <= x - 1.5f, 60));
        Assert.True(Engine.RunUntil(() => slot.reelController.GetReel(2).IsStickySymbol(1), 60));
        Assert.Equal(256, slot.reelController.GetReel(2).GetSymbol(1, true).ID);
        Assert.False(slot.reelController.GetReel(3).IsStickySymbol(1));
    }
}
