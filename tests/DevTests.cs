using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Caltador;
using Caltador.Gacha;
using Caltador.Net;
using Caltador.Scene;
using JALNEDOR;
using LitJson;
using UnityEngine;
using Xunit;

public class DevTests
{
    // DevGameScene (its view gives it slot 1000) logs a new guest in and enters its slot, ready to spin.
    internal static DevGameScene EnterSlot(string deviceId)
    {
        Engine.Reset();
        Settings.LastLogin = 0;
        Settings.deviceUniqueIdentifier = deviceId;
        Engine.LoadScene("DevGameScene");
        Assert.True(Engine.RunUntil(() => Scene.runningScene is DevGameScene s && s.slot != null, 20));
        return (DevGameScene)Scene.runningScene;
    }

    [Fact]
    public void DevGameSceneEntersItsSlotAndSpins()
    {
        var scene = EnterSlot("dev-game-" + System.Guid.NewGuid().ToString("N"));
        Assert.Equal(1000, scene.slotModel.kind);
        // The spin takes the bet and pays its win (and any free spins it starts theirs).
        ulong before = User.Instance.coin.Value;
        long won = 0;
        CFHTTPManager.Instance.AddListener(this, "next", r => won += (long)r.json["win"]);
        won += (long)TestSetup.Spin()["win"];
        Assert.True(Engine.RunUntil(() => scene.slot.GetCurrentState() == JALNEDOR.Slot.SlotState.IdleState && !scene.slotModel.isFreeSpin.Value, 300));
        CFHTTPManager.Instance.RemoveListener(this, "next");
        Assert.Equal(before - scene.slotModel.totalBet.Value + (ulong)won, User.Instance.coin.Value);
    }

    [Fact]
    public void DevGachaSceneOpensItsGacha()
    {
        Engine.Reset();
        Settings.LastLogin = 0;
        Settings.deviceUniqueIdentifier = "dev-gacha";
        Engine.LoadScene("DevGachaScene");
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<BaseGacha>() != null, 20));
        Assert.Equal(1, ((GachaScene)Scene.runningScene).gachaModel.kind);
    }

    // The README's example: the server deals it and the stopped reels show it, row by row from the top.
    [Fact]
    public void TheEditorsPresetForcesTheNextSpinsGridOntoTheReels()
    {
        var slot = EnterSlot("dev-editor").slot;
        var grid = new[] { 1, 2, 3, 4, 5, 6, 7, 8, 1, 2, 3, 4, 5, 6, 7 };
        // The debug reel editor's preset 0 for slot 1000, taken into the next spin by its spin button.
        FileIO.WriteStringToFile(Serializer.ObjectToStringSerialize(new Dictionary<int, int[]> { { 0, grid } }), "UserDefineDebug_1000.sav");
        Assert.True(Engine.Click("UserDefinedButton"));
        Engine.Step();
        Assert.True(Engine.Click("m_SpinButton"));
        Assert.Equal(grid, JsonMapper.ToObject<int[]>(TestSetup.Spin()["syms"].ToJson()));
        Assert.True(Engine.RunUntil(() => slot.GetCurrentState() == JALNEDOR.Slot.SlotState.IdleState, 30));
        Assert.Equal(grid, Enumerable.Range(0, 15).Select(i => slot.reelController.GetReel(i % 5).GetSymbol(2 - i / 5).ID));
    }

    [Fact]
    public void HttpTestReportsItsThreeFigures()
    {
        Engine.Reset();
        Engine.LoadScene("HttpTest");
        Engine.Step();
        var log = GameObject.Find("logText").GetComponent<UnityEngine.UI.Text>();
        foreach (bool bestHttp in new[] { false, true })
        {
            GameObject.Find("toggle").GetComponent<UnityEngine.UI.Toggle>().isOn = bestHttp;
            log.text = "";
            Assert.True(Engine.Click("startButton"));
            Assert.True(Engine.RunUntil(() => log.text.Contains("average"), 20));
            Assert.Matches(new Regex(@"count : 10\s+min ms : \d+\s+max ms : \d+\s+average ms : [\d.]+"), log.text);
        }
    }
}
