namespace Caltador.Lobby
{
    /// <summary>
    /// What a tap on a lobby banner does: BUY_COIN opens the shop, SLOT_LINK goes to a slot,
    /// WEB_LINK opens its address; the others only show their image.
    /// </summary>
    public enum LobbyBannerType
    {
        NORMAL,
        BUY_COIN,
        SLOT_LINK,
        WEB_LINK,
        EVENT,
        FB_CONN,
        RATE_US,
        TIME_BONUS
    }
}
