namespace Caltador.Lobby
{
    /// <summary>
    /// An inbox entry's subkind (the server's sub).
    /// </summary>
    public enum InBoxSubCategory
    {
        FREECOIN,
        COUPON_20,
        COUPON_40
    }
}
