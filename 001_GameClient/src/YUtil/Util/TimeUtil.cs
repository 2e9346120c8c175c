/*
 * Unix-time helpers: the current time in seconds since the epoch, and formatting of such a seconds
 * value as a UTC date string.
 */
using System;

namespace YUtil.Util
{
    public static class TimeUtil
    {
        /// <summary>
        /// Unix seconds do not depend on the time zone, so using Now gives the same value as
        /// UtcNow.
        /// </summary>
        public static long Timestamp => DateTimeOffset.Now.ToUnixTimeSeconds();

        /// <summary>
        /// 格式化时间戳
        /// </summary>
        /// <param name="timestamp"></param>
        /// <param name="format">如果为null，则使用默认格式参数："yyyy-MM-dd HH:mm:ss"</param>
        /// <returns></returns>
        public static string FormatTime(this long timestamp, string format = null)
        {
            // FromUnixTimeSeconds produces a zero offset, so the string is UTC and not local time.
            var dateTimeOffset = DateTimeOffset.FromUnixTimeSeconds(timestamp);
            format ??= "yyyy-MM-dd HH:mm:ss";
            return dateTimeOffset.ToString(format);
        }

        /// <summary>
        /// 格式化时间戳
        /// </summary>
        /// <param name="timeSeconds"></param>
        /// <param name="format">如果为null，则使用默认格式参数："yyyy-MM-dd HH:mm:ss"</param>
        /// <returns></returns>
        public static string FormatTime(float timeSeconds, string format)
        {
            // The cast truncates the fraction, so 12.9 seconds formats as 12. A null format still
            // falls back to the default pattern.
            return FormatTime((long)timeSeconds, format);
        }
    }
}
