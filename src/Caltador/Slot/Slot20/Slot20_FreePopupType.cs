namespace Caltador.Slot.Slot20
{
    /// <summary>
    /// Which free-spin moment Slot20's free-spin popup shows.
    /// </summary>
    public enum Slot20_FreePopupType
    {
        INTRO,
        CONGRATULATION,
        COMPLETED,
    }
}
