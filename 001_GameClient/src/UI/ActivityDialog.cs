/*
 * Drives the activity panel, a row of tabs each paired in ActivityTabs with a content prefab and a
 * background sprite. On show, RefreshCurrentShowTab decides from
 * ActivityModule.ActivityDurationDict which tabs are visible this week and fills
 * CurrentShowActivity. ChooseTab then selects one of those entries: it highlights the tab, shows
 * only its prefab, swaps the background and refreshes the prefab. Update polls each visible
 * activity's red-point callback every frame and counts down the close lock set by ForbidDialog.
 * ActivityTab buttons route clicks back through the dialog singleton, and ActivitySecondTab groups
 * hide themselves when none of their child tabs is active.
 */
using FX;
using Game;
using GameClient;
using NaughtyAttributes;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Coffee.UIExtensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;
using System;
using XUI;


/*******活动dialog********/
namespace UI
{
    /// <summary>
    /// Inspector entry that links an activity type to its tab button, content prefab and background
    /// sprite. IsShow is hidden in the Inspector and is only set at runtime through SetShow.
    /// </summary>
    [Serializable]
    public struct ActivityTabAndPrefab
    {
        /// <summary>
        /// 活动类型
        /// </summary>
        public ActivityType activityType;
        /// <summary>
        /// 活动页签
        /// </summary>
        public ActivityTab activityTab;
        /// <summary>
        /// 活动Prefab
        /// </summary>
        public ActivityPrefab activityPrefab;
        [HideInInspector]
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IsShow;
        /// <summary>
        /// 活动背景
        /// </summary>
        public Sprite BG;

        /// <summary>
        /// 设置是否显示
        /// </summary>
        /// <param name="show"></param>
        public void SetShow(bool show)
        {
            IsShow = show;
        }
    }
    public class ActivityDialog : SingleUiBehaviour<ActivityDialog>
    {
        /// <summary>
        /// 背景Image
        /// </summary>
        public Image ImageBG;
        /// <summary>
        /// 活动tab数组
        /// </summary>
        public ActivityTabAndPrefab[] ActivityTabs;
        /// <summary>
        /// 当前展示的tab
        /// </summary>
        public Dictionary<ActivityType, ActivityTabAndPrefab> CurrentShowActivity;
        /// <summary>
        /// 二级活动tab
        /// </summary>
        public ActivitySecondTab[] ActivitySecondTabs;

