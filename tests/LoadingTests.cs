/*
 * Two tests drive the login-to-lobby path through the loading scene. One logs in a guest and
 * checks that the user singleton holds positive coin, gem, level and next-XP values and non-null
 * piggy bank and time bonus info. The other blanks the session id so the lobby loading request is
 * refused, then checks for the RECONNECT notice. It restores the session and clicks the notice's
 * button to reach the lobby.
 */
using Caltador;
using Caltador.Popup;
using JALNEDOR.Popup;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoadingTests
{
    [Fact]
    public void TheLoadingSceneFillsTheUserFromTheServersAnswer()
    {
        // Resetting the engine, the saved login and the user singleton, and fixing the device id,
        // gives each run the same guest start.
        Engine.Reset();
        Settings.LastLogin = 0;
        Settings.deviceUniqueIdentifier = "loading-test-device";
        User.Instance.Release();
        Engine.LoadScene("LoginScene");
        Engine.Step();
        Assert.True(Engine.Click("m_btnGuest"));
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "LobbyScene", 20));

        User user = User.Instance;
        Assert.True(user.coin.Value > 0);
        Assert.True(user.gem.Value > 0);
        Assert.True(user.level.Value > 0);
        Assert.True(user.nextXP.Value > 0);
        Assert.NotNull(user.piggyBankInfo.Value);
        Assert.NotNull(user.timebonusInfo.Value);
        // Cleared so the next test does not start from this saved login.
        Settings.LastLogin = 0;
    }

    [Fact]
    public void AFailedAnswerShowsTheConnectionNoticeWhoseRetryLoadsTheLobby()
    {
        // A fresh GUID makes a new guest on every run.
        TestSetup.GuestInLobby("loading-retry-" + System.Guid.NewGuid().ToString("N"));
        // The session lost, the server refuses the lobby's data: the loading scene shows the connection notice.
        string session = User.Instance.sessID.Value;
        User.Instance.sessID.Value = "";
        Caltador.Scene.Scene.Load(Constants.SCENE_LOBBY_LOADING);
        Assert.True(Engine.RunUntil(() => PopupManager.Instance.GetPopup<NoticeErrorPopup>()?.gameObject.activeInHierarchy == true, 20));
        Assert.Equal("LobbyLoadingScene", SceneManager.GetActiveScene().name);
        // The notice's button label is read from the object named m_txtBtn.
        Assert.Equal("RECONNECT", GameObject.Find("m_txtBtn").GetComponent<UnityEngine.UI.Text>().text);
        // Back online, its button asks again and the lobby opens.
        User.Instance.sessID.Value = session;
        Assert.True(Engine.Click("NoticeErrorPopupButton"));
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "LobbyScene", 20));
        Settings.LastLogin = 0;
    }
}
