/*
 * Tests of the lobby and in-play menu. EnterLobby logs in through the given login button, waits
 * for the lobby with its topUI set, then closes the lobby's popups. The tests check that sound and
 * music switches set the volumes and survive a new login. They check that sign-out clears the
 * saved Facebook login, that a level-up spin's coins reach the counter, and that each in-play menu
 * item opens and closes its popup.
 */
using System;
using Caltador;
using Caltador.Popup;
using Caltador.Scene;
using JALNEDOR.Sound;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests : IDisposable
{
    /// <summary>
    /// Restores every setting the tests change, so later tests start with no saved login, no
    /// Facebook flag and sound and music on.
    /// </summary>
    public void Dispose()
    {
        Settings.LastLogin = 0;
        Settings.IsFacebookUser = 0;
        Settings.sound = true;
        Settings.music = true;
    }

    static void EnterLobby(string button)
    {
        Engine.Reset();
        Settings.LastLogin = 0;
        Settings.deviceUniqueIdentifier = "menu-test-device";
        User.Instance.userID.Value = "0";
        Engine.LoadScene("LoginScene");
        Engine.Step();
        Assert.True(Engine.Click(button));
        // Waits until the running scene is the lobby and its topUI is set, not just for the scene
        // name.
        Assert.True(Engine.RunUntil(() => Caltador.Scene.Scene.runningScene is LobbyScene lobby && lobby.topUI != null, 20));
        TestSetup.CloseLobbyPopups();
    }

    [Fact]
    public void SoundAndMusicSwitchesPersistAndApply()
    {
        EnterLobby("m_btnGuest");
        Assert.True(Engine.Click("m_MenuButton"));
        // The click is retried inside RunUntil until the opened menu's sound button takes it.
        Assert.True(Engine.RunUntil(() => Engine.Click("m_SoundButton"), 2));
        Assert.True(Engine.Click("m_MusicButton"));
        // One click on each switch turns it off and drops its volume to zero.
        Assert.False(Settings.sound);
        Assert.False(Settings.music);
        Assert.Equal(0f, SoundManager.Instance.FxVolume);
        Assert.Equal(0f, SoundManager.Instance.BgmVolume);

        // A restart reads the switches back and applies them.
        EnterLobby("m_btnGuest");
        // After a new login, the stored off switches are applied again before any click.
        Assert.Equal(0f, SoundManager.Instance.FxVolume);
        Assert.Equal(0f, SoundManager.Instance.BgmVolume);
        Assert.True(Engine.Click("m_MenuButton"));
        // A second click on sound turns it back on, and the effects volume returns to 1.
        Assert.True(Engine.RunUntil(() => Engine.Click("m_SoundButton"), 2));
        Assert.True(Settings.sound);
        Assert.Equal(1f, SoundManager.Instance.FxVolume);
    }

    [Fact]
    public void SignOutClearsTheSavedLogin()
    {
        EnterLobby("m_btnFacebook");
        // A Facebook login marks the user as a Facebook user and saves a login.
        Assert.Equal(1, Settings.IsFacebookUser);
        Assert.NotEqual(0, Settings.LastLogin);
        Assert.True(Engine.Click("m_MenuButton"));
        Assert.True(Engine.RunUntil(() => Engine.Click("SettingsButton"), 2));
        Assert.True(Engine.RunUntil(() => Engine.Click("goSignout"), 5));
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "LoginScene", 5));
        Assert.Equal(0, Settings.LastLogin);
        Assert.Equal(0, Settings.IsFacebookUser);
        // "0" is the value EnterLobby writes before logging in, so the user id is back to its
        // logged-out value.
        Assert.Equal("0", User.Instance.userID.Value);
    }

    [Fact]
    public void ALevelUpInPlayPaysItsRewardIntoTheCoinCounter()
    {
        TestSetup.EnterSlot(1);
        LitJson.JsonData answer;
        // Spins repeat until an answer carries levelup_bonus, and that answer's coin is the
        // balance to expect.
        do answer = TestSetup.Spin(); while (!answer.Keys.Contains("levelup_bonus"));
        // The win, the level-up reward and the rewards of quests done on the way reach the counter: the server's coins.
        var counter = UnityEngine.Object.FindObjectOfType<Caltador.UI.MyCoinHUD>().GetComponentInChildren<UnityEngine.UI.Text>();
        // Formatted with group separators, so for example 1234567 becomes "1,234,567" under an
        // English culture.
        string coin = ((long)answer["coin"]).ToString("#,#0");
        Assert.True(Engine.RunUntil(() => counter.text == coin, 30));
    }

    [Fact]
    public void TheMenuOpensInPlay()
    {
        // The lobby's popups closed, as a player does before picking a slot.
        EnterLobby("m_btnGuest");
        Assert.True(Engine.Click("Slot1"));
        // The slot must be loaded and idle before the menu is opened.
        Assert.True(Engine.RunUntil(() => Caltador.Scene.Scene.runningScene is GameScene g && g.slot != null
            && g.slot.GetCurrentState() == JALNEDOR.Slot.SlotState.IdleState, 30));
        // In play the menu has the pay table and, for a guest, the Facebook connect besides its popups; each item
        // closes the menu and opens its own, whose close returns to play.
        foreach (var (item, popup, close) in new[] {
            ("m_PaytableButtonObject", typeof(PayTable), "BackToGameButton"), ("m_FBButtonObject", typeof(FBConnectPopup), "CloseButton"),
            ("RateUsButton", typeof(MenuRateUsPopup), "CloseButton"), ("SettingsButton", typeof(MenuSettingsPopup), "CloseButton"),
            ("AboutButton", typeof(MenuAboutPopup), "CloseButton") })
        {
            Assert.True(Engine.RunUntil(() => Engine.Click("m_MenuButton"), 5));
            Assert.True(Engine.RunUntil(() => Engine.Click(item), 2));
            // The item's popup must be open and TopMenuPopup2 gone, which shows the item closed
            // the menu.
            Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType(popup) != null && UnityEngine.Object.FindObjectOfType<TopMenuPopup2>() == null, 5));
            Assert.True(Engine.Click(close));
            // The loop goes on to the next item only once this popup has closed.
            Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType(popup) == null, 5));
        }
    }
}
