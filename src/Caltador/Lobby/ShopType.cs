namespace Caltador.Lobby
{
    /// <summary>
    /// Which coin shop is open; sent as store_type.
    /// </summary>
    public enum ShopType
    {
        NORMAL,
        SALE_2X,
        SALE_3X
    }
}
