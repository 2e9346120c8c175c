using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UI;
using Auth;
namespace GameClient
{
    /// <summary>
    /// Static helpers for screen hit tests, dialog tweens, Unix timestamps on the device's local
    /// clock, countdown text, big-number text and the diamond price of skipping time.
    /// </summary>
    public static class SUtility
    {
        public const long ONE_DAY_SECONDS = 86400l;
        public const float DEFAULTWIDTH = 1920f;
        public const float DEFAULTHEIGHT = 1080f;
        #region 屏幕
        /// <summary>
        /// UI点击事件是否响应
        /// </summary>
        public static bool UI_IsPointerOverGameObject(Vector2 screenPosition)
        {
            // Raycasts through every raycaster of the current EventSystem, which must exist. Any
            // hit counts, whether or not the object is interactive.
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(screenPosition.x, screenPosition.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);
            return results.Count > 0;
        }
        #endregion

        #region UGUI
        public static void UI_DialogAnimation_1(Transform content, Action _action = null)
        {
            // Starts one screen height above centre, overshoots 100 units below, then settles at
            // zero.
            content.localPosition = new Vector3(0f, Screen.height);
            Sequence s = DOTween.Sequence();
            s.Append(content.DOLocalMove(new Vector3(0f, -100f), 0.3f));
            s.Append(content.DOLocalMove(Vector3.zero, 0.1f));
            // Runs on unscaled time, so the drop still plays while Time.timeScale is 0. The
            // callback fires only after both moves.
            s.SetUpdate(true);
            s.AppendCallback(() =>
            {
                if (_action != null)
                {
                    _action();
                }
            });
        }
        #endregion

        #region 时间戳
        public static long Stamp_TimeToStamp(this System.DateTime dateTime)
        {
            long timeStamp = 0;
            // The epoch is shifted into the local clock, so passing local clock time gives Unix
            // seconds.
            DateTime st = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            timeStamp = (long)(dateTime - st).TotalSeconds;
            return timeStamp;
        }
        /// <summary>
        /// Shows the two or three largest units. For example, 3725 s shows hours 1, minutes 2,
        /// seconds 5, and 90061 s shows days 1, hours 1, minutes 1 with seconds dropped.
        /// </summary>
        public static string Stamp_TimeToDay(int t)
        {
            string str = "";
            TimeSpan ts = new TimeSpan(0, 0, t);
            if (ts.Days > 0)
                str = ts.Days.ToString() + LocalizedUtil.T("Day") + ts.Hours.ToString() + LocalizedUtil.T("Hour") + ts.Minutes.ToString() + LocalizedUtil.T("UI_BUILDOUTPUTSLOT_UPDATE");
            else if (ts.Hours > 0)
                str = ts.Hours.ToString() + LocalizedUtil.T("Hour") + ts.Minutes.ToString() + LocalizedUtil.T("UI_BUILDOUTPUTSLOT_UPDATE") + ts.Seconds.ToString() + LocalizedUtil.T("UI_BUILDOUTPUTSLOT_UPDATE_1");
            else if (ts.Minutes > 0)
                str = ts.Minutes.ToString() + LocalizedUtil.T("UI_BUILDOUTPUTSLOT_UPDATE");
            else
                str = ts.Seconds.ToString() + LocalizedUtil.T("UI_BUILDOUTPUTSLOT_UPDATE_1");
            return str;
        }
        /// <summary>
        /// Counts whole days since the Unix epoch on the given value's own clock, with no zone
        /// shift, truncated toward zero.
        /// </summary>
        public static int Stamp_TimeToDayStamp(this System.DateTime dateTime)
        {
            DateTime st = new DateTime(1970, 1, 1);
            TimeSpan t = dateTime - st;
            return (int)t.TotalDays;
        }
        /// <summary>
        /// Inverse of Stamp_TimeToStamp; the result is local clock time.
        /// </summary>
        public static DateTime Stamp_StampToTime(this long timeStamp)
        {
            DateTime dateTimeStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));

