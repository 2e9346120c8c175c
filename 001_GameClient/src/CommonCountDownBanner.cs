/*
 * Counts down to an end time, given in the same units as DateTimeExt.ToTimeStamp with the
 * difference read as seconds. Each frame it redraws the remaining time in one of several layouts
 * and shows or hides its own GameObject. When the remaining time turns negative while the object
 * is active, it hides the object, fires onTimeEnd once and clears the subscribers. Each format
 * method builds its text from the span field, using the Get* helpers for digits and separators.
 * Separators are localized unit labels or colons, and digit padding is set in the inspector.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Game;
using NaughtyAttributes;

public class CommonCountDownBanner : MonoBehaviour
{
    public Text text_time;

    [Header("显示几个数字")]
    public CountDownTextFormat format;
    [Header("是否用文字分隔")]
    [Dropdown("boolList")]
    public bool splitWithLetter;
    [Header("数字是否用0填充")]
    [Dropdown("boolList")]
    public bool numberWithPadded;

    /// <summary>
    /// Value list named by the Dropdown attributes above, so the two flags are picked as false or
    /// true.
    /// </summary>
    private bool[] boolList = new bool[] { false, true };

    private long endTime;
    /// <summary>
    /// Remaining time, recomputed by Refresh and Update and read by every format method.
    /// </summary>
    private TimeSpan span;
    /// <summary>
    /// True while the remaining seconds are zero or more; Update draws text only then.
    /// </summary>
    bool canShow = false;

    public event Action onTimeEnd;
    /// <summary>
    /// Adds onDone to onTimeEnd rather than replacing it, then refreshes right away so visibility
    /// matches the new end time.
    /// </summary>
    public void SetEndTime(long time, Action onDone = null)
    {
        this.endTime = time;
        this.onTimeEnd += onDone;
        Refresh();
    }

    void Update()
    {
        // The text is drawn before Refresh runs; once Refresh hides the object, Unity stops
        // calling Update until it is active again.
        if (canShow)
        {
            span = TimeSpan.FromSeconds(endTime - DateTimeExt.ToTimeStamp(DateTime.Now));
            text_time.text = FormatTimeSpan();
        }
        Refresh();
    }

    void Refresh()
    {
        long second = endTime - DateTimeExt.ToTimeStamp(DateTime.Now);
        // Exactly zero seconds still counts as showable; the banner hides from -1 onward.
        canShow = second >= 0;
        span = TimeSpan.FromSeconds(second);
        
        if (canShow)
        {
            if (!gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
        }
        else
        {
            // Checking activeSelf first makes the callback fire only on the switch to hidden, not
            // on every later call.
            if (gameObject.activeSelf)
            {
                gameObject.SetActive(false);
                onTimeEnd?.Invoke();
                // Subscribers are cleared after firing, so a later SetEndTime starts with only its
                // own callback.
                onTimeEnd = null;
            }
        }
    }

    private string FormatTimeSpan()
    {
        switch (format)
        {
            case CountDownTextFormat.Two_Param:
                return FormatTimeSpanWith2Param();
            case CountDownTextFormat.Three_Param:
                return FormatTimeSpanWith3Param();
            case CountDownTextFormat.All:
                return FormatTimeSpanAll();
            case CountDownTextFormat.OnlyDay:
                return FormatWithOnlyDay();
            case CountDownTextFormat.OnlyHours:
                return FormatWithOnlyHours();
            case CountDownTextFormat.OnlyMinutes:
                return FormatWithOnlyMinutes();
            case CountDownTextFormat.OnlySeconds:
                return FormatWithOnlySeconds();
            case CountDownTextFormat.Total_Hour_Minute_Second:
                return FormatWithTotalHourToSecond();
            case CountDownTextFormat.Total_Minute_Second:
                return FormatWithTotalMinuteToSecond();
            case CountDownTextFormat.Total_Second:
                return FormatWithTotalSecond();
            default:
                // A format value outside the listed cases yields null.
                return null;
        }
    }

    private string FormatWithOnlyDay()
    {
        return GetDay(true, true) ?? "";
    }

    private string FormatWithOnlyHours()
    {
        return GetHours(true, true) ?? "";
    }
    
    private string FormatWithOnlyMinutes()
    {
        return GetMinutes(true, true) ?? "";
    }
    private string FormatWithOnlySeconds()
    {
        return GetSeconds(true, true) ?? "";
    }

    /// <summary>
    /// Example, padded digits and colon separators: 1 h 30 min 5 s gives "01:30:05", and 45 min 5 s
    /// gives "45:05" with the hour field dropped.
    /// </summary>
    private string FormatWithTotalHourToSecond()
    {
        if (span.TotalHours < 1)
        {
            // With total set to false, minutes here are span.Minutes, never more than 59.
            return GetMinutes(false, false) + GetSeconds(true);
        }
        else
        {
            // Hours use TotalHours, so 26 hours shows as "26" rather than carrying into days.
            return GetHours(false, true) + GetMinutes(false, false) + GetSeconds(true);
        }
    }

    private string FormatWithTotalMinuteToSecond()
    {
        // Minutes are total minutes, so 90 min 5 s shows as "90:05".
        return GetMinutes(false, true) + GetSeconds(true);
    }

    private string FormatWithTotalSecond()
    {
        return GetSeconds(true, true) ?? "";
    }

    /// <summary>
    /// Shows the two largest nonzero units. With colons and padding, 1 day 3 h gives "01:03", and 0
    /// days 0 h 12 min 9 s gives "12:09".
    /// </summary>
    public string FormatTimeSpanWith2Param()
    {
        if (span.Days > 0)
        {
            return GetDay(false, false) + GetHours(true) ?? "";
        }
        else
        {
            if (span.Hours > 0)
            {
                return GetHours(false, false) + GetMinutes(true) ?? "";
            }
            else
            {
                return GetMinutes(false, false) + GetSeconds(true) ?? "";
            }
        }
    }

    /// <summary>
    /// Shows days, hours and minutes when there is at least a day, otherwise hours, minutes and
    /// seconds.
    /// </summary>
    public string FormatTimeSpanWith3Param()
    {
        if (span.Days > 0)
        {
            return GetDay(false, false) + GetHours() + GetMinutes(true) ?? "";
        }
        else
        {
            return GetHours(false, false) + GetMinutes() + GetSeconds(true) ?? "";
        }
    }

    public string FormatTimeSpanAll()
    {
        return GetDay(false, false) + GetHours() + GetMinutes() + GetSeconds(true) ?? "";
    }

    /// <summary>
    /// The last field (isEnd) gets the unit label with letters or nothing without; earlier fields
    /// get the unit label or ":".
    /// </summary>
    private string GetSplit(string localizeKey, bool isEnd = false)
    {
        if (isEnd)
        {
            if (splitWithLetter)
            {
                return LocalizedUtil.T(localizeKey);
            }
            else
            {
                return "";
            }
        }
        else
        {
            if (splitWithLetter)
            {
                return LocalizedUtil.T(localizeKey);
            }
            else
            {
                return ":";
            }
        }
    }

    private string ContentFormat(int number)
    {
        if(numberWithPadded)
        {
            // D2 pads to at least two digits, so 5 becomes "05" and 123 stays "123".
            return string.Format("{0:D2}", number);
        }
        else
        {
            return number.ToString();
        }
    }

    /// <summary>
    /// With total set, the whole span is truncated to the unit; otherwise only that unit's
    /// component within the span is used.
    /// </summary>
    private string GetDay(bool isEnd = false, bool total = false)
    {
        return (total ? ContentFormat((int)span.TotalDays) : ContentFormat(span.Days)) + GetSplit("Day", isEnd);
    }
    private string GetHours(bool isEnd = false, bool total = false)
    {
        return (total ? ContentFormat((int)span.TotalHours) : ContentFormat(span.Hours)) + GetSplit("Hour", isEnd);
    }
    private string GetMinutes(bool isEnd = false, bool total = false)
    {
        return (total ? ContentFormat((int)span.TotalMinutes) : ContentFormat(span.Minutes)) + GetSplit("UI_BUILDOUTPUTSLOT_UPDATE", isEnd);
    }
    private string GetSeconds(bool isEnd = false, bool total = false)
    {
        return (total ? ContentFormat((int)span.TotalSeconds) : ContentFormat(span.Seconds)) + GetSplit("UI_BUILDOUTPUTSLOT_UPDATE_1", isEnd);
    }
}
