using Caltador;
using Caltador.Popup;
using Caltador.Net;
using UnityEngine;
using Xunit;

// Slot 1000 entered through DevGameScene, played against the server stand-in.
public class SlotTests
{
    [Fact]
    public void AFailedSpinIsRetriedThenOffersRetryOrExit()
    {
        DevTests.EnterSlot("slot-fail");
        int failures = 0;
        CFHTTPManager.Instance.AddListener(this, "spin", r => { if (!r.isSuccess) failures++; });
        // Left on the server's side, the slot refuses spins until it is entered again.
        CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotLeave(), null);
        Engine.Run(1);
        Assert.True(Engine.RunUntil(() => Engine.Click("SpinButton"), 30));
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<NoticeErrorPopup>() != null, 20));
        Assert.Equal(Caltador.Constants.SLOT_REQUEST_SPIN_COUNT, failures);
        // Entered again, the popup's retry spins.
        bool answered = false;
        CFHTTPManager.Instance.Send(CFHTTPManager.Instance.MakeSlotEnter(1000), null);
        CFHTTPManager.Instance.AddListener(this, "spin", r => answered = r.isSuccess);
        Engine.Run(1);
        Assert.True(Engine.Click("NoticeErrorPopupButton"));
        Assert.True(Engine.RunUntil(() => answered, 10));
        CFHTTPManager.Instance.RemoveListener(this, "spin");
    }

    [Fact]
    public void TheBetGoesUpDownAndToMax()
    {
        var scene = DevTests.EnterSlot("slot-bet");
        ulong start = scene.slotModel.totalBet.Value;
        Assert.True(Engine.RunUntil(() => Engine.Click("BetUpButton") && Engine.RunUntil(() => scene.slotModel.totalBet.Value > start, 1), 30));
        Assert.True(Engine.Click("BetDownButton"));
        Assert.True(Engine.RunUntil(() => scene.slotModel.totalBet.Value == start, 5));
        Assert.True(Engine.Click("MaxBetButton"));
        Assert.True(Engine.RunUntil(() => scene.slot.IsLastBet(), 5));
    }

    [Fact]
    public void ThePayTablePagesAndCloses()
    {
        TestSetup.EnterSlot(1);
        Assert.True(Engine.RunUntil(() => Engine.Click("PayTableButton") && Engine.RunUntil(() => Object.FindObjectOfType<PayTable>() != null, 1), 30));
        var pages = Object.FindObjectOfType<PayTableScrollViewController>();
        float first = pages.grid.anchoredPosition.x;
        // Two pages: right shows the second, right again wraps round to the first.
        Assert.True(Engine.Click("RightPageButton"));
        Assert.True(Engine.RunUntil(() => !pages.isAnimating && pages.grid.anchoredPosition.x == 2 * first, 2));
        Assert.True(Engine.Click("RightPageButton"));
        Assert.True(Engine.RunUntil(() => !pages.isAnimating && pages.grid.anchoredPosition.x == first, 2));
        Assert.True(Engine.Click("BackToGameButton"));
        Assert.True(Engine.RunUntil(() => Object.FindObjectOfType<PayTable>() == null, 5));
    }

    [Fact]
    public void AutoSpinRunsUntilStoppedOrShortOfCoins()
    {
        var scene = DevTests.EnterSlot("slot-auto-" + System.Guid.NewGuid().ToString("N"));
        int spins = 0;
        long coin = 0;
        CFHTTPManager.Instance.AddListener(this, "spin", r => { if (r.isSuccess) { spins++; coin = (long)r.json["coin"]; } });
        CFHTTPManager.Instance.AddListener(this, "next", r => { if (r.isSuccess) coin = (long)r.json["coin"]; });
        System.Func<bool> atRest = () => scene.slot.GetCurrentState() == JALNEDOR.Slot.SlotState.IdleState && !scene.slotModel.isFreeSpin.Value;
        Assert.True(Engine.RunUntil(atRest, 30));
        ulong bet = scene.slotModel.totalBet.Value;
        // Paid spins follow one another until the player stops them (free spins a random grid starts are played out first).
        Assert.True(Engine.Click("AutoSpinToggle"));
        Assert.True(Engine.RunUntil(() => spins >= 3, 300));
        Assert.True(Engine.Click("AutoSpinToggle"));
        Assert.True(Engine.RunUntil(() => !scene.slotModel.activateAutoSpin.Value && atRest(), 300));
        int stopped = spins;
        Engine.Run(10);
        Assert.Equal(stopped, spins);
        // Each spin took the bet and paid its win (and any reward on the way): the coins are the server's.
        Assert.True(Engine.RunUntil(() => User.Instance.coin.Value == (ulong)coin, 10));

        // Short of coins for the bet, auto spin stops at once: the more-coins notice and a lower bet.
        User.Instance.coin.Value = bet - 1;
        var notice = scene.slotUI.bottomUI.MoreCoinPopup.gameObject;
        Assert.True(Engine.Click("AutoSpinToggle"));
        Assert.True(Engine.RunUntil(() => !scene.slotModel.activateAutoSpin.Value && scene.slotModel.totalBet.Value < bet, 10));
        // The notice shows for its few seconds, then closes by itself.
        Assert.True(notice.activeSelf);
        Assert.True(Engine.RunUntil(() => !notice.activeSelf, 5));
        Assert.Equal(stopped, spins);
        CFHTTPManager.Instance.RemoveListener(this, "spin");
        CFHTTPManager.Instance.RemoveListener(this, "next");
    }
}
