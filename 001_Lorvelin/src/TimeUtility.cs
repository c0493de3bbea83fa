using System;
using UnityEngine;

/// <summary>
/// Device UTC time in seconds since 1970; it runs with the engine clock from the start.
/// </summary>
public static class TimeUtility
{
    private static readonly long startStamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    public static long timeStampUTC { get { return startStamp + (long)Time.realtimeSinceStartup; } }

    public static DateTime ToDateTimeUTC(long seconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
    }
}
