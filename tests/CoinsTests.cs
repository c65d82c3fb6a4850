using System.Linq;
using Caltador;
using Caltador.Net;
using UnityEngine;
using Xunit;

// The coin counter against the server's balance when rewards come in the middle of play.
public class CoinsTests
{
    // Auto spin at the highest bet levels up on spin after spin: each level-up's popup shows its own reward, one after the
    // other, and the counter ends at the server's balance. The last spin levels up: the XP bar shows the new level's share.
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
        Engine.Run(1);
        Assert.Equal(Mathf.FloorToInt((float)User.Instance.xp.Value / User.Instance.nextXP.Value * 100f),
            scene.slotUI.topUI.GetComponentInChildren<Caltador.UI.LevelHUD>().tweenXpVal);
    }
}