            double maxSecond = (System.DateTime.MaxValue - dateTimeStart).TotalSeconds;
            double minSecond = (dateTimeStart - System.DateTime.MinValue).TotalSeconds;
            // Stamps outside DateTime's range clamp to MaxValue or MinValue instead of letting
            // AddSeconds throw.
            if ((timeStamp >= 0 && timeStamp <= maxSecond) || (timeStamp < 0 && timeStamp >= -minSecond))
            {
                return dateTimeStart.AddSeconds(timeStamp);
            }
            else if (timeStamp >= 0)
            {
                //防止溢出;
                return System.DateTime.MaxValue;
            }
            else
            {
                return System.DateTime.MinValue;
            }
        }
        /// <summary>
        /// Unix seconds of the local midnight that starts today.
        /// </summary>
        public static long Stamp_Today_00_00_00
        {
            get
            {
                var now = System.DateTime.Now;
                return Stamp_TimeToStamp(new System.DateTime(now.Year, now.Month, now.Day, 0, 0, 0));
            }
        }
        public static long Stamp_Today_23_59_59
        {
            get
            {
                var now = System.DateTime.Now;
                return Stamp_TimeToStamp(new System.DateTime(now.Year, now.Month, now.Day, 23, 59, 59));
            }
        }
        /// <summary>
        /// One second before today's local midnight.
        /// </summary>
        public static long Stamp_Yesterday_23_59_59
        {
            get { return Stamp_Today_00_00_00 - 1; }
        }

        /// <summary>
        /// Minutes are not capped, so 3725 s gives "62:05". Fractions are truncated, and
        /// non-positive input gives an empty string.
        /// </summary>
        public static string Kit_NumToMinute(this float time)
        {
            if (time <= 0)
            {
                return "";
            }
            var m = (int)(time / 60);
            var s = (int)(time - m * 60);

            if (m <= 0)
            {
                return "00:" + s.ToString("00");
            }

            return m.ToString("00") + ":" + s.ToString("00");
        }

        /// <summary>
        /// Fractional seconds are truncated, so 3725.9 gives "01:02:05". Non-positive input gives
        /// an empty string.
        /// </summary>
        public static string Kit_NumToHour(this float time)
        {
            if (time <= 0)
            {
                return "";
            }

            var h = (int)(time / 60 / 60);
            var m = (int)((time - h * 60 * 60) / 60);
            var s = (int)(time - h * 60 * 60 - m * 60);
            return h.ToString("00") + ":" + m.ToString("00") + ":" + s.ToString("00");
        }

        public static string Kit_NumToHour(this long time)
        {
            return Kit_NumToHour((float)time);
        }

        public static string Kit_NumToHour(this int time)
        {
            return Kit_NumToHour((float)time);
        }

        /// <summary>
        /// Convert.ToInt32 throws OverflowException for values outside the int range.
        /// </summary>
        public static string Kit_Num_Total_Hours_Min_Sec_Auto(this long time, bool localized = false)
        {
            return Kit_Num_Total_Hours_Min_Sec_Auto(Convert.ToInt32(time), localized);
        }
        /// <summary>
        /// The hours field appears only from 3600 s up: 59 gives "00:59" and 3661 gives "01:01:01".
        /// Non-positive input gives an empty string.
        /// </summary>
        public static string Kit_Num_Total_Hours_Min_Sec_Auto(this int time, bool localized = false)
        {
            if (time <= 0)
            {
                return "";
            }
            var h = time / (60 * 60);
            int remainSec = time % (60 * 60);
            var m = remainSec / 60;
            var s = remainSec % 60;
            if (localized)
            {
                if (h <= 0)
                {
                    return $"{m:00}{LocalizedUtil.T("UI_BUILDOUTPUTSLOT_UPDATE")}{s:00}{LocalizedUtil.T("UI_BUILDOUTPUTSLOT_UPDATE_1")}";
                }
                return $"{h:00}{LocalizedUtil.T("Hour")}{m:00}{LocalizedUtil.T("UI_BUILDOUTPUTSLOT_UPDATE")}{s:00}{LocalizedUtil.T("UI_BUILDOUTPUTSLOT_UPDATE_1")}";
            }
            else
            {
                if (h <= 0)
                {
                    return $"{m:00}:{s:00}";
                }
                return $"{h:00}:{m:00}:{s:00}";
            }
        }

        #region 当天的时间戳
        public static long Stamp_NowDateTime
        {
            get { return Stamp_TimeToStamp(System.DateTime.Now); }
        }
        public static int Stamp_NowDateDay
        {
            get { return Stamp_TimeToDayStamp(System.DateTime.Now); }
        }
        public static long Stamp_Date_00_00_00(System.DateTime now)
        {
            return Stamp_TimeToStamp(new System.DateTime(now.Year, now.Month, now.Day, 0, 0, 0));
        }
        public static long Stamp_Date_23_59_59(System.DateTime now)
        {
            return Stamp_TimeToStamp(new System.DateTime(now.Year, now.Month, now.Day, 23, 59, 59));
        }

        public static string Stamp_OfflineTime(long offlineTime)
        {
            // offlineTime is in Unix seconds. A value in the future gives a negative difference
            // and falls into the first branch.
            var sec = Stamp_NowDateTime - offlineTime;
            if (sec < 60)//小于一分钟
            {
                return LocalizedUtil.T("Offline_Before");
            }
            else if (sec < 3600) //小于一小时，显示xx分钟前
            {
                var minutes = sec / 60;
                // Integer division, so 60 to 119 s counts as 1 and uses the singular key.
                if (minutes <= 1)
                {
                    return string.Format(LocalizedUtil.T("Offline_Minutes_One"), minutes);
                }
                return string.Format(LocalizedUtil.T("Offline_Minutes_Multi"), minutes);
            }
            else if (sec < ONE_DAY_SECONDS)//小于一天，显示几小时
            {
                var hours = sec / 3600;
                // Likewise, 3600 to 7199 s counts as 1 hour.
                if (hours <= 1)
                {
                    return string.Format(LocalizedUtil.T("Offline_Hours_One"), hours);
                }
                return string.Format(LocalizedUtil.T("Offline_Hours_Multi"), hours);
            }
            else//多于一天，显示日期
            {
                // Past one day, shows the local year/month/day without zero padding.
                var time = Stamp_StampToTime(offlineTime);
                return $"{time.Year}/{time.Month}/{time.Day}";
            }
        }

        #endregion
        #endregion

        #region  巨大数字转文本
        /// <summary>
        /// Each tier divides by its threshold, so 1234567 with fixNum 2 gives "1.23M". Math.Round
        /// rounds midpoints to even, and the number is written in the current culture. Below 1000
        /// the value is rounded to a whole number, so 999.6 shows "1000", not "1K".
        /// </summary>
        public static string Kit_FormatBigNum(double num, int fixNum = 2)
        {
            StringBuilder resultStr = new StringBuilder();
            if (num >= 1e26)
            {
                resultStr.Append(Math.Round(num / 1e26, fixNum)).Append("AE");
            }
            else if (num >= 1e24)
            {
                resultStr.Append(Math.Round(num / 1e24, fixNum)).Append("AD");
            }
            else if (num >= 1e21)
            {
                resultStr.Append(Math.Round(num / 1e21, fixNum)).Append("AC");
            }
            else if (num >= 1e18)
            {
                resultStr.Append(Math.Round(num / 1e18, fixNum)).Append("AB");
            }
            else if (num >= 1e15)
            {
                resultStr.Append(Math.Round(num / 1e15, fixNum)).Append("AA");
            }
            else if (num >= 1e12)
            {
                resultStr.Append(Math.Round(num / 1e12, fixNum)).Append("T");
            }
            else if (num >= 1e9)
            {
                resultStr.Append(Math.Round(num / 1e9, fixNum)).Append("B");
            }
            else if (num >= 1e6)
            {
                resultStr.Append(Math.Round(num / 1e6, fixNum)).Append("M");
            }
            else if (num >= 1000)
            {
                resultStr.Append(Math.Round(num / 1000, fixNum)).Append("K");
            }
            else
            {
                resultStr.Append(Math.Round(num));
            }
            return resultStr.ToString();
        }
        #endregion

        /// <summary>
        /// 把float的时间转换为 0:13 的格式,不补零
        /// </summary>
        public static string Kit_NumToTimeNoZero(this float time)
        {
            // Only exact zero is special-cased, and hours are unpadded: 75 gives "1:15" and 3725
            // gives "1:02:05".
            if (time == 0)
            {
                return "0:00";
            }

            var h = (int)time / 60 / 60;
            var m = (int)(time - h * 60 * 60) / 60;
            var s = (int)time % 60;

            if (h <= 0)
            {
                return m + ":" + s.ToString("00");
            }

            return h + ":" + m + ":" + s.ToString("00");
        }

        /// <summary>
        /// 把float的时间转换为 00:13 的格式
        /// </summary>
        public static string Kit_NumToTime(this float time)
        {
            // Same split with two-digit fields: 75 gives "01:15" and 3725 gives "01:02:05".
            if (time == 0)
            {
                return "00:00";
            }

            var h = (int)time / 60 / 60;
            var m = (int)(time - h * 60 * 60) / 60;
            var s = (int)time % 60;

            if (h <= 0)
            {
                return m.ToString("00") + ":" + s.ToString("00");
            }

            return h.ToString("00") + ":" + m.ToString("00") + ":" + s.ToString("00");
        }

        /// <summary>
        /// 把float的时间转换为 1h3m17s 的格式
        /// </summary>
        public static string Kit_NumToTimehms(this float time)
        {
            // Zero fields are left out, so 3605 gives "1h5s" and anything under one second gives
            // an empty string.
            string str = "";
            int h = (int)time / 3600;
            int m = (int)(time % 3600) / 60;
            int s = (int)time % 60;

            if (h > 0)
            {
                str = str + h.ToString() + "h";
            }
            if (m > 0)
            {
                str = str + m.ToString() + "m";
            }
            if (s > 0)
            {
                str = str + s.ToString() + "s";
            }

            return str;
        }


        /// <summary>
        /// 把float的时间转换为 00:00:00 的格式
        /// </summary>
        public static string Kit_NumToTimeFull(this float time)
        {
            // C# % keeps the sign of the dividend, so negative input yields negative fields. Each
            // field is clamped below, so any negative time shows "00:00:00".
            var h = (int)time / 60 / 60;
            var m = (int)(time % 3600f) / 60;
            var s = (int)time % 60;

            if (h < 0)
            {
                h = 0;
            }

            if (m < 0)
            {
                m = 0;
            }

            if (s < 0)
            {
                s = 0;
            }

            return h.ToString("00") + ":" + m.ToString("00") + ":" + s.ToString("00");
        }

        /// <summary>
        /// 缩放比例
        /// </summary>
        public static float GetCanvasScale()
        {
            // Uses whichever axis ratio to 1920x1080 is closer to 1. For example, 2560x1080
            // returns 1.0 from the height, not 1.33 from the width.
            var CurWidthScale = Screen.width / DEFAULTWIDTH;
            var CurHeightScale = Screen.height / DEFAULTHEIGHT;
            if (Mathf.Abs(CurWidthScale - 1f) < Mathf.Abs(CurHeightScale - 1f))
            {
                return CurWidthScale;
            }
            return CurHeightScale;
        }

        /// <summary>
        /// 把一个Text的文本缩略成最大能容纳的文本
        /// </summary>
        public static void SetTextEllipsis(this Text txt, string value)
        {
            // Lays the text out at the rect's current size to count how many characters would be
            // visible.
            TextGenerator textGen = new TextGenerator();
            RectTransform rect = txt.GetComponent<RectTransform>();
            TextGenerationSettings generationSettings = txt.GetGenerationSettings(rect.rect.size);
            textGen.Populate(value, generationSettings);
            int charCountTmp = textGen.characterCountVisible;
            string updatedText = value;
            if (value.Length > charCountTmp)
            {
                // When cutting, one more visible character is dropped to make room for the
                // ellipsis.
                updatedText = value.Substring(0, charCountTmp - 1);
                updatedText += "...";
            }
            txt.text = updatedText;
        }
        #region 通过钻石购买剩余时间
        /// <summary>
        /// Ascending second thresholds. Skipping time t costs the index of the first entry above t.
        /// The list grows on demand and is kept for the session.
        /// </summary>
        private static List<double> Diamond2Time;

        private static void InitDiamond2TimeList()
        {
            Diamond2Time = new List<double>{ 30, 75 };
        }
        private static void AppendDiamond2TimeListToTargetTime(float targetTime)
        {
            // Stops only once the last threshold exceeds targetTime, so the last index is the
            // price.
            while (Diamond2Time.Last() <= targetTime)
            {
                // Each step adds 48 * count^(1/4.3) seconds, so the third entry is about 75 + 56.4
                // = 131.4.
                Diamond2Time.Add(48 * Math.Pow(Diamond2Time.Count, 1 / 4.3) + Diamond2Time.Last());
            }
        }

        /// <summary>
        /// 通过一个时间，计算跳过这个时间需要的钻石数量
        /// </summary>
        public static int DiamonedByLeftTime(this float time)
        {
            if (Diamond2Time == null)
            {
                InitDiamond2TimeList();
            }

            // Time up to and including the first threshold is free.
            if (time <= Diamond2Time[0])
            {
                return 0;
            }
            // For example, 100 s appends 131.4 and returns 2.
            if (time >= Diamond2Time.Last())
            {
                AppendDiamond2TimeListToTargetTime(time);
                return Diamond2Time.Count - 1;
            }

            int min = 0;
            int max = Diamond2Time.Count - 1;
            // Looks for mid with entry mid <= time < entry mid+1. The two checks above guarantee
            // such a pair exists.
            while (min < max)
            {
                int mid = (min + max) / 2;
                if (Diamond2Time[mid] <= time && time < Diamond2Time[mid + 1])
                {
                    return mid + 1;
                }
                else if (Diamond2Time[mid] <= time)
                {
                    min = mid + 1;
                }
                else
                {
                    max = mid;
                }
            }
            Debug.LogError("二分查找出错");
            return 0;
        }
        #endregion
    }
    #region SUpdateTimer
    public class UpdateTimer
    {
        /// <summary>
        /// 上一次更新的时间
        /// </summary>
        public float lastUpdateTime = 0f;
        /// <summary>
        /// 更新方法
        /// </summary>
        public Action func = null;
        /// <summary>
        /// 上一次更新的服务器时间
        /// </summary>
        public long lastUpdateTime_Server = 0;

        public UpdateTimer(Action act)
        {
            func = act;
        }

    }
    #endregion
}
