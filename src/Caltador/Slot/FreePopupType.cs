namespace Caltador.Slot
{
    /// <summary>
    /// Which free-spin moment a popup shows.
    /// </summary>
    public enum FreePopupType
    {
        INTRO,
        ADD,
        RETRIGGER,
        LAST,
        COMPLETED,
        CONGRATULATION,
    }
}
