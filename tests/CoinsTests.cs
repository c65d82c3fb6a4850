using System.Linq;
using Caltador;
using Caltador.Net;
using UnityEngine;
using Xunit;

// The coin counter against the server's balance when rewards come in the middle of play.
public class CoinsTests
{
    // A new player's first spin at the highest bet levels up, which completes the level-up quest; here it also starts slot
    // 19's free spins. The quest's reward and the level's bonus are paid at once, the round's wins when it ends.
    [Fact]
    public void AFreeSpinTriggerThatCompletesAQuestKeepsItsReward()
    {
        var slot = TestSetup.EnterSlot(19).slot;
        Assert.True(Engine.RunUntil(() => Engine.Click("MaxBetButton") && slot.IsLastBet(), 30));
        long coin = 0;
        CFHTTPManager.Instance.AddListener(this, "next", r => coin = (long)r.json["coin"]);
        var scatters = new[] { 512, 2, 4, 8, 16, 32, 64, 512, 1, 2, 4, 8, 16, 32, 512 };
        var plain = new[] { 1, 2, 4, 8, 16, 32, 64, 128, 1, 2, 4, 8, 16, 32, 64 };
        var answer = TestSetup.Spin(new[] { scatters }.Concat(Enumerable.Repeat(plain, 10)).ToArray());
        Assert.Contains("\"levelup\"", answer["daily_quest"]["quest_complete"].ToJson());
        Assert.True(Engine.RunUntil(() => slot.model.isFreeSpinEnd.Value && slot.model.mode.Value == "normal" && TestSetup.Idle(slot), 300));
        CFHTTPManager.Instance.RemoveListener(this, "next");
        Assert.True(Engine.RunUntil(() => User.Instance.coin.Value == (ulong)coin, 10));
    }

    // Auto spin at the highest bet levels up on spin after spin: each level-up's popup shows its own reward, one after the
    // other, and the counter ends at the server's balance.
    [Fact]
    public void LevelUpsOnConsecutiveSpinsAreEachPaid()
    {
        var scene = TestSetup.EnterSlot(1);
        long coin = 0;
        var rewards = new System.Collections.Generic.List<string>();
        CFHTTPManager.Instance.AddListener(this, "spin", r =>
        {
            coin = (long)r.json["coin"];
            if (r.json.Keys.Contains("levelup_bonus")) rewards.Add(((long)r.json["levelup_bonus"]["total_coins"]).ToString("#,#0"));
        });
        CFHTTPManager.Instance.AddListener(this, "next", r => coin = (long)r.json["coin"]);
        Assert.True(Engine.RunUntil(() => Engine.Click("MaxBetButton") && scene.slot.IsLastBet(), 30));
        var popup = scene.slotUI.topUI.transform.Find("m_LevelUpPopup");
        var body = popup.Find("m_goBody").gameObject;
        var total = popup.Find("m_txtTotalCoin").GetComponent<UnityEngine.UI.Text>();
        // Each popup's total as it opens: it counts down to 0 as the coins fly, and the next opens after.
        var shown = new System.Collections.Generic.List<string>();
        string last = null;
        System.Action watch = () =>
        {
            if (!body.activeSelf || total.text == last) return;
            if (last == null || last == "0") shown.Add(total.text);
            last = total.text;
        };
        Assert.True(Engine.Click("AutoSpinToggle"));
        Assert.True(Engine.RunUntil(() =>
        {
            watch();
            return rewards.Count >= 3;
        }, 300));
        Assert.True(Engine.Click("AutoSpinToggle"));
        Assert.True(Engine.RunUntil(() =>
        {
            watch();
            return !scene.slotModel.activateAutoSpin.Value && !scene.slotModel.isFreeSpin.Value && !body.activeSelf
                && TestSetup.Idle(scene.slot) && User.Instance.coin.Value == (ulong)coin;
        }, 300));
        CFHTTPManager.Instance.RemoveListener(this, "spin");
        CFHTTPManager.Instance.RemoveListener(this, "next");
        Assert.Equal(rewards, shown);
    }
}
