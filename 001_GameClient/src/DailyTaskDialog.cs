/*
 * Runs the daily task popup. On show it builds the task rows and the streak reward row, and it
 * updates the refresh countdown every frame. Claimed streak rewards are gathered in a collect bar.
 * DailyTaskItem and DailyRewardItem call back into the single instance through RefreshTask,
 * RefreshTop, AddCollectBar and FindTask. Camera following through SmoothFollow is blocked while
 * the dialog is on top and released on close. The ids gathered in _rewards decide what follows
 * closing: a reward summary dialog, or the next queued dialog.
 */
using DG.Tweening;
using FX;
using Game;
using GameClient;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XUI;

public class DailyTaskDialog : SingleUiBehaviour<DailyTaskDialog>
{
    public Image Mask;
    public Transform Main;

    [Header("额外奖励")]
    public GameObject DailyRewardItemPre;
    public Transform CreateRewardPos;

    [Header("任务")]
    public GameObject DailyTaskItemPre;
    public Transform CreateTaskPos;

    [Header("倒计时")]
    public Text Text_RefreshTime;

    [Header("篮子")]
    public GameObject CollectBar;
    public Image Image_CollectReward;
    public Text Text_CollectNum; 

    [RenameAttr("任务内容")]
    public GameObject TaskContent;
    [RenameAttr("完成标语")]
    public GameObject TaskFinish;
    public ScrollRect TaskScrollRect;

    /// <summary>
    /// _dailyTops holds the reward row components to re-Fresh. _dailyTask holds the task row
    /// objects so RefreshTask can destroy them before rebuilding. _rewards lists the goods ids
    /// added to the collect bar during this showing.
    /// </summary>
    List<DailyRewardItem> _dailyTops = new List<DailyRewardItem>();
    List<GameObject> _dailyTask = new List<GameObject>();
    List<int> _rewards = new List<int>();
    [HideInInspector]
    public DailyTaskItem GuideDailyItem;

    private void Update()
    {
        // Recomputed every frame so the countdown to the daily task refresh stays current.
        Text_RefreshTime.text = SUtility.Kit_NumToTimeFull(Client.Ins.Tasks.GetDayTaskLeftTime());
    }

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/MergeForest/DailyTaskDialog" });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        SmoothFollow.Ins.IsCanMove = false;
        EffectManager.Ins.PopupDialogShow(Main, Mask);
        CreateDailyTask();
        CheckRedTip();
        Client.Ins.Tasks.IsGoneDailyTaskDialog = true;
        SingleUiBehaviour<MainDialog>.Ins.ShowDailyTaskBtn();
        AudioManager.Ins.ShowDialogAudioClip();
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
        SmoothFollow.Ins.IsCanMove = true;
    }

    public override void OnUIResume(bool fromCover)
    {
        base.OnUIResume(fromCover);
        // Another dialog covering this one may have re-enabled camera movement, so it is blocked
        // again on resume.
        SmoothFollow.Ins.IsCanMove = false;
    }

    void CheckRedTip()
    {
        // The new-day flag is cleared before the event fires, so the event is raised once per new
        // day.
        if (Client.Ins.Tasks.RefreshNewDayDailyTask)
        {
            Client.Ins.Tasks.RefreshNewDayDailyTask = false;
            TaskEvent.EventOnRefreshNewDayDailyTask.Trigger();
        }
    }

    private void CheckGuide()//引导
    {
    }

    void CreateDailyTask()
    {
        RefreshTask();
        var topTask = Client.Ins.Tasks.GetDailyTaskTopTaskData();
        // Only instances that carry a DailyRewardItem are bound, activated and tracked.
        for (int i = 0; i < topTask.Count; i++)
        {
            var go = Instantiate(DailyRewardItemPre, CreateRewardPos);
            var dailyReward = go.GetComponent<DailyRewardItem>();
            if (dailyReward != null)
            {
                dailyReward.BindData(topTask[i]);
                go.SetActive(true);
                _dailyTops.Add(dailyReward);
            }
        }
    }

    public void RefreshTask()
    {
        var dailyTask = new List<TaskInfo>();
        // When every task is finished the list stays empty, so the old rows are destroyed and none
        // are built, leaving only the finish banner.
        if (Client.Ins.Tasks.DetectDailyRewardFinish())
        {
            //全部完成显示最终奖励
            TaskContent.SetActive(false);
            TaskFinish.SetActive(true);
        }
        else
        {
            dailyTask = Client.Ins.Tasks.GetDailyTask();
        }

        for (int i = 0; i < _dailyTask.Count; i++)
        {
            Destroy(_dailyTask[i]);
        }
        _dailyTask.Clear();

        for (int i = 0; i < dailyTask.Count; i++)
        {
            var go = Instantiate(DailyTaskItemPre, CreateTaskPos);
            var taskItem = go.GetComponent<DailyTaskItem>();
            taskItem.BindData(dailyTask[i]);
            go.SetActive(true);
            // During guide big step 6 the first row is kept so the guide can point at it.
            if (i == 0 && Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 6)
            {
                //获取引导节点
                GuideDailyItem = go.GetComponent<DailyTaskItem>();
                Debug.Log(string.Format("GuideDailyItem: {0},ID:{1}", GuideDailyItem.Text_goal.text, GuideDailyItem.taskInfo.Data.ID));
            }
            _dailyTask.Add(go);
        }

        // Checked again after rebuilding, so the reward row is also redrawn once all tasks count
        // as finished.
        if (Client.Ins.Tasks.DetectDailyRewardFinish())
        {
            TaskContent.SetActive(false);
            TaskFinish.SetActive(true);
            RefreshTop();
        }
    }

    public void RefreshTop()
    {
        for (int i = 0; i < _dailyTops.Count; i++)
        {
            _dailyTops[i].Fresh();
        }
    }

    public void AddCollectBar(int goodId)
    {
        CollectBar.SetActive(true);
        // Each call adds one unit of the goods to the bubble list, shows its icon and the list's
        // new size, and saves at once.
        Client.Ins.MergeForest.AddBubbleItem(goodId, 1);
        _rewards.Add(goodId);
        Image_CollectReward.sprite = Utility.Ins.GetSpriteByID(goodId);
        Text_CollectNum.text = Client.Ins.MergeForest.BubbleList.Count.ToString();
        CollectBar.SetActive(true);
        Client.Ins.SaveLocalGameData();
    }

    public void OnClickHelp()
    {
        DailyTaskHelpDialog.Show();
    }

    public void OnClickBack()
    {
        EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
        {
            UIMod<ModMenu>.Ins.Back();

            // Runs inside the popup's close callback. If rewards were collected, the summary
            // dialog opens with their ids; otherwise the next queued dialog is tried.
            if (_rewards.Count > 0)
            {
                ShowGetRewardInShopDialog.Show(_rewards);
            }
            else
            {
                Client.Ins.DialogQueue.TryDequeue();
            }
        });
        AudioManager.Ins.CloseDialogAudioClip();
    }

    public void FindTask(Action callback)
    {
        Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
        {
            UIMod<ModMenu>.Ins.Back();
            // The callback runs only after the dialog has closed and the menu has gone back, so
            // the task search starts from the screen underneath.
            callback?.Invoke();
        });
    }
}
