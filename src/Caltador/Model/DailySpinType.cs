namespace Caltador.Model
{
    /// <summary>
    /// The daily wheel's kind of spin: the free one, or the special one offered for purchase.
    /// </summary>
    public enum DailySpinType
    {
        NORMAL,
        SPECIAL
    }
}
