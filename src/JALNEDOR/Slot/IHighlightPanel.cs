namespace JALNEDOR.Slot
{
    /// <summary>
    /// A panel that dims the reels while hit symbols are shown.
    /// </summary>
    public interface IHighlightPanel
    {
        void Show();
        void Hide();
    }
}
