namespace JALNEDOR.UI
{
    /// <summary>
    /// The pointer events a list item's ListEventTrigger forwards to its ListView.
    /// </summary>
    public enum ListViewEventTriggerType
    {
        PointerEnter,
        PointerExit,
        PointerDown,
        PointerUp,
        PointerClick
    }
}
