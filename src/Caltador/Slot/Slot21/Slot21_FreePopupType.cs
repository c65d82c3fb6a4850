namespace Caltador.Slot.Slot21
{
    /// <summary>
    /// Which free-spin moment Slot21's free-spin popup shows.
    /// </summary>
    public enum Slot21_FreePopupType
    {
        INTRO,
        CONGRATULATION,
        COMPLETED,
        RETRIGGER,
    }
}
