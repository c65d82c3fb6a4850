namespace Caltador
{
    /// <summary>
    /// The stages of a login. NONE and FAILED put the progress at 0; each other stage moves it one
    /// step, so the four stages from INITSTUB to COMPLETE fill it.
    /// </summary>
    public enum LoginState
    {
        NONE,
        INITSTUB,
        FB_LOGIN,
        LOGIN,
        COMPLETE,
        FAILED,
    }
}
