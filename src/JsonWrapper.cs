using System.Globalization;
using LitJson;

/// <summary>
/// Reads values out of LitJson data without throwing: a missing key, a null or an unreadable value gives the default.
/// Numbers may come as JSON numbers or as strings. The key forms are also extension methods on JsonData.
/// </summary>
public static class JsonWrapper
{
    private static JsonData Get(JsonData data, string key)
    {
        return data != null && data.IsObject && data.ContainsKey(key) ? data[key] : null;
    }

    private static string Text(JsonData value)
    {
        return value == null || value.IsObject || value.IsArray ? null : value.ToString();
    }

    private static decimal Number(JsonData value, decimal def)
    {
        decimal number;
        return decimal.TryParse(Text(value), NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : def;
    }

    public static int GetInt(JsonData value, int def = 0)
    {
        return (int)Number(value, def);
    }

    public static long GetLong(JsonData value, long def = 0)
    {
        return (long)Number(value, def);
    }

    public static ulong GetULong(JsonData value, ulong def = 0)
    {
        return (ulong)Number(value, def);
    }

    public static int GetInt(this JsonData data, string key, int def = 0)
    {
        return GetInt(Get(data, key), def);
    }

    public static long GetLong(this JsonData data, string key, long def = 0)
    {
        return GetLong(Get(data, key), def);
    }

    public static ulong GetULong(this JsonData data, string key, ulong def = 0)
    {
        return GetULong(Get(data, key), def);
    }

    public static double GetDouble(this JsonData data, string key, double def = 0)
    {
        return (double)Number(Get(data, key), (decimal)def);
    }

    public static string GetString(this JsonData data, string key, string def = "")
    {
        return Text(Get(data, key)) ?? def;
    }

    public static JsonData GetObject(this JsonData data, string key)
    {
        return Get(data, key);
    }

    public static JsonData GetArray(this JsonData data, string key)
    {
        return Get(data, key);
    }
}
