using Caltador;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SplashTests
{
    [Fact]
    public void SplashLoadsLoginSceneAfterItsFadesAndNotBefore()
    {
        Engine.Reset();
        Settings.LastLogin = 0; // no saved login: the login scene stays
        Settings.IsFacebookUser = 0;
        Engine.LoadScene("SplashLoadingScene");
        Engine.Run(5.8f); // fade in 2 s, hold 2 s, fade out 1 s, wait 1 s
        Assert.Equal("SplashLoadingScene", SceneManager.GetActiveScene().name);
        Engine.Run(0.5f);
        Assert.Equal("LoginScene", SceneManager.GetActiveScene().name);
    }
}
