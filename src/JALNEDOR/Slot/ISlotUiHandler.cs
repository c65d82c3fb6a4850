namespace JALNEDOR.Slot
{
    /// <summary>
    /// The game UI the slot machine drives: bet, win, free spins and the top and bottom bars.
    /// </summary>
    public interface ISlotUiHandler
    {
        void OnFreespinActive(bool value);
        void OnFreespinProgress(int current, int total);
        void OnBetActive(bool value);
        void OnBetChange(ulong value);
        void OnTopUiActive(bool value, float duration = 0.3f);
        void OnBottomUiActive(bool value, float duration = 0.3f);
        void OnWinSpin(ulong value);
        void OnWinSpin(ulong value, float duration);
    }
}
