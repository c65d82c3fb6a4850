using System;
using System.IO;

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
}
