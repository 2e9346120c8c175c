/*
 * Records when an activity is open: either long-term with no time windows, or a set of start/end
 * windows kept in two parallel lists. SetDuration replaces the window whose start falls on the
 * same calendar day as the new one, or appends a new window. GetEarliestStartTime and
 * GetLatestEndTime summarize those lists. The comparison operators put long-term activities before
 * timed ones and order timed activities by earliest start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace GameClient
{

    /// <summary>
    /// 活动开放时间
    /// </summary>
    public class ActivityDuration
    {

        public ActivityType activityType;
        
        public bool IsLongTerm;
        /// <summary>
        /// StartTime[i] and EndTime[i] together form one window, so every add or replace must
        /// change both lists at the same index.
        /// </summary>
        public List<DateTime> StartTime; // 用List而不是单个时间，用于处理定时开启但持续时间不固定的活动
        public List<DateTime> EndTime;
        public Func<bool> HasRedPoint;

        public ActivityDuration(ActivityType type)
        {
            activityType = type;
            // Both lists start empty here, so GetEarliestStartTime returns DateTime.MaxValue and
            // GetLatestEndTime returns DateTime.MinValue for a long-term activity.
            IsLongTerm = true;
            StartTime = new List<DateTime>();
            EndTime = new List<DateTime>();
        }
        
        public ActivityDuration(ActivityType type,DateTime startTime, DateTime endTime)
        {
            activityType = type;
            IsLongTerm = false;
            StartTime = new List<DateTime> { startTime };
            EndTime = new List<DateTime> { endTime };
        }

        public void SetDuration(DateTime startTime, DateTime endTime)
        {
            // Windows match by calendar day only: an existing start at 10:00 and a new start at
            // 20:00 on the same day replace window i rather than add a second one.
            for (int i = 0; i < StartTime.Count; i++)
            {
                if (IsSameDay(StartTime[i],startTime))
                {
                    Debug.LogError("添加相同日期");
                    StartTime[i] = startTime;
                    EndTime[i] = endTime;
                    return;
                }
            }
            // Only reached when no existing start shares the new start's day, so each day holds at
            // most one window.
            Debug.LogError("添加不同日期");
            StartTime.Add(startTime);
            EndTime.Add(endTime);
        }

        /// <summary>
        /// Only the date parts are compared; time of day is ignored.
        /// </summary>
        public static bool IsSameDay(DateTime dateTime1, DateTime dateTime2)
        {
            return dateTime1.Year == dateTime2.Year && dateTime1.Month == dateTime2.Month && dateTime1.Day == dateTime2.Day;
        }

        // 获取最早的开始时间
        public DateTime GetEarliestStartTime()
        {
            var earliest = DateTime.MaxValue;
            foreach (var time in StartTime)
            {
                if (time < earliest)
                {
                    earliest = time;
                }
            }

            return earliest;
        }

        // 获取最晚的结束时间
        public DateTime GetLatestEndTime()
        {
            var latest = DateTime.MinValue;
            foreach (var time in EndTime)
            {
                if (time > latest)
                {
                    latest = time;
                }
            }

            return latest;
        }

        // 比较小于
        public static bool operator <(ActivityDuration activity1, ActivityDuration activity2)
        {
            // A long-term activity counts as smaller than any timed one; two long-term activities
            // give false both ways.
            if (activity1.IsLongTerm)
            {
                return !activity2.IsLongTerm;
            }

            if (activity2.IsLongTerm)
            {
                return false;
            }
            
            return activity1.GetEarliestStartTime() < activity2.GetEarliestStartTime();
        }

        // 比较大于
        public static bool operator >(ActivityDuration activity1, ActivityDuration activity2)
        {
            // Mirrors operator <, so a timed activity is greater than a long-term one, and equal
            // earliest starts give false both ways.
            if (activity1.IsLongTerm)
            {
                return false;
            }

            if (activity2.IsLongTerm)
            {
                return true;
            }
            
            return activity1.GetEarliestStartTime() > activity2.GetEarliestStartTime();
        }

    }
}
