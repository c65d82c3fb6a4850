/*
 * Tests of coin changes. Each test enters the lobby or a slot as a new guest, and Dispose clears
 * the saved login. A shop purchase not marked paid shows a notice and leaves coins unchanged. A
 * paid one applies the server's balance, with the class-up bonus held back until the class-up
 * popup's Collect. A piggy bank break in play is refused, and the max bet with low coins yields a
 * surprise bonus.
 */
using System;
using Caltador;
using Caltador.InApp;
using Caltador.Lobby;
using Caltador.Model;
using Caltador.Popup;
using Caltador.Scene;
using JALNEDOR.Popup;
using UnityEngine;
using Xunit;

public class MoneyTests : IDisposable
{
    public void Dispose()
    {
        Settings.LastLogin = 0;
    }

    // A new guest in the lobby, the popups the lobby queues dropped.
    static void EnterLobby()
    {
        TestSetup.GuestInLobby("money-test-" + Guid.NewGuid().ToString("N"));
        // Drops the lobby's queued popups so they do not open over the shop or notices these tests
        // wait for.
        PopupManager.Instance.ClearSequence();
    }

    [Fact]
    public void AnUnpaidPurchaseGrantsNothing()
    {
        EnterLobby();
        // The shop is opened directly through its cached popup rather than through a lobby button.
        PopupManager.Instance.OpenCachedPopup<CoinShopPopup>(DEF.CACHED_COINSHOP_POPUP_ID, x => x.Init(ShopType.NORMAL, CouponType.NONE, 0));
        Assert.True(Engine.RunUntil(() => GameObject.Find("CoinShopCell(Clone)") != null, 10));
        ulong coin = User.Instance.coin.Value;

        // PayNextPurchase is not set here, so the purchase goes unpaid and ends in the notice.
        Assert.True(Engine.Click("CoinShopBuyButton"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("NoticeErrorPopup") != null, 5));
        // Runs on a little so that any late change to the coins would show in the check below.
        Engine.Run(1);
        Assert.Equal(coin, User.Instance.coin.Value);
    }

    [Fact]
    public void APaidPurchaseAppliesTheServersAnswer()
    {
        EnterLobby();
        ulong coin = User.Instance.coin.Value;
        ResponseBuyProduct answer = null;

        // Set before the buy so that this purchase is paid.
        Billing.Store.PayNextPurchase = true;
        InAppManager.Instance.BuyShopItem(new InAppProductInfo { product_id = InAppHelper.MEGA_PACK, order_place = 1 }, (resp, success) => answer = resp);
        Assert.True(Engine.RunUntil(() => answer != null, 5));
        Assert.True(answer.addBalance > 0);
        // For example, 1000 coins plus an addBalance of 500 must give a balance of 1500.
        Assert.Equal(coin + answer.addBalance, answer.balance);

        // The pack raises the class: the class-up bonus in the balance is added by the class-up popup's Collect.
        Assert.True(answer.membershipGrade > answer.membershipInfo.oldMembershipGrade);
        // Continuing the example, a class-up bonus of 200 leaves 1300 shown until Collect adds the
        // rest.
        Assert.Equal(answer.balance - answer.membershipInfo.membershipUpBonusCoin, User.Instance.coin.Value);
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_btnCollect") != null, 10));
        Assert.True(Engine.Click("m_btnCollect"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("ThanksPurchasePopup") != null, 10));
        Assert.Equal(answer.balance, User.Instance.coin.Value);
        Assert.Equal(answer.membershipGrade, User.Instance.membershipGrade.Value);
    }

    [Fact]
    public void BreakingAPiggyBankSpinsFilledIsRefusedInPlay()
    {
        var scene = DevTests.EnterSlot("money-piggy-" + Guid.NewGuid().ToString("N"));
        TestSetup.Spin();
        // Waits for idle after the spin so the piggy bank has been filled before it is opened.
        Assert.True(Engine.RunUntil(() => scene.slot.GetCurrentState() == JALNEDOR.Slot.SlotState.IdleState, 30));
        PopupManager.Instance.OpenCachedPopup<PiggyBankPopup>(DEF.CACHED_PIGGYBANK_POPUP_ID, x => x.Init(PausePopupType.INGAME));
        Assert.True(Engine.RunUntil(() => User.Instance.piggyBankInfo.Value?.piggyCoin > 0, 5));
        ulong coin = User.Instance.coin.Value;
        Assert.True(Engine.Click("PiggyBankBreakButton"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("NoticeErrorPopup") != null, 5));
        Engine.Run(1);
        // The refused break must leave the coins as they were before the click.
        Assert.Equal(coin, User.Instance.coin.Value);
    }

    [Fact]
    public void TheSurpriseBonusOpensInPlayWhenCoinsRunLow()
    {
        var scene = DevTests.EnterSlot("money-surprise-" + Guid.NewGuid().ToString("N"));
        // At the top bet the coins left fall below five spins' worth.
        Assert.True(Engine.RunUntil(() => Engine.Click("MaxBetButton") && scene.slot.IsLastBet(), 30));
        // The spin answer must flag surprise_bonus as 1 before the popup is awaited.
        Assert.Equal(1, (int)TestSetup.Spin()["surprise_bonus"]);
        Assert.True(Engine.RunUntil(() => GameObject.Find("SurpriseBonusPopup") != null, 30));
    }
}
