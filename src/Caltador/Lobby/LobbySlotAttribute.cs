namespace Caltador.Lobby
{
    /// <summary>
    /// Tag of a slot tile. NEW, FEATURED and HOT pick the poster tag (sprites 0, 1, 2);
    /// MAINTENANCE hides the download icon; UPDATE (slot not in this build) hides the download UI.
    /// </summary>
    public enum LobbySlotAttribute
    {
        NONE,
        NEW,
        FEATURED,
        HOT,
        MAINTENANCE,
        JACKPOT,
        UPDATE
    }
}
