namespace Caltador.Lobby
{
    /// <summary>
    /// An inbox entry's kind (the server's cat).
    /// </summary>
    public enum InBoxCategory
    {
        FREECOIN,
        COUPON,
        INVITE
    }
}
