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
using UnityEngine.UI;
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
        Assert.Equal(Ids(model.videoLobbyListInfo), Tiles(lobby, "video"));
        Assert.Equal(Ids(model.classicLobbyListInfo), Tiles(lobby, "classic"));
        Assert.Equal(Ids(model.favoriteLobbyListInfo), Tiles(lobby, "favorite"));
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

    // The top bar's back button, pressed until the slot lets the player go, leads to the lobby.
    static LobbyScene BackToLobby()
    {
        Assert.True(Engine.RunUntil(() => Engine.Click("m_BackButton")
            && Engine.RunUntil(() => Caltador.Scene.Scene.runningScene is LobbyScene l && l.bottomUI != null, 10), 30));
        return (LobbyScene)Caltador.Scene.Scene.runningScene;
    }

    [Fact]
    public void TheFavoriteTabShowsTheSlotPlayed()
    {
        TestSetup.EnterSlot(11);
        TestSetup.Spin();
        LobbyScene lobby = BackToLobby();
        Assert.True(Engine.Click("FavoriteSlotButton"));
        Engine.Run(1);
        Assert.Equal(1f, lobby.lobbyViewController.GetLobbyView("favorite").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(new List<int> { 11 }, Tiles(lobby, "favorite"));
    }

    [Fact]
    public void TheLaunchNoticesShowAfterTheLoginAndNotAfterASlot()
    {
        TestSetup.GuestInLobby("lobby-notices-" + Guid.NewGuid().ToString("N"));
        Engine.Run(1);
        Assert.True(Engine.Click("CollectButton"));
        Assert.True(Engine.RunUntil(() => GameObject.Find("LobbyLaunchPopup") != null, 5));
        while (Engine.RunUntil(() => Engine.Click("m_btnClose"), 2)) { }

        Assert.True(Engine.Click("Slot11"));
        Assert.True(Engine.RunUntil(() => Caltador.Scene.Scene.runningScene is GameScene g && g.slot != null, 30));
        BackToLobby();
        Engine.Run(3);
        Assert.Null(GameObject.Find("LobbyLaunchPopup"));
    }

    // A notice closed with its close button leads to the next; following one (BUY COINS) ends the rest: once the shop
    // closes, no notice follows.
    [Fact]
    public void FollowingALaunchNoticeEndsTheNotices()
    {
        TestSetup.GuestInLobby("lobby-notice-go-" + Guid.NewGuid().ToString("N"));
        Engine.Run(1);
        Assert.True(Engine.Click("CollectButton"));
        Func<string> button = () => GameObject.Find("LobbyLaunchPopup")?.transform.Find("m_txtButton").GetComponent<Text>().text;
        Assert.True(Engine.RunUntil(() => button() == "GO", 5));
        Assert.True(Engine.Click("m_btnClose"));
        Assert.True(Engine.RunUntil(() => button() == "BUY COINS", 5));
        Assert.True(Engine.Click("GoButton"));
        Assert.True(Engine.RunUntil(() => Engine.Click("CoinShopCloseButton"), 5));
        Engine.Run(3);
        Assert.Null(GameObject.Find("LobbyLaunchPopup"));
    }

    // A ticker item rolling that broadcast win, with its coins.
    static bool Rolls(string broadId, string coins) => UnityEngine.Object.FindObjectsOfType<BroadcastItem>().Any(i => i.isMove
        && i.GetBroadId() == broadId && i.GetComponentsInChildren<Text>().Any(t => t.name == "m_WinCoin" && t.text == coins));

    [Fact]
    public void TheTickerRollsTheBigWinsOfOtherPlayers()
    {
        DevTests.EnterSlot("lobby-winner-" + Guid.NewGuid().ToString("N"));
        LitJson.JsonData win = TestSetup.Spin(Enumerable.Repeat(2, 15).ToArray());
        string broadId = win["broad_id"].ToString(), coins = ((long)win["win"]).ToString("#,#0");

        // The winner's own lobby does not offer the win; another player's does.
        BackToLobby();
        Engine.Run(3);
        Assert.False(Rolls(broadId, coins));
        TestSetup.GuestInLobby("lobby-ticker-" + Guid.NewGuid().ToString("N"));
        Assert.True(Engine.RunUntil(() => Rolls(broadId, coins), 10));
    }
}
