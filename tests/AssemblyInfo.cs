using System;
using System.IO;
using System.Linq;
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
        // Each test's player starts afresh: nothing queued for the last one (quest rewards...) reaches the next.
        Engine.OnReset += () => User.Instance.Release();
        Server = GameServer.Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", Server.Url);
    }

    internal static GameServer.Server Server;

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

    // The welcome bonus and the launch notices closed, as a player does before picking a slot.
    internal static void CloseLobbyPopups()
    {
        Engine.Run(1);
        Engine.Click("CollectButton");
        while (Engine.RunUntil(() => Engine.Click("m_btnClose"), 2)) { }
    }

    // A new guest (or the guest of the given device) enters a slot from the lobby's list (a premium slot unlocked first,
    // as the gacha would), through the loading scene, and waits until it is idle.
    internal static GameScene EnterSlot(int kind, string deviceId = null)
    {
        var model = GuestInLobby(deviceId ?? "slot-" + kind + "-" + Guid.NewGuid().ToString("N")).model;
        CloseLobbyPopups();
        var info = model.mainLobbyListInfo.itemList.Concat(model.premiumLobbyListInfo.itemList).SelectMany(l => l)
            .OfType<Caltador.Lobby.LobbySlotInfo>().First(i => i.id == kind);
        if (info is Caltador.Lobby.LobbyPremiumSlotInfo) Server.Unlock(User.Instance.userID.Value, kind);
        Caltador.Scene.Scene.Load(Constants.SCENE_GAME_LOADING, kind, Caltador.Slot.SlotDataManager.Instance.GetSlotVersion(kind), info);
        Assert.True(Engine.RunUntil(() => Caltador.Scene.Scene.runningScene is GameScene g && g.slot != null
            && g.slot.GetCurrentState() == JALNEDOR.Slot.SlotState.IdleState, 30));
        return (GameScene)Caltador.Scene.Scene.runningScene;
    }

    internal static bool Idle(JALNEDOR.Slot.SlotMachine slot) => slot.GetCurrentState() == JALNEDOR.Slot.SlotState.IdleState;

    // A grid, row by row, of windows of the mode's reel strips as the server deals them: where a reel is named, the window
    // that has that symbol at that row, else the first window without the symbol none (0: the window at the strip's start).
    internal static int[] Grid(JALNEDOR.Slot.SlotMachine slot, string mode, int none, params (int reel, int id, int row)[] wants)
    {
        int cols = slot.reelController.GetCount(), rows = slot.model.reelRow;
        var strips = slot.model.reelStripList.First(s => s.id == mode).symbolIdList;
        var grid = new int[rows * cols];
        for (int c = 0; c < cols; c++)
        {
            var st = strips[c].Split(',').Select(int.Parse).ToArray();
            var w = wants.FirstOrDefault(x => x.reel == c && x.id != 0);
            int k = Enumerable.Range(0, st.Length).First(i => w.id != 0 ? st[(i + w.row) % st.Length] == w.id
                : Enumerable.Range(i, rows).All(j => st[j % st.Length] != none));
            for (int r = 0; r < rows; r++) grid[r * cols + c] = st[(k + r) % st.Length];
        }
        return grid;
    }

    // The server deals these grids (row by row from the top) to the player's next spins, in turn; then the player
    // presses spin once the slot takes it. Gives the spin answer.
    internal static LitJson.JsonData Spin(params int[][] grids)
    {
        Server.Force(User.Instance.userID.Value, grids);
        LitJson.JsonData answer = null;
        var owner = new object();
        Caltador.Net.CFHTTPManager.Instance.AddListener(owner, "spin", r => answer = r.json);
        Assert.True(Engine.RunUntil(() => Engine.Click("SpinButton") && Engine.RunUntil(() => answer != null, 2), 30));
        Caltador.Net.CFHTTPManager.Instance.RemoveListener(owner, "spin");
        return answer;
    }
}
