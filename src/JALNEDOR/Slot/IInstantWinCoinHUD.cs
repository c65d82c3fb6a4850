namespace JALNEDOR.Slot
{
    /// <summary>
    /// Shows the coins a spin has just won, over the reels.
    /// </summary>
    public interface IInstantWinCoinHUD
    {
        void ShowInstantWinCoins(ulong coins);
        void ShowInstantWinCoins(ulong coins, float duration);
        void HideInstantWinCoinsText();
    }
}
