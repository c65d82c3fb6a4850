namespace Caltador.Slot.Slot19
{
    /// <summary>
    /// Which free-spin moment Slot19's free-spin popup shows.
    /// </summary>
    public enum Slot19_FreePopupType
    {
        INTRO,
        CONGRATULATION,
        COMPLETED,
        RETRIGGER,
    }
}
