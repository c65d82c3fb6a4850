namespace Caltador.Popup
{
    /// <summary>
    /// Cached by every scene; opened with Init(PausePopupType) and closed by its close button.
    /// </summary>
    public class SelectPopup : PausePopup
    {
        public void OnClickClose()
        {
            Close();
        }
    }
}
