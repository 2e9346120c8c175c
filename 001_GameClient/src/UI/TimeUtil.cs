/*
 * Formats second counts as duration strings and reads the current time as Unix seconds. FormatTime
 * and FormatCountDown are extension methods on long that treat the value as a length of time in
 * seconds.
 */
using System;
using System.Text;
using UnityEngine;

namespace UI
{
	public static class TimeUtil
	{
        public const long OneM = 60;
        public const long OneH = 3600;
        public const long OneDay = 86400;

        /// <summary>
        /// 格式化时间字符串
        /// </summary>
        /// <param name="timestamp"></param>
        /// <param name="format"></param>
        /// <returns></returns>
        public static string FormatTime(this long timestamp, string format = null)
        {
            if (timestamp <= 0)
                return "0s";

            // The duration becomes an instant that many seconds after the Unix epoch at zero
            // offset, so the clock fields read out the duration: 3725 formats as 01:02:05 with
            // HH:mm:ss.
            var date    = DateTimeOffset.FromUnixTimeSeconds(timestamp);
            if (format == null)
            {
                if (timestamp < OneM)
                    format = "ss's'";
                else if (timestamp < OneH)
                    format = "mm:ss";
                else if (timestamp < OneDay)
                    format = "HH:mm:ss";
                else
                    format = $"{timestamp / OneH}:mm:ss";
            }

            return date.ToString(format);
        }

        public static string FormatCountDown(this long timestamp)
        {
            if (timestamp >= OneH)
            {
                // 3725 gives 01:02:05; below an hour only minutes and seconds show, so 125 gives
                // 02:05.
                return $"{ZeroFilling(timestamp / OneH)}:{ZeroFilling((timestamp % OneH) / OneM)}:{ZeroFilling(timestamp % OneM)}";
            }
            else
                return $"{ZeroFilling((timestamp % OneH) / OneM)}:{ZeroFilling(timestamp % OneM)}";
        }

        public static string ZeroFilling(long second)
        { 
            var temp = second.ToString();
            if (temp.Length==1)
            {
                var sb = new StringBuilder("0");
                sb.Append(temp);
                return sb.ToString();
            }
            return temp;
        }

        /// <summary>
        /// Whole hours only, truncated, so a +5:30 offset gives 5.
        /// </summary>
        public static int LocalZone => (int)TimeZoneInfo.Local.GetUtcOffset(DateTimeOffset.Now).TotalHours;

        public static long Timestamp => DateTimeOffset.Now.ToUnixTimeSeconds();

        public static long TodayStamp => new DateTimeOffset(DateTime.Today).ToUnixTimeSeconds();
    }
}
