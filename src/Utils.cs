using System;

public class Utils
{
    private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static int ConvertToTimestamp(DateTime value)
    {
        return (int)(value.ToUniversalTime() - epoch).TotalSeconds;
    }

    /// <summary>
    /// Returns local time, so it can be compared with DateTime.Now.
    /// </summary>
    public static DateTime UnixTimeStampToDateTime(int unixTimeStamp)
    {
        return epoch.AddSeconds(unixTimeStamp).ToLocalTime();
    }

    /// <summary>
    /// True when the date falls on another calendar day than today, earlier or later.
    /// </summary>
    public static bool IsDifferentDay(DateTime dateTime)
    {
        return dateTime.Date != DateTime.Now.Date;
    }

    public static string EscapeURLFunction(string url)
    {
        return Uri.EscapeDataString(url);
    }

    /// <summary>
    /// hh:mm:ss, with the hours counted past 24, e.g. 90061 gives 25:01:01.
    /// </summary>
    public static string GetTimeFormatToHour(int seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }

    /// <summary>
    /// Days then hh:mm:ss, e.g. 90061 gives 1d 01:01:01; under a day only hh:mm:ss.
    /// </summary>
    public static string GetTimeFormat(int seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        if (time.Days > 0)
        {
            return string.Format("{0}d {1:00}:{2:00}:{3:00}", time.Days, time.Hours, time.Minutes, time.Seconds);
        }
        return string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
    }
}
