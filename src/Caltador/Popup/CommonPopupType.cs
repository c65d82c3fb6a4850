namespace Caltador.Popup
{
    /// <summary>
    /// The messages CommonPopup can show; NONE shows none.
    /// </summary>
    public enum CommonPopupType
    {
        NONE,
        INACTIVITY,
        SENDGIFT,
        TEMP_1,
        TEMP_2,
    }
}
