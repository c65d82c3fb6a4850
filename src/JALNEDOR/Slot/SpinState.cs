namespace JALNEDOR.Slot
{
    /// <summary>
    /// States of one reel; each name is the coroutine BaseReelSpin runs for it.
    /// </summary>
    public enum SpinState
    {
        IdleState,
        ReadyState,
        StartState,
        SlowdownState,
        EndState,
        NudgeState,
    }
}
