/// <summary>
/// Helpers shared by the slot model, the machine and the loading scene.
/// </summary>
public static class SlotUtil
{
    /// <summary>
    /// The asset bundle of a slot kind, for example "slot_1000".
    /// </summary>
    public static string GetAssetBundleName(int kind)
    {
        return string.Format(Caltador.Constants.ASSETBUNDLE_SLOT_NAME, kind);
    }

    /// <summary>
    /// Turns a server cell number into the client's grid index, or back: both count row by row
    /// (row * column + reel), the server from the top row down (as in its "syms" array), the reels
    /// from the bottom row up. With 5 columns and 3 rows, server cell 0 (top left) is client cell
    /// 10, and client cell 10 is server cell 0.
    /// </summary>
    public static int ConvertPosIndex(int pos, int column, int row)
    {
        return (row - 1 - pos / column) * column + pos % column;
    }
}
