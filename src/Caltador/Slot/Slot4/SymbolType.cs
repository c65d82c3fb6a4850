namespace Caltador.Slot.Slot4
{
    /// <summary>
    /// Symbol ids of the machine with a rule of their own; the jackpot letters are the highest ids.
    /// </summary>
    public enum SymbolType
    {
        FREE_SPIN = 512,
        JACKPOT_LETTER_J = 1024,
        JACKPOT_LETTER_A = 2048,
        JACKPOT_LETTER_T = 4096,
    }
}
