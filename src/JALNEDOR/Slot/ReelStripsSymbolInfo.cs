namespace JALNEDOR.Slot
{
    /// <summary>
    /// One cell of a reel strip: the id shown, the id the strip or server gave (before a mystery
    /// symbol was swapped in) and a value carried over to the symbol.
    /// </summary>
    public struct ReelStripsSymbolInfo
    {
        public int id;
        public int originID;
        public int value;
    }
}
