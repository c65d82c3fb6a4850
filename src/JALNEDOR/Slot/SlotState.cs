namespace JALNEDOR.Slot
{
    /// <summary>
    /// States of the slot machine; each name is the coroutine SlotMachine runs for it. IdleState is
    /// the one that waits for the player.
    /// </summary>
    public enum SlotState
    {
        EnterState,
        IdleState,
        SpinState,
        EndSpinState,
        ResultState,
    }
}
