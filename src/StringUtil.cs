/// <summary>
/// Text helpers for numbers shown to the player.
/// </summary>
public static class StringUtil
{
    /// <summary>
    /// "1234567" gives "1,234,567"; text that is not a whole number comes back unchanged.
    /// </summary>
    public static string ToComma(string number)
    {
        decimal value;
        return decimal.TryParse(number, out value) && value == decimal.Truncate(value) ? value.ToString("#,#0") : number;
    }

    public static string ToComma(long number)
    {
        return number.ToString("#,#0");
    }
}
