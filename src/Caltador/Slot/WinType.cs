namespace Caltador.Slot
{
    /// <summary>
    /// Tier of a big win, from 10, 30 and 100 times the total bet up to the jackpot.
    /// </summary>
    public enum WinType
    {
        NONE,
        BIGWIN,
        MEGAWIN,
        EPIKWIN,
        JACKPOT,
    }
}
