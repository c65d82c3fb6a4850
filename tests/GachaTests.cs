using System;
using Caltador;
using Caltador.Gacha;
using Caltador.Net;
using Caltador.Scene;
using Caltador.Slot;
using JALNEDOR.Popup;
using LitJson;
using UnityEngine;
using Xunit;

public class GachaTests : IDisposable
{
    JsonData m_Answer;
    int m_Answers;

    public GachaTests()
    {
        CFHTTPManager.Instance.AddListener(this, "gacha", resp => { m_Answer = resp.json; m_Answers++; });
    }

    public void Dispose()
    {
        CFHTTPManager.Instance.RemoveListener(this, "gacha");
        Settings.LastLogin = 0;
    }

    // A new guest goes from the login scene through the lobby's gacha tile into the gacha scene.
    static GachaModel OpenGacha(string deviceId)
    {
        TestSetup.GuestInLobby(deviceId);
        // The bottom bar takes clicks once the lobby has settled.
        Assert.True(Engine.RunUntil(() => Engine.Click("GachaButton"), 20));
        Assert.True(Engine.Click(GachaDataManager.Instance.GetItem(1).name));
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<BaseGacha>() != null, 20));
        return ((GachaScene)Caltador.Scene.Scene.runningScene).gachaModel;
    }

    bool Draw()
    {
        int answers = m_Answers;
        return Engine.Click("m_DrawButton") && Engine.RunUntil(() => m_Answers > answers, 10);
    }

    [Fact]
    public void ADrawAppliesTheServersRewardAndGauge()
    {
        GachaModel model = OpenGacha("gacha-draw-device");
        ulong gems = User.Instance.gem.Value;
        Assert.True(Draw());

        JsonData reward = m_Answer["gacha_reward"];
        Assert.Equal(JsonWrapper.GetULong(reward, "coin"), model.rewardCoin);
        Assert.Equal(JsonWrapper.GetULong(reward, "gem"), model.rewardGem);
        Assert.Equal(JsonWrapper.GetULong(reward, "gauge"), model.rewardGauge);
        Assert.Equal(JsonWrapper.GetInt(m_Answer["user_unlock"], "gauge"), model.unlockInfo.gauge);
        Assert.Equal(gems - model.useGem + model.rewardGem, User.Instance.gem.Value);
        Assert.Equal(JsonWrapper.GetULong(m_Answer, "user_coin"), User.Instance.coin.Value);
    }

    [Fact]
    public void AnUnlockReachesTheLobbyAtThatSlot()
    {
        // The reel is random, and a new guest's gems fill the gauge about half the time: new guests
        // draw until one unlocks the slot.
        for (int guest = 0; guest < 12; guest++)
        {
            GachaModel model = OpenGacha("gacha-unlock-device-" + guest);
            int slot = model.unlockInfo.slotID;
            Assert.True(slot > 0, "Data/SlotDataList has no premium (\"show\": false) slot to unlock");
            while (PopupManager.Instance.GetPopup<GachaUnlockPopup>() == null && User.Instance.gem.Value >= model.useGem)
            {
                Assert.True(Draw());
                Engine.Run(0.5f);
            }
            if (PopupManager.Instance.GetPopup<GachaUnlockPopup>() == null)
                continue;

            Assert.True(Engine.Click("GoButton"));
            Assert.True(Engine.RunUntil(() => Caltador.Scene.Scene.runningScene is LobbyScene lobby && lobby.bottomUI != null, 20));
            // Only the view shown takes clicks (once the lobby has settled): the slot's tile is in it.
            Assert.True(Engine.RunUntil(() => Engine.Click(SlotDataManager.Instance.GetItem(slot).name), 20));
            return;
        }
        Assert.Fail("no guest filled the gauge");
    }
}
