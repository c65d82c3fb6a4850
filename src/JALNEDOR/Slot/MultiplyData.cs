namespace JALNEDOR.Slot
{
    /// <summary>
    /// The coins a multiplier symbol adds and its multiplier.
    /// </summary>
    public struct MultiplyData
    {
        public ulong coins;
        public int multiplyValue;
        public Symbol symbol;
    }
}
