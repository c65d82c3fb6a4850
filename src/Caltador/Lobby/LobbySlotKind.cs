namespace Caltador.Lobby
{
    /// <summary>
    /// The server's slot_kind: "Classic" or "Video".
    /// </summary>
    public enum LobbySlotKind
    {
        CLASSIC,
        VIDEO
    }
}
