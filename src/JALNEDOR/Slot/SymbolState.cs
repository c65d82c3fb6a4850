namespace JALNEDOR.Slot
{
    /// <summary>
    /// What a symbol is showing; SymbolStateDisplay and the symbol triggers react to it.
    /// </summary>
    public enum SymbolState
    {
        NORMAL,
        SPIN,
        SPIN_STOP,
        APPEAR,
        NOT_APPEAR,
        HIT,
        NO_HIT,
        STICKY,
        MULTIPLY,
        EXTRA,
        ETC_1,
        ETC_2,
        ETC_3,
        ETC_5,
    }
}