        public GameObject SweetTab;
        public ScrollRect SRLeftView;
        public List<int> RewardsList = new List<int>();
        /// <summary>
        /// Seconds left during which OnTouchClose ignores close requests. ForbidDialog sets it, and
        /// Update counts it down to 0 with Time.deltaTime. Because it is NonSerialized, it starts
        /// at 0 rather than at an Inspector value.
        /// </summary>
        [NonSerialized]
        public float fobidTime;
        /// <summary>
        /// 当前页签
        /// </summary>
        private ActivityType curChooseTab = ActivityType.Unknown;
        /// <summary>
        /// Resource path of the panel prefab, used by both Show overloads.
        /// </summary>
        const string ACTIVITY_DIALOG_PATH = "UI/Activity/ActivityDialog";
        /// <summary>
        /// Opens the panel through the dialog queue as DialogType.First instead of at once. The two
        /// arguments arrive in OnUIShow as args[0] and args[1], and a firstChooseType other than
        /// Unknown overrides the default tab.
        /// </summary>
        public static void Show(bool isMergeWorldTree = false, ActivityType firstChooseType = ActivityType.Unknown)
        {
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                UIMod<ModMenu>.Ins.Overlay(new[] { ACTIVITY_DIALOG_PATH }, isMergeWorldTree, firstChooseType);
            }, DialogType.First, "活动面板");
        }

        /// <summary>
        /// 打开甜品图鉴，第一次进入活动面板会引导点击活动入口，点击时1100未解锁，不弹主界面右下角返回，需要注入回调
        /// </summary>
        /// <param name="openCb"></param>
        public static void Show(Action openCb) {
            // Overlays the panel at once, bypassing DialogQueue. Assigning sweetCb after Overlay
            // still works, because OnUIShow reads it only inside a callback delayed by 0.2
            // seconds.
            UIMod<ModMenu>.Ins.Overlay(new[] { ACTIVITY_DIALOG_PATH }, false, ActivityType.Unknown);
            sweetCb = openCb;
        }
        private static Action sweetCb;
        /// <summary>
        /// Copied from args[0] in OnUIShow. When it is true, OnUIClose shows the world tree
        /// transfer dialog after the panel closes.
        /// </summary>
        public bool CreateWorldTree = false;

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Camera following is paused while the panel is open. OnUIClose and OnTouchClose turn
            // it back on.
            SmoothFollow.Ins.IsCanMove = false;
            // Tabs are rebuilt before any selection, because ChooseTab only switches among entries
            // already in CurrentShowActivity.
            RefreshCurrentShowTab();
            //1100解锁树洞也自动打开活动面板，只想打开甜品，不想添加其他页签，否则有错位问题
            ChooseTab(ActivityType.Calendar);
            CreateWorldTree = (bool)args[0];
            if (CreateWorldTree)
            {
                //如果上一期数开放完了，以往自动跳到日历，但需确保树洞开启就跳转树洞
                ChooseTab(ActivityType.TreeOfWorld);
            }

            // This selection is applied last, so a requested type wins over Calendar and
            // TreeOfWorld, while Unknown keeps whichever of those was chosen. Both args are cast
            // without checks, so every caller must pass a bool and an ActivityType.
            ActivityType startChooseType = (ActivityType)args[1];
            if (startChooseType != ActivityType.Unknown) ChooseTab(startChooseType);
            //种植树洞预览开启模块
            GameClient.Utility.Ins.Delay(() => {
                // sweetCb is static, so it is cleared right after being invoked; this keeps a
                // later panel show from running the same callback again.
                sweetCb?.Invoke();
                sweetCb = null;
            }, 0.2f);
        }

        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);
            //关闭甜品引导面板跳转回活动界面
            InventionModule.SweetBookEvent?.Trigger();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            SmoothFollow.Ins.IsCanMove = true;
            // The transfer dialog is shown only if the main dialog instance exists 0.1 seconds
            // after the close; otherwise nothing is shown.
            if (CreateWorldTree)
            {
                //树洞开启引导需要确保进入主界面，以防止引导重复点击回退，或者引导字典没更新（可能是引导开始慢了4毫秒左右）
                GameClient.Utility.Ins.Delay(() => {
                    if (SingleUiBehaviour<MainDialog>.Ins)
                    {
                        TheTreeOfWorldTransferDialog.Show();
                    }
                }, 0.1f);
            }
            // While Guide25 is active, the dialog queue is not rechecked on close, so queued
            // dialogs stay pending during that guide.
            if (!Client.Ins.Guide.Guide25.IsActive)
            {
                Client.Ins.DialogQueue.DelayCheckDialogQueue();
            }
        }
        /// <summary>
        /// Red points are re-evaluated every frame by calling each visible activity's HasRedPoint
        /// callback. fobidTime is clamped to exactly 0, so OnTouchClose's &lt;= 0 check passes once
        /// the lock runs out.
        /// </summary>
        public void Update()
        {
            RefreshTabRedPoint();
            if (fobidTime > 0)
            {
                fobidTime -= Time.deltaTime;
                if (fobidTime <= 0)
                {
                    fobidTime = 0;
                }
            }
        }
        /// <summary>
        /// Replaces any remaining lock instead of adding to it. For example, ForbidDialog(1.5f)
        /// while 0.4 s remain leaves 1.5 s.
        /// </summary>
        public void ForbidDialog(float time) {
            fobidTime = time;
        }

        /// <summary>
        /// Ignored while fobidTime is positive. IsTouchOnUI is set before going back and is cleared
        /// by DelayRecoverClick one frame later, so the closing touch still counts as a UI touch
        /// for the rest of this frame. The coroutine runs on Client.Ins because a coroutine stops
        /// when its own object is deactivated or destroyed, and Back may do that to this dialog.
        /// </summary>
        public void OnTouchClose()
        {
            if (fobidTime <= 0)
            {
                SmoothFollow.Ins.IsCanMove = true;
                InputManager.Ins.IsTouchOnUI = true;
                UIMod<ModMenu>.Ins.Back(true);
                Client.Ins.StartCoroutine(DelayRecoverClick());
                SingleUiBehaviour<MainDialog>.Ins.DanceCoinIsOpen();
                EffectManager.Ins.GetAllTransform();
            }
        }

        /// <summary>
        /// Goes back without the camera, touch-flag, main-dialog and effect steps that OnTouchClose
        /// performs.
        /// </summary>
        public void ClickHomeStarDesignToClose()
        {
            UIMod<ModMenu>.Ins.Back(true);
        }

        IEnumerator DelayRecoverClick()
        {
            // yield return 0 waits exactly one frame before clearing the flag.
            yield return 0;
            InputManager.Ins.IsTouchOnUI = false;
        }

        /// <summary>
        /// 刷新current展示的活动
        /// </summary>
        public void RefreshCurrentShowTab()
        {
            DateTime nows = DateTime.Now;
            // Turns DayOfWeek into a Monday-based index: Sunday (0) becomes 6 and Monday (1)
            // becomes 0. On a Wednesday (3) the index is (3+6)%7 = 2, so nowMonday is two days
            // back at midnight.
            int dayIndex = (((int)nows.DayOfWeek) + 6) % 7;
            DateTime nowMonday = nows.AddDays(-dayIndex).Date;
            // The dictionary is rebuilt from scratch on each call. Because Add is used,
            // ActivityTabs must not list the same activityType twice, or the Dictionary throws.
            CurrentShowActivity = new Dictionary<ActivityType, ActivityTabAndPrefab>();
            Dictionary<ActivityType, ActivityDuration> activityDurationDict = ActivityModule.ActivityDurationDict;
            foreach (var item in ActivityTabs)
            {
                item.activityTab.Init(item.activityType);
                // Calendar is always shown, and types with no entry in ActivityDurationDict stay
                // hidden.
                bool IsShow = item.activityType == ActivityType.Calendar;
                if (!IsShow && activityDurationDict.ContainsKey(item.activityType))
                {
                    // Worked example for the week test below: on a Wednesday, an activity whose
                    // earliest start is next Monday lies 7 days after nowMonday and stays hidden.
                    // One starting this Sunday at noon lies 6.5 days after it and is shown.
                    ActivityDuration activityDuration = activityDurationDict[item.activityType];
                    // 长期活动总是显示
                    if (activityDuration.IsLongTerm)
                    {
                        IsShow = true;
                    }
                    // 活动已经结束
                    else if (activityDuration.GetLatestEndTime() < System.DateTime.Now)
                    {
                        IsShow = false;
                    }
                    // 活动是七天后开始的，则不显示
                    else if ((activityDuration.GetEarliestStartTime() - nowMonday).TotalDays >= 7)
                    {
                        IsShow = false;
                    }
                    else
                    {
                        IsShow = true;
                    }
                }
                item.SetShow(IsShow);
                // Hidden tabs get their prefab deactivated here. For shown tabs, prefab visibility
                // is left to ChooseTab.
                item.activityTab.gameObject.SetActive(IsShow);
                if (IsShow)
                {
                    //第一次进入不检测，直接显示
                    CurrentShowActivity.Add(item.activityType, item);
                }
                else
                {
                    item.activityPrefab.gameObject.SetActive(false);
                }
            }
            // Runs after every tab's active state has been set, since RefreshSecondTab reads those
            // states.
            foreach (var item in ActivitySecondTabs)
            {
                item.RefreshSecondTab();
            }
        }
        /// <summary>
        /// 把红点显示异步出去
        /// </summary>
        public void RefreshTabRedPoint()
        {
            // Called every frame from Update, and returns until RefreshCurrentShowTab has built
            // the dictionary. A type missing from ActivityDurationDict, or one without a
            // HasRedPoint callback, gets its red point hidden.
            if (CurrentShowActivity == null) return;
            var activityDurationDict = ActivityModule.ActivityDurationDict;
            foreach (var item in CurrentShowActivity)
            {
                GameObject redPoint = item.Value.activityTab.RedPoint.gameObject;
                if (!activityDurationDict.ContainsKey(item.Key) || activityDurationDict[item.Key].HasRedPoint == null)
                {
                    redPoint.SetActive(false);
                }
                else
                {
                    redPoint.SetActive(activityDurationDict[item.Key].HasRedPoint());
                }
            }
        }
        /// <summary>
        /// 选择页签
        /// </summary>
        /// <param name="activityType"></param>
        public void ChooseTab(ActivityType activityType)
        {
            // Reselecting the current tab does nothing, so its prefab is not refreshed a second
            // time.
            if (curChooseTab == activityType) return;
            //新手引导拦截
            if (Client.Ins.Guide.Guide25.IsActive && curChooseTab != ActivityType.SweetInvention
                && curChooseTab != ActivityType.Unknown && curChooseTab != 0)
            {
                // While Guide25 is active, switching is allowed only when the current tab is
                // SweetInvention or nothing has been chosen yet. Once another tab is current,
                // later calls return here.
                return;
            }
            // A type absent from CurrentShowActivity is still stored. In that case every tab is
            // deselected, every prefab is hidden and the background stays unchanged.
            curChooseTab = activityType;
            foreach (var item in CurrentShowActivity)
            {
                item.Value.activityTab.SetChooseState(item.Key == curChooseTab);
                item.Value.activityPrefab.gameObject.SetActive(item.Key == curChooseTab);
                if (item.Key == curChooseTab)
                {
                    ImageBG.sprite = item.Value.BG;
                    item.Value.activityPrefab.Refresh();
                }
            }
        }
        /// <summary>
        /// 返回当前tab
        /// </summary>    
        public ActivityType GetCurTab()
        {
            return curChooseTab;
        }
        /// <summary>
        /// 刷新当前prefab
        /// </summary>
        public void RefreshCurPrefab()
        {
            // The current tab must be in CurrentShowActivity. The indexer throws for a missing
            // key, for example Unknown before any selection.
            CurrentShowActivity[curChooseTab].activityPrefab.Refresh();
        }
    }
    /// <summary>
    /// Base class for tab content. ChooseTab calls Refresh each time the tab becomes selected, and
    /// the default implementation does nothing.
    /// </summary>
    public class ActivityPrefab : MonoBehaviour
    {
        /// <summary>
        /// 刷新显示
        /// </summary>
        public virtual void Refresh() { }
    }
    /// <summary>
    /// 二级活动(引导)
    /// </summary>
    public class ActivitySecondTab : MonoBehaviour
    {
        /// <summary>
        /// 活动二级活动
        /// </summary>
        public ActivityTab[] ChildTabs;
        /// <summary>
        /// 刷新二级tab显示
        /// </summary>
        public void RefreshSecondTab()
        {
            // Uses activeSelf, so each child tab counts by its own flag even while this group is
            // inactive. The group shows when at least one child is shown, and hides when ChildTabs
            // is empty.
            bool hasChildActive = false;
            foreach (var item in ChildTabs)
            {
                if (item.gameObject.activeSelf)
                {
                    hasChildActive = true;
                    break;
                }
            }
            gameObject.SetActive(hasChildActive);
        }
    }



    public class ActivityTab : MonoBehaviour
    {
        /// <summary>
        /// 显示未选中的对象
        /// </summary>
        public GameObject ObjNotChoose;
        /// <summary>
        /// 显示已选择的对象
        /// </summary>
        public GameObject ObjChoose;
        /// <summary>
        /// 红点
        /// </summary>
        public GameObject RedPoint;
        /// <summary>
        /// 活动类型
        /// </summary>
        private ActivityType activityType;
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="activityType"></param>
        public void Init(ActivityType activityType)
        {
            // Called for every configured tab in RefreshCurrentShowTab before visibility is
            // decided, so OnBtnTabClick knows which type to select.
            this.activityType = activityType;
        }
        /// <summary>
        /// 设置选中状态
        /// </summary>
        /// <param name="isChoose"></param>
        public void SetChooseState(bool isChoose)
        {
            ObjNotChoose.SetActive(!isChoose);
            ObjChoose.SetActive(isChoose);
        }
        public void OnBtnTabClick()
        {
            // Advances Guide25 with NextGuide(2) before switching, then selects the tab through
            // the dialog singleton, which must exist while the tab can be clicked.
            Client.Ins.Guide.Guide25.NextGuide(2);
            SingleUiBehaviour<ActivityDialog>.Ins.ChooseTab(activityType);
            if (activityType == ActivityType.TreeOfWorld)
            {
                // For TreeOfWorld, the click also calls StayTreeWorldHot. Its callback backs out
                // of the panel and queues the world tree preview dialog.
                Client.Ins.WorldTree.StayTreeWorldHot(() => {
                    UIMod<ModMenu>.Ins.Back(true);
                    Client.Ins.DialogQueue.Enqueue(() => {
                        //点击图标的退出事件
                        TheTreeOfWorldPreviewDialog.Show();
                    }, DialogType.First, "世界树活动预告");
                });
            }
        }
    }
}
