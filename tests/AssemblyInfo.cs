using System;
using System.IO;
using Caltador;
using Caltador.Scene;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world per process: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
    // Constants read GAME_SERVER_URL once per process, so one server started before any test serves them all;
    // saved settings go to a fresh folder of the run's own.
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Start()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", GameServer.Server.Start().Url);
    }

    // A guest login from the login scene into the lobby, on the given device (a new one is a new server user).
    internal static LobbyScene GuestInLobby(string deviceId)
    {
        Engine.Reset();
        Settings.LastLogin = 0;
        Settings.deviceUniqueIdentifier = deviceId;
        User.Instance.userID.Value = "0";
        Engine.LoadScene("LoginScene");
        Engine.Step();
        Assert.True(Engine.Click("m_btnGuest"));
        Assert.True(Engine.RunUntil(() => Caltador.Scene.Scene.runningScene is LobbyScene lobby && lobby.bottomUI != null, 20));
        return (LobbyScene)Caltador.Scene.Scene.runningScene;
    }
}
