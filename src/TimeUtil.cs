using System;

/// <summary>
/// The current time as Unix time.
/// </summary>
public static class TimeUtil
{
    public static long UnixTimeStamp()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    public static string UnixTimeStampString()
    {
        return UnixTimeStamp().ToString();
    }

    public static long CurrentMilliSecond()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
