namespace JALNEDOR.AccountTables
{
    // How the account signed in; the value kept in Settings.IsFacebookUser (0 guest, 1 Facebook).
    public enum LoginType
    {
        GUEST = 0,
        FB = 1,
    }
}
