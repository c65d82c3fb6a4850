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
        Settings.LastLogin = 0;
    }

    [Fact]
    public void AFailedAnswerShowsTheConnectionNotice()
    {
        Engine.Reset();
        User.Instance.Release(); // no session: the server refuses the request
        Engine.LoadScene("LobbyLoadingScene");
        NoticeErrorPopup notice = null;
        Assert.True(Engine.RunUntil(() => (notice = PopupManager.Instance.GetPopup<NoticeErrorPopup>()) != null && notice.gameObject.activeInHierarchy, 20));
        Assert.Equal("LobbyLoadingScene", SceneManager.GetActiveScene().name);
    }
}
