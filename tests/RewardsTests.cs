/*
 * Drives the lobby's reward features through clicks and checks the coin balance against what each
 * one shows or pays: the time bonus, the daily wheel, the daily stamp, quests, the inbox, gifts
 * between two logins and big-win cards with likes. Most tests start from a fresh guest via
 * EnterLobby. The gift test logs in twice on one device with FacebookInLobby and SignOut. The slot
 * tests enter slot 9 or a dev slot instead. Dispose puts back the two settings that the login
 * tests change.
 */
using System;
using System.Linq;
using Caltador;
using Caltador.Lobby;
using Caltador.Platform;
using Caltador.Popup;
using Caltador.Scene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RewardsTests : IDisposable
{
    public void Dispose()
    {
        // xUnit builds a new instance for each test and calls Dispose after it, so these two
        // settings are zeroed before the next test starts.
        Settings.LastLogin = 0;
        Settings.IsFacebookUser = 0;
    }

    // A new guest each test (a device of its own), in the lobby with the welcome and launch popups closed.
    static LobbyScene EnterLobby()
    {
        // Clears any profile left by an earlier login test, so the guest below starts without one.
        User.Instance.fbUser.Value = null;
        // The "N" format gives 32 hex digits with no hyphens, so each call gets a device id that
        // no earlier test used, and so a new account whose rewards are unclaimed.
        TestSetup.GuestInLobby("rewards-" + Guid.NewGuid().ToString("N"));
        TestSetup.CloseLobbyPopups();
        // The cast throws if the running scene is not the lobby by now.
        return (LobbyScene)Caltador.Scene.Scene.runningScene;
    }

    /// <summary>
    /// Reads the live balance on each access, so before and after values are separate snapshots.
    /// </summary>
    static ulong Coins => User.Instance.coin.Value;

    // A popup on screen carries its class's name.
    static bool Open<T>() where T : JALNEDOR.Popup.Popup => GameObject.Find(typeof(T).Name) != null;

    // The text of a Text named child under the first active object named parent.
    static string Text(string parent, string child) =>
        GameObject.Find(parent).GetComponentsInChildren<Text>(true).First(t => t.name == child).text;

    [Fact]
    public void TheTimeBonusClaimsItsCoinsAndCountsDownAgain()
    {
        LobbyScene lobby = EnterLobby();
        ulong before = Coins;
        // A new guest's time bonus is ready, so its label reads COLLECT rather than a countdown.
        Assert.Equal("COLLECT", Text("TimeBonusButton", "m_txtTime"));

        Assert.True(Engine.Click("TimeBonusButton"));
        Assert.True(Engine.RunUntil(() => Coins > before, 5));
        // The credit must equal the model's timeBonusCoin exactly; any other payment on the way
        // would break the equality.
        Assert.Equal(before + lobby.model.timeBonusCoin.Value, Coins);
        Assert.False(lobby.model.timeBonusActive.Value);
        Engine.Run(2);
        // Two runs after the claim, the label shows a countdown whose text begins "14:".
        Assert.StartsWith("14:", Text("TimeBonusButton", "m_txtTime"));

        // Not ready again: a click asks nothing.
        Assert.True(Engine.Click("TimeBonusButton"));
        Engine.Run(1);
        // The balance has not moved since the claim, so the second click paid nothing.
        Assert.Equal(before + lobby.model.timeBonusCoin.Value, Coins);
    }

    [Fact]
    public void TheDailyWheelSpinsToThePrizeAndTheSpecialSpinIsAnUnpaidPurchase()
    {
        EnterLobby();
        ulong before = Coins;
        Assert.True(Engine.Click("DailySpinButton"));
        Assert.True(Engine.RunUntil(() => Open<DailySpinPopup>(), 5));
        Assert.True(Engine.Click("m_btnSpin"));
        // The result view appears only once the wheel has stopped, hence the longer wait of 10.
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_ResultInfoView") != null, 10));
        Assert.True(Engine.Click("m_btnCollect"));
        Engine.Run(1);
        Assert.True(Coins > before);
        Assert.False(Open<DailySpinPopup>());

        // The day's spin is used: the wheel now offers the special spin, which the store does not sell.
        ulong after = Coins;
        Assert.True(Engine.Click("DailySpinButton"));
        Assert.True(Engine.RunUntil(() => Open<DailySpinPopup>(), 5));
        Assert.True(Engine.Click("m_btnSpin"));
        // With no paid purchase set, the special spin's purchase fails and an error notice opens
        // instead of the wheel turning.
        Assert.True(Engine.RunUntil(() => Open<NoticeErrorPopup>(), 5));
        Assert.True(Engine.Click("NoticeErrorPopupButton"));
        Engine.Run(1);
        Assert.Equal(after, Coins);

        // Paid, the special spin turns the wheel to the prize the purchase brought.
        Billing.Store.PayNextPurchase = true;
        Assert.True(Engine.Click("m_btnSpin"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_ResultInfoView") != null, 10));
        Assert.True(Engine.Click("m_btnCollect"));
        Engine.Run(1);
        Assert.True(Coins > after);
    }

    [Fact]
    public void TheDailyStampClaimsTodaysStampWithTheDailyBonusOnce()
    {
        LobbyScene lobby = EnterLobby();
        ulong before = Coins;
        Assert.True(lobby.model.dailyBonusActive.Value);
        Assert.True(Engine.Click("DailyStampButton"));
        Assert.True(Engine.RunUntil(() => Open<DailyStampPopup>(), 5));
        Engine.Run(1);
        // The first stamp item shows the daily coin as 50,000, the amount added in the sum below.
        Assert.Equal("50,000", Text("m_Items0", "m_txtDailyCoin"));

        Assert.True(Engine.Click("CollectButton"));
        Assert.True(Engine.RunUntil(() => !lobby.model.dailyBonusActive.Value, 5));
        // Stamp and daily bonus are paid together: with before at 1,000,000 and dailyBonusPayCoin
        // at 20,000, the balance must be 1,070,000.
        Assert.Equal(before + 50000 + lobby.model.dailyBonusPayCoin.Value, Coins);

        // Claimed today: Collect only closes.
        Assert.True(Engine.Click("CollectButton"));
        Engine.Run(1);
        Assert.False(Open<DailyStampPopup>());
        Assert.True(Engine.Click("DailyStampButton"));
        Engine.Run(2);
        Assert.True(Engine.Click("CollectButton"));
        Engine.Run(1);
        // The same sum as before the second visit, so reopening and collecting again added
        // nothing.
        Assert.Equal(before + 50000 + lobby.model.dailyBonusPayCoin.Value, Coins);
    }

    [Fact]
    public void TheDailyQuestsListTheServersQuests()
    {
        EnterLobby();
        Assert.True(Engine.Click("QuestButton"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("QuestCell(Clone)") != null, 5));
        Assert.False(Open<NoticeErrorPopup>());
        // The first quest cell's title comes from the server's quest list.
        Assert.Equal("SPIN 50 TIMES", Text("QuestCell(Clone)", "m_txtTitle"));
        Assert.True(Engine.Click("CloseButton"));
        Engine.Run(1);
        Assert.False(Open<DailyQuestPopup>());
    }

    [Fact]
    public void TheInboxClaimsOneGiftThenAllAndItsCouponOpensTheCoinShop()
    {
        EnterLobby();
        ulong before = Coins;
        Assert.True(Engine.Click("InboxButton"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("InboxCell(Clone)") != null, 5));
        Assert.Equal("Sent you 100,000 coins", Text("InboxCell(Clone)", "m_txtInfo"));

        Assert.True(Engine.Click("m_goCollect"));
        Assert.True(Engine.RunUntil(() => Coins == before + 100000, 5));
        Assert.True(Engine.Click("CollectAllButton"));
        // Collect All adds 50,000 more on top of the first 100,000, and afterwards no collect
        // button is left.
        Assert.True(Engine.RunUntil(() => Coins == before + 150000, 5));
        Assert.Null(GameObject.Find("m_goCollect"));

        // The coupon is left; it is used in the coin shop, which shows its kind (the 20% coupon's decoration).
        Assert.True(Engine.Click("CouponButton"));
        Assert.True(Engine.RunUntil(() => Open<CoinShopPopup>(), 5));
        Assert.False(Open<InboxPopup>());
        // The test waits for goDecos3 to leave the screen before checking that goDecos2 is there.
        Assert.True(Engine.RunUntil(() => GameObject.Find("goDecos3") == null, 5));
        Assert.NotNull(GameObject.Find("goDecos2"));
    }

    // A Facebook login from the login scene into the lobby, its popups closed; gives the player's Facebook profile.
    static FBUser FacebookInLobby()
    {
        // Click is retried inside RunUntil until the button exists and takes the press, within 10.
        Assert.True(Engine.RunUntil(() => Engine.Click("m_btnFacebook"), 10));
        // Waits for both the lobby scene and its bottomUI, so the popups closed next are ones that
        // have already opened.
        Assert.True(Engine.RunUntil(() => Caltador.Scene.Scene.runningScene is LobbyScene lobby && lobby.bottomUI != null, 20));
        TestSetup.CloseLobbyPopups();
        return User.Instance.fbUser.Value;
    }

    static void SignOut()
    {
        Assert.True(Engine.Click("m_MenuButton"));
        // Each menu step is retried in the same way because the next button appears only after the
        // previous click.
        Assert.True(Engine.RunUntil(() => Engine.Click("SettingsButton"), 2));
        Assert.True(Engine.RunUntil(() => Engine.Click("goSignout"), 5));
    }

    [Fact]
    public void AGiftSentToAFacebookFriendReachesTheFriendsInbox()
    {
        Engine.Reset();
        Settings.LastLogin = 0;
        // A new device id, set before the login scene loads, so the two logins below are new
        // accounts on one device.
        Settings.deviceUniqueIdentifier = "rewards-gift-" + Guid.NewGuid().ToString("N");
        Engine.LoadScene("LoginScene");
        FBUser friend = FacebookInLobby();
        SignOut();
        FBUser me = FacebookInLobby();
        // The two logins must yield different profiles, or the gift below would go to the sender.
        Assert.NotEqual(friend.uid, me.uid);

        // The friend who plays is listed; the gift sent takes them off the list.
        Assert.True(Engine.Click("SendGiftButton"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("GiftCell(Clone)") != null, 5));
        Assert.Equal(friend.name, Text("GiftCell(Clone)", "m_txtName"));
        Assert.True(Engine.Click("m_btnSendGift"));
        // The cell goes away once the gift has been sent.
        Assert.True(Engine.RunUntil(() => GameObject.Find("GiftCell(Clone)") == null, 5));
        Assert.True(Engine.Click("CloseButton"));

        SignOut();
        // Logging in again on this device yields the first profile, the gift's receiver.
        Assert.Equal(friend.uid, FacebookInLobby().uid);
        Assert.True(Engine.Click("InboxButton"));
        // The receiver's inbox must hold an entry whose user name text is the sender's name.
        Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectsOfType<InBoxUnitUser>().Any(u =>
            u.GetComponentsInChildren<Text>().Any(t => t.name == "m_txtUserName" && t.text == me.name)), 5));
    }

    [Fact]
    public void ABigWinCompletesAQuestWhoseBannerShowsInPlay()
    {
        DevTests.EnterSlot("rewards-quest-" + Guid.NewGuid().ToString("N"));
        // Fifteen equal symbols win big; the spin's answer must carry a daily_quest entry.
        Assert.True(TestSetup.Spin(Enumerable.Repeat(2, 15).ToArray()).Keys.Contains("daily_quest"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("m_QuestCompletePopup") != null && Text("m_QuestCompletePopup", "m_txtTitle") == "GET A BIG WIN", 30));
    }

    [Fact]
    public void ABigWinIsBroadcastAndALikeOnItsCardPaysTheCardsCoins()
    {
        // One player's big win (fifteen equal symbols pay on every line) is offered to another player in play.
        TestSetup.EnterSlot(9);
        // The win is cast through long to ulong and shortened in the same way as the card's coin
        // text, so the two strings can be compared.
        string win = Caltador.Util.Utils.GetShortenNumberEx((ulong)(long)TestSetup.Spin(Enumerable.Repeat(2, 15).ToArray())["win"]);
        var slot = TestSetup.EnterSlot(9).slot;
        Func<string, string> shown = name => GameObject.Find(name)?.GetComponent<Text>().text;
        // Waits up to 60 for the slot to be idle, the like button to be interactable and the card
        // to show this win.
        Assert.True(Engine.RunUntil(() => slot.GetCurrentState() == JALNEDOR.Slot.SlotState.IdleState
            && GameObject.Find("m_BtnLike")?.GetComponent<Button>().interactable == true && shown("m_WinCoin") == win, 60));
        ulong before = Coins;
        string getCoin = shown("m_GetCoin");
        Assert.True(Engine.Click("m_BtnLike"));
        Assert.True(Engine.RunUntil(() => Coins > before, 10));
        // The coins gained, shortened, must read the same as the card's m_GetCoin text.
        Assert.Equal(getCoin, Caltador.Util.Utils.GetShortenNumberEx(Coins - before));
    }
}
