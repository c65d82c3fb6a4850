namespace JALNEDOR.Slot
{
    /// <summary>
    /// How a cheat key asks for a result: by the name the server knows (sent as "debug"), or with
    /// the symbols laid out by the user (sent as "debug_syms").
    /// </summary>
    public enum SlotDataCheatKeyType
    {
        PRESET,
        USER_DEFINED,
    }
}
