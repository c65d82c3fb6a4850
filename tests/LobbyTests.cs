using System;
using System.Collections.Generic;
using System.Linq;
using Caltador;
using Caltador.Gacha;
using Caltador.Lobby;
using Caltador.Scene;
using Caltador.Slot;
using JALNEDOR.Slot;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LobbyTests : IDisposable
{
    // The login each test makes is not kept for the next start (the splash test expects the login scene).
    public void Dispose()
    {
        Settings.LastLogin = 0;
    }

    // Logs in as a guest from the login scene and runs until the lobby is up.
    static LobbyScene EnterLobby()
    {
        return TestSetup.GuestInLobby("lobby-test-device");
    }

    static List<int> Ids(LobbyListInfo list) => list.itemList.SelectMany(l => l).Select(i => i.id).OrderBy(i => i).ToList();

    static List<int> Tiles(LobbyScene lobby, string viewID) =>
        lobby.lobbyViewController.GetLobbyView(viewID).GetComponentsInChildren<LobbyDownloadItem>(true).Select(i => i.info.id).OrderBy(i => i).ToList();

    [Fact]
    public void TheModelFillsEachViewListFromThePreloaderAnswer()
    {
        LobbyScene lobby = EnterLobby();
        CaltadorLobbyModel model = lobby.model;
        List<SlotDataListItem> shipped = Resources.Load<SlotDataList>("Data/SlotDataList").slotList;
        List<int> all = shipped.Select(s => s.kind).Where(k => k < 1000).OrderBy(k => k).ToList(); // the lobby opens no id of 1000 or more
        List<int> main = Ids(model.mainLobbyListInfo);

        Assert.NotEmpty(main);
        Assert.Equal(main, Ids(model.videoLobbyListInfo).Concat(Ids(model.classicLobbyListInfo)).OrderBy(k => k));
        Assert.Equal(main, Ids(model.newLobbyListInfo).Concat(Ids(model.oldLobbyListInfo)).OrderBy(k => k));
        Assert.Equal(all, main.Concat(Ids(model.premiumLobbyListInfo)).OrderBy(k => k));
        Assert.All(model.premiumLobbyListInfo.itemList.SelectMany(l => l), i => Assert.IsType<LobbyPremiumSlotInfo>(i));
        Assert.Equal(Resources.Load<GachaDataList>("Data/GachaDataList").gachaList.Select(g => g.kind).OrderBy(k => k), Ids(model.gachaLobbyListInfo));

        // Each view shows one tile for each item of the list it reads.
        Assert.Equal(main, Tiles(lobby, "main"));
        Assert.Equal(Ids(model.newLobbyListInfo), Tiles(lobby, "video"));
        Assert.Equal(Ids(model.classicLobbyListInfo), Tiles(lobby, "classic"));
        Assert.Equal(Ids(model.oldLobbyListInfo), Tiles(lobby, "favorite"));
        Assert.Equal(Ids(model.premiumLobbyListInfo), Tiles(lobby, "premium"));
        Assert.Equal(Ids(model.gachaLobbyListInfo), Tiles(lobby, "gacha"));
    }

    [Fact]
    public void ASlotItemOpensTheGameLoadingSceneWithItsKind()
    {
        LobbyScene lobby = EnterLobby();
        lobby.lobbyViewController.GoTo("main"); // an earlier run may have left the lobby on another view
        Engine.Step();
        LobbySlotItem item = lobby.lobbyViewController.GetLobbyView("main").GetComponentsInChildren<LobbySlotItem>().First(i => i.info.id < 1000);
        LobbySlotInfo info = (LobbySlotInfo)item.info;

        // The tile is pressed by its slot's name, as the host does.
        Assert.True(Engine.Click(SlotDataManager.Instance.GetItem(info.id).name));
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().name == "GameLoadingScene", 20));
        Assert.Equal(new object[] { info.id, info.version, info }, lobby.parameters);
    }
}
