namespace Caltador.Popup
{
    /// <summary>
    /// How a message popup was closed: OK by its main button (ReConnect, Retry, Ok...), CLOSE by
    /// its close button. Retry and BTN_CONFIRM are that same main button, as the spin and
    /// membership retries ask it.
    /// </summary>
    public enum MsgCloseType
    {
        OK,
        CLOSE,
        Retry = OK,
        BTN_CONFIRM = OK,
    }
}
