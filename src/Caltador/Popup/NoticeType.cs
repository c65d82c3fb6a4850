namespace Caltador.Popup
{
    /// <summary>
    /// The six notices NoticeErrorPopup can show.
    /// </summary>
    public enum NoticeType
    {
        COMMON,
        CONNECTION,
        FACEBOOK,
        INFORMATION,
        PAYMENT,
        UPDATE,
    }
}
