namespace Caltador.Lobby
{
    /// <summary>
    /// What a lobby tile opens: a slot machine or a prize machine (gacha).
    /// </summary>
    public enum LobbyItemType
    {
        SLOT,
        GACHA
    }
}
