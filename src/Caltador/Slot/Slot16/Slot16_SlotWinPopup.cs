namespace Caltador.Slot.Slot16
{
    /// <summary>
    /// Uses the common big-win popup behaviour unchanged.
    /// </summary>
    public class Slot16_SlotWinPopup : SlotWinPopup
    {
    }
}
