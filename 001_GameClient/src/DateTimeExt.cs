using System;

/// <summary>
/// Unix time stamps in whole seconds (the unit of server times and of TimeUtil.Timestamp) and
/// local DateTime values.
/// </summary>
public static class DateTimeExt
{
    /// <summary>
    /// Seconds since 1970-01-01 UTC. An Unspecified kind is taken as local time.
    /// </summary>
    public static long ToTimeStamp(this DateTime time)
    {
        if (time.Kind == DateTimeKind.Unspecified)
        {
            time = DateTime.SpecifyKind(time, DateTimeKind.Local);
        }
        return new DateTimeOffset(time).ToUnixTimeSeconds();
    }

    /// <summary>
    /// The local time of a stamp in seconds; ToTimeStamp of the result gives the stamp back.
    /// </summary>
    public static DateTime ToDateTime(this long timeStamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(timeStamp).LocalDateTime;
    }

    /// <summary>
    /// Day of the week counted from Monday = 1 to Sunday = 7.
    /// </summary>
    public static int GetDayOfWeek(this DateTime time)
    {
        return time.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)time.DayOfWeek;
    }
}
