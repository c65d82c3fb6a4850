/*
 * Tests of the login scene. EnterLoginScene resets the engine, clears the saved login and Facebook
 * flag, sets the device id and sets userID to "0" before loading LoginScene. A guest login must
 * reach LobbyLoadingScene with a positive server-assigned id that is also saved in Settings. An
 * empty device id must fail and then show the notice, whose retry logs in once a device id is set.
 */
using System;
using Caltador;
using Caltador.Popup;
using JALNEDOR.Popup;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LoginTests
{
    static void EnterLoginScene(string deviceId)
    {
        Engine.Reset();
        Settings.LastLogin = 0;
        Settings.IsFacebookUser = 0;
        Settings.deviceUniqueIdentifier = deviceId;
        User.Instance.userID.Value = "0";
        Engine.LoadScene("LoginScene");
        Engine.Step();
    }

    // The notice once it is up (opened and given its text and callback).
    static NoticeErrorPopup Notice()
    {
        var notice = PopupManager.Instance.GetPopup<NoticeErrorPopup>();
        // A popup that exists but is inactive counts as absent, so callers wait until it is shown.
        return notice != null && notice.gameObject.activeInHierarchy ? notice : null;
    }

    [Fact]
    public void GuestLoginReachesLobbyLoadingWithTheServersUserId()
    {
        EnterLoginScene("login-test-device");
        Assert.True(Engine.Click("m_btnGuest"));
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "LobbyLoadingScene", 10));
        // ulong.Parse throws on a non-numeric id, which also fails the test.
        Assert.True(ulong.Parse(User.Instance.userID.Value) > 0);
        Assert.Equal(User.Instance.userID.Value, Settings.UserID);
    }

    [Fact]
    public void RefusedLoginFailsShowsTheNoticeAndItsRetryLogsIn()
    {
        EnterLoginScene(""); // the server refuses a login without a device id
        var state = LoginState.NONE;
        // LogIn is called directly and its callback records the state, so the test can wait for
        // FAILED.
        LoginManager.Instance.LogIn(true, info => state = info.state);
        Assert.True(Engine.RunUntil(() => state == LoginState.FAILED, 10));

        Assert.True(Engine.Click("m_btnGuest"));
        Assert.True(Engine.RunUntil(() => Notice() != null, 10));
        // The device id must be set before the retry, or the retry would be refused again.
        Settings.deviceUniqueIdentifier = "login-test-device";
        Notice().OnClickButton();
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "LobbyLoadingScene", 10));
    }
}
