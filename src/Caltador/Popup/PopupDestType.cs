namespace Caltador.Popup
{
    /// <summary>
    /// Where a lobby launch notice's button goes (LobbyPopupInfo.clickDestType): nowhere, into the
    /// slot given by clickURL, to the inbox, to the coin shop, or to the address in clickURL.
    /// </summary>
    public enum PopupDestType
    {
        NONE,
        GOINGAME,
        GONOTE,
        GOBUYING,
        GOLINK
    }
}
