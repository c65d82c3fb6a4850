namespace JALNEDOR.Slot
{
    /// <summary>
    /// A symbol state together with the index of the look to use for it.
    /// </summary>
    public struct SymbolParam
    {
        public SymbolState state;
        public int index;
    }
}
