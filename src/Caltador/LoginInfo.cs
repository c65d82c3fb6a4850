namespace Caltador
{
    /// <summary>
    /// One progress report of LoginManager: the stage reached and the progress, from 0 to 1.
    /// </summary>
    public class LoginInfo
    {
        public LoginState state;
        public float progress;
    }
}
