/*
 * Builds a one-week calendar, Monday to Sunday, of activities inside the activity dialog. Refresh
 * finds this week's Monday and splits ActivityModule.ActivityDurationDict into long-term
 * activities and dated ones. It flattens every start/end pair of the dated ones into a list sorted
 * by start time, then rebuilds the CalendarItem rows: long-term rows first, then one row per
 * schedule, clipped to the week's day columns. Awake must build the lookups before Refresh runs,
 * because each row looks up its CalendarItemData by activity type. Refresh runs again on the
 * day-change event and whenever a shown schedule's end time passes, and clicks on rows come back
 * through OnClickCalendarItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

namespace UI
{
    public class CalendarPrefab : ActivityPrefab
    {
        /// <summary>
        /// 七个日期组件
        /// </summary>
        public RectTransform[] Trans_Dates;
        /// <summary>
        /// 当前日期背景框
        /// </summary>
        public RectTransform CurDayBG;
        /// <summary>
        /// Midnight of the Monday of the current week; day column offsets and click indexes are
        /// counted from it.
        /// </summary>
        public DateTime FirstDay;
        public DateTime CurTime;
        public GameObject ItemPrefab;
        /// <summary>
        /// Rows created by the last Refresh; all of them are destroyed and replaced on every
        /// Refresh.
        /// </summary>
        private List<CalendarItem> CalendarItemList;
        public ScrollRect Scroll_Item;
        public CalendarItemArrow[] ItemArrows;

        public CalendarItemData[] ItemDatas;
        
        /// <summary>
        /// Built in Awake from ItemArrows keyed by color; two arrows with the same color would make
        /// Dictionary.Add throw.
        /// </summary>
        public Dictionary<CalendarItemColor, CalendarItemArrow> ItemArrowDict;
        /// <summary>
        /// Every activity type that can appear in the schedule needs an entry here, or the indexer
        /// in Refresh throws KeyNotFoundException.
        /// </summary>
        public Dictionary<ActivityType, CalendarItemData> ItemDataDict;
        
        private void Awake()
        {
            ItemArrowDict = new Dictionary<CalendarItemColor, CalendarItemArrow>();
            foreach (var arrow in ItemArrows)
            {
                ItemArrowDict.Add(arrow.Color, arrow);
            }
            
            ItemDataDict = new Dictionary<ActivityType, CalendarItemData>();
            foreach (var data in ItemDatas)
            {
                ItemDataDict.Add(data.activityType, data);
            }
        }

        public override void Refresh()
        {
            base.Refresh();
            
            CurTime = System.DateTime.Now;
            // 获取指定参数date是在当前周的第几天
            int weekIndex = ((int) CurTime.DayOfWeek + 6) % 7;
            FirstDay = CurTime.AddDays(-weekIndex).Date;
            CurDayBG.SetLocalPositionX(Trans_Dates[weekIndex].localPosition.x);
            Debug.LogError("切换到日历，起始时间：" + FirstDay.ToString());
            List<ActivityDuration> durationEverActs = new List<ActivityDuration>();
            List<ActivityDuration> durations = new List<ActivityDuration>();
            foreach (var duration in ActivityModule.ActivityDurationDict)
            {
                if (duration.Value.IsLongTerm)
                {
                    durationEverActs.Add(duration.Value);
                }
                else
                {
                    durations.Add(duration.Value);
                }
            }
            // 把活动的所有档期全部排序，先显示最早的活动
            List<Tuple<int,int>> durationRelation = new List<Tuple<int, int>>();
            for (int i = 0; i < durations.Count; i++)
            {
                for (int j = 0; j < durations[i].StartTime.Count; j++)
                {
                    // Each pair is (activity index, schedule index), so an activity with several
                    // start times yields several rows.
                    durationRelation.Add(new Tuple<int, int>(i, j));
                }
            }
            // Ordering by start time puts earlier schedules higher in the list; List.Sort is not
            // stable, so the order of equal start times is not fixed.
            durationRelation.Sort((a, b) =>
            {
                return durations[a.Item1].StartTime[a.Item2].CompareTo(durations[b.Item1].StartTime[b.Item2]);
            });
            
            // 删除旧元素
            if (CalendarItemList != null)
            {
                // Old rows are destroyed before new ones are made, so the scroll content does not
                // collect duplicates across refreshes.
                foreach (var item in CalendarItemList)
                {
                    Destroy(item.gameObject);
                }
            }
            CalendarItemList = new List<CalendarItem>();
            
            // 加载活动
            foreach (var actDuration in durationEverActs)
            {
                // Long-term activities are listed first and are given no day range.
                CalendarItem item = GameObject.Instantiate(ItemPrefab, Scroll_Item.content).GetComponent<CalendarItem>();
                CalendarItemList.Add(item);
                item.Init(this, ItemDataDict[actDuration.activityType]);
                item.SetLongTermActivity();
            }
            // 显示活动
            foreach (var relation in durationRelation)
            {
                ActivityDuration duration = durations[relation.Item1];
                int index = relation.Item2;
                // A schedule that has already ended is skipped with a warning.
                if (duration.EndTime[index] < CurTime)
                {
                    Debug.LogWarning("活动已结束，请及时移除活动" + duration.activityType);
                    continue;
                }
                // Whole days from Monday's midnight, truncated; e.g. a start on Wednesday at 15:00
                // is 2.5 days, which gives column 2. A start before Monday is clamped to 0 just
                // below.
                int leftBound = (int)(duration.StartTime[index] - FirstDay).TotalDays;
                int rightBound = (int)(duration.EndTime[index] - FirstDay).TotalDays;
                // A start seven or more days after Monday falls in next week and is left off.
                if (leftBound >= 7)
                {
                    Debug.LogWarning("活动下周才开，日历不显示" + duration.activityType);
                    continue;
                }
                if (leftBound < 0)
                {
                    leftBound = 0;
                }
                bool isEnd = true;
                // An end past Sunday is clamped to column 6, and isEnd is passed as false so the
                // row knows the schedule runs past this week.
                if (rightBound > 6)
                {
                    rightBound = 6;
                    isEnd = false;
                }
                CalendarItem item = GameObject.Instantiate(ItemPrefab, Scroll_Item.content).GetComponent<CalendarItem>();
                CalendarItemList.Add(item);
                item.Init(this, ItemDataDict[duration.activityType]);
                item.SetDurationActivity(leftBound, rightBound, isEnd, duration.EndTime[index]);
            }
        }

        public void OnClickCalendarItem(ActivityType activityType, int clickIndex)
        {
            // clickIndex is a day column, so the clicked date is Monday plus that many days; here
            // it is only logged.
            DateTime clickTime = FirstDay.AddDays(clickIndex);
            Debug.Log(activityType + "点击日期" + clickTime);
            switch (activityType)
            {
                case ActivityType.NewbieTask:
                    ActivityDialog.Ins.ChooseTab(ActivityType.NewbieTask); break; // 点击新手任务日历
                case ActivityType.SevenDayGift:
                    ActivityDialog.Ins.ChooseTab(ActivityType.SevenDayGift); break; // 点击七日签到日历
                case ActivityType.RichSing:
                    AbunDanceDialog.Show(true); break; // 点击丰饶之歌
                case ActivityType.GoldBlessing:
                    GoldCoinDialog.Show(true); break; // 点击金币祝福
                case ActivityType.TreeOfWorld:
                    // StayTreeWorldHot gets a callback that pops the menu and queues the preview
                    // dialog, while the tab is chosen right away rather than in the callback.
                    Client.Ins.WorldTree.StayTreeWorldHot(() =>
                    {
                        ModMenu.Ins.Back(true);
                    
                        Client.Ins.DialogQueue.Enqueue(() =>
                        {
                            TheTreeOfWorldPreviewDialog.Show();
                        }, DialogType.First, "世界树活动预告", false);
                    });
                    ActivityDialog.Ins?.ChooseTab(ActivityType.TreeOfWorld); break; // 点击世界树
                case ActivityType.HomeStarDesign:
                    ActivityDialog.Ins.ChooseTab(ActivityType.HomeStarDesign); break; // 点击家园设计师
                case ActivityType.SweetInvention:
                    ActivityDialog.Ins.ChooseTab(ActivityType.SweetInvention); break; // 点击甜觉发明家
                case ActivityType.DrawCard:
                    ActivityDialog.Ins.ChooseTab(ActivityType.DrawCard); break; // 点击抽卡活动
            }
        }
        
        private void OnEnable()
        {
            GameModule.EventOnTomorrow.Register(OnTomorrow);
        }
        private void OnDisable()
        {
            GameModule.EventOnTomorrow.Remove(OnTomorrow);
        }
        /// <summary>
        /// A day rollover can move the week and change which schedules are current, so both the
        /// dialog tab and the calendar are rebuilt.
        /// </summary>
        public void OnTomorrow(ClientEvent eventType, params object[] args)
        { 
            ActivityDialog.Ins.RefreshCurrentShowTab();
            Refresh();
        }

        private void Update()
        {
            DateTime time = DateTime.Now;
            if (CalendarItemList != null)
            {
                foreach (var item in CalendarItemList)
                {
                    // Long-term rows are ignored; any dated row whose end time has passed triggers
                    // a full rebuild.
                    if (!item.IsLongTerm && time > item.EndTime)
                    {
                        ActivityDialog.Ins.RefreshCurrentShowTab();
                        Refresh();
                    }
                }
            }
        }
    }
}
