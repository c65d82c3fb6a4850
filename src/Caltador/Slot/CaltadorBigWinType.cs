namespace Caltador.Slot
{
    /// <summary>
    /// Win-to-total-bet ratios at which a win becomes big, mega and epic (the top tier).
    /// </summary>
    public enum CaltadorBigWinType
    {
        Big = 10,
        Mega = 30,
        Caltador = 100,
    }
}
