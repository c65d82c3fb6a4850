namespace Caltador.Slot.Slot12
{
    /// <summary>
    /// Symbol ids the machine tests itself; they match the wild and scatter of the slot's data.
    /// </summary>
    public static class SymbolType
    {
        public const int WILD = 1024;
        public const int SCATTER = 2048;
    }
}
