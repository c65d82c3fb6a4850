namespace Caltador.Slot.Slot15
{
    /// <summary>
    /// The two free-spin gauges: the win multiplier and the extra free spins.
    /// </summary>
    public enum FreeBonusType
    {
        Multiplier,
        Freecount,
    }
}
