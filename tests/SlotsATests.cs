using System;
using System.Collections.Generic;
using System.Linq;
using Caltador;
using Caltador.Slot;
using JALNEDOR.Popup;
using JALNEDOR.Slot;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Slots 1, 3-11: each entered from the lobby list through the loading scene, its grids dealt by the server stand-in.
public class SlotsATests : IDisposable
{
    public void Dispose() { Settings.LastLogin = 0; }

    static SlotMachine EnterSlot(int kind) => TestSetup.EnterSlot(kind).slot;

    static GameObject Part(SlotMachine slot, string path) => slot.transform.Find(path).gameObject;
    static bool Opened<T>() where T : JALNEDOR.Popup.Popup => PopupManager.Instance.GetPopup<T>() != null;

    [Fact]
    public void Slot1FreeSpinsOpenTheirIntroPopupAndCounterAndEndInTheResultPopup()
    {
        var slot = EnterSlot(1);
        // Three reels of five rows: three scatters (128) on the middle row.
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 0, (0, 128, 2), (1, 128, 2), (2, 128, 2)));
        Assert.True(Engine.RunUntil(() => Opened<Caltador.Slot.Slot1.Slot1_FreeSpinPopup>(), 20));
        Assert.True(Engine.RunUntil(() => slot.GetComponentInChildren<FreeSpinLCD>().IsShow, 20));
        Assert.True(Engine.RunUntil(() => Opened<FreeResultPopup>(), 300));
    }

    [Fact]
    public void Slot3LcdShowsTheProgressivesThePayTableOpensAndFreeSpinsOpenTheirPopup()
    {
        var slot = EnterSlot(3);
        Assert.Equal(slot.model.progs.Value[0].ToString("n0"), Part(slot, "TopLcdInfo").GetComponentsInChildren<Text>(true).Last().text);
        // The button takes a press once the slot has settled after entering.
        Assert.True(Engine.RunUntil(() => Engine.Click("PayTableButton") && Engine.RunUntil(() => Opened<Caltador.Slot.Slot3.Slot3_PayTable>(), 1), 30));
        Assert.True(Engine.RunUntil(() => Engine.Click("BackToGameButton"), 5));
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 0, (0, 256, 0), (2, 256, 0), (4, 256, 0)));
        Assert.True(Engine.RunUntil(() => Opened<Caltador.Slot.Slot3.Slot3_FreeSpinPopup>(), 20));
    }

    [Fact]
    public void Slot3ReelLightsFollowTheReelsAndThePanelFolds()
    {
        var slot = EnterSlot(3);
        var light = slot.GetComponent<Slot3_UIManager>().reelLight[0];
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 0));
        Assert.True(Engine.RunUntil(() => light.GetCurrentAnimatorStateInfo(0).IsName("03_ReelLight_Spin"), 10));
        Assert.True(Engine.RunUntil(() => light.GetCurrentAnimatorStateInfo(0).IsName("03_ReelLight_Idle"), 20));
        Assert.True(Engine.Click("FoldButton"));
        Assert.False(Part(slot, "unFolderObj").activeSelf);
    }

    [Fact]
    public void Slot4ShowsTheProgressivesAndPlaysTheChosenBonus()
    {
        var slot = EnterSlot(4);
        // The LCD shows the server's progressives, the first on its last line.
        Assert.Equal(slot.model.progs.Value[4].ToString("n0"), Part(slot, "m_Texts0").GetComponent<Text>().text);
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 0, (0, 512, 0), (2, 512, 0), (4, 512, 0)));
        Assert.True(Engine.RunUntil(() => Part(slot, "freePopup/choiceBody").activeInHierarchy, 20));
        Assert.True(Engine.Click("choiceButtons1"));
        Assert.True(Engine.RunUntil(() => slot.model.isFreeSpin.Value && slot.model.freeSpins.Value == slot.model.spinResult.Value.freeSpin, 20));
    }

    [Fact]
    public void Slot4ThreeTLettersWinTheTopProgressive()
    {
        var slot = EnterSlot(4);
        // T (4096) at the top of reels 1-3, no letter on reels 0 and 4: 3 + 3 + 3 = 9, the jackpot tier.
        var answer = TestSetup.Spin(TestSetup.Grid(slot, "normal", 0, (0, 64, 0), (1, 4096, 0), (2, 4096, 0), (3, 4096, 0)));
        // The jackpot popup counts up to the server's win, and the coins are the server's.
        string win = ((long)answer["win"]).ToString("#,#0");
        Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetPopup<SlotWinPopup>()?.GetComponentsInChildren<Text>(true).First(t => t.name == "m_WinCoinText").text == win, 30));
        Assert.True(Engine.RunUntil(() => User.Instance.coin.Value == (ulong)(long)answer["coin"], 30));
    }

    [Fact]
    public void Slot5ThreeBonusWheelsOpenTheBonusPopup()
    {
        var slot = EnterSlot(5);
        // Bonus symbols (1024) on the top row of reels 0-2: the server spins a wheel on each.
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 0, (0, 1024, 0), (1, 1024, 0), (2, 1024, 0)));
        Assert.True(Engine.RunUntil(() => Opened<Caltador.Slot.Slot5.Slot5_BonusPopup>(), 30));
    }

    [Fact]
    public void Slot6JackpotSymbolLengthensTheNextReel()
    {
        var slot = EnterSlot(6);
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 0, (0, 32, 2)));
        Assert.True(Engine.RunUntil(() => Part(slot, "reelAccelObj0").activeSelf, 10));
        Assert.True(Engine.RunUntil(() => !Part(slot, "reelAccelObj0").activeSelf, 10));
    }

    [Fact]
    public void Slot7JackpotWinOpensTheWinPopup()
    {
        var slot = EnterSlot(7);
        // Three jackpot symbols (16) on the middle line: the server pays the jackpot.
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 0, (0, 16, 2), (1, 16, 2), (2, 16, 2)));
        Assert.True(Engine.RunUntil(() => Opened<SlotWinPopup>(), 30));
    }

    [Fact]
    public void Slot8MoonSwapsTheBackgroundAndNudgesASideReel()
    {
        var slot = EnterSlot(8);
        // Moon (64) in the middle of the centre reel, the nudge symbol (32768) in the middle of reel 0.
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 0, (0, 32768, 2), (1, 64, 2)));
        Assert.True(Engine.RunUntil(() => Part(slot, "bgObj1").activeSelf, 20));
        var moved = slot.reelController.GetReel(0).GetSymbol(1).transform;
        float y = moved.localPosition.y;
        Assert.True(Engine.RunUntil(() => moved.localPosition.y > y + 0.8f, 5));
    }

    [Fact]
    public void Slot9DecoFollowsTheSlotState()
    {
        var slot = EnterSlot(9);
        var deco = Part(slot, "ReelTopDeco/decoBG1").GetComponent<Animator>();
        Assert.True(Engine.RunUntil(() => deco.GetFloat("speed") == 1f, 5));
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 0));
        Assert.True(Engine.RunUntil(() => deco.GetFloat("speed") == 2f, 10));
        Assert.True(Engine.RunUntil(() => deco.GetFloat("speed") == 1f, 20));
    }

    [Fact]
    public void Slot10WildsLightUpAsTheirReelStops()
    {
        var slot = EnterSlot(10);
        // The state of each reel's middle symbol as the machine has handled the reel's stop.
        var states = new List<SymbolState>();
        slot.reelController.onSlowdownEnd += (i, reel) => states.Add(reel.GetSymbol(2).GetState());
        // The 2x, 3x and 5x wilds (64, 128, 256) in the middle row.
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 0, (0, 64, 2), (1, 128, 2), (2, 256, 2)));
        Assert.True(Engine.RunUntil(() => states.Count == 3, 10));
        Assert.All(states, s => Assert.Equal(SymbolState.ETC_1, s));
    }

    [Fact]
    public void Slot11IntroThenTheDiscSlowsWithItsReels()
    {
        var slot = (Caltador.Slot.Slot11.Slot11)EnterSlot(11);
        Assert.True(Engine.RunUntil(() => slot.reelLCD.gameObject.activeSelf, 10));
        Assert.Equal(2f, slot.reelDia.speed);
        TestSetup.Spin(TestSetup.Grid(slot, "normal", 0));
        Assert.True(Engine.RunUntil(() => slot.reelDia.speed == 0.8f, 10));
    }
}
