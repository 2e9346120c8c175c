/*
 * Converts a Unix-epoch seconds timestamp into local time by adding the seconds to a UTC 1970
 * start.
 */
using System;
namespace GameClient
{
    public class TimestampConverter
    {
        public static DateTime ConvertTimestampToDateTime(long timestamp)
        {
            DateTime utcDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(timestamp);
            return utcDateTime.ToLocalTime();
        }
    }
}
