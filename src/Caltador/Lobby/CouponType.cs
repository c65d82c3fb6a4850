namespace Caltador.Lobby
{
    /// <summary>
    /// A coin shop coupon; sent as coupon_type. NONE is the lowest.
    /// </summary>
    public enum CouponType
    {
        NONE,
        COUPON_20,
        COUPON_40
    }
}
