namespace JALNEDOR
{
    /// <summary>
    /// Which side of the reference resolution a canvas keeps when the screen's aspect differs.
    /// </summary>
    public enum ResolutionMode
    {
        FIX_WIDTH,
        FIX_HEIGHT
    }
}
