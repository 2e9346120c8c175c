/*
 * Draws one daily task row from its TaskInfo: name, icon, progress, reward and a layout chosen by
 * task state. DailyTaskDialog creates the rows and binds them. The row's buttons either leave the
 * dialog to look for the task or claim its reward, after which the dialog rebuilds every row.
 */
using GameClient;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class DailyTaskItem : MonoBehaviour
{
    [Header("任务信息")]
    /// <summary>
    /// 任务目标底图
    /// </summary>
    public Image Img_Content;
    public Text Text_goal;
    public Text Text_Prg;
    public Image Img_Reward;
    public Text Text_RewardNum;
    public GameObject Btn_Find;

    [Header("状态切换图")]
    //切换状态改底图
    public Image Img_TaskGoalBG;
    public Image Img_TaskItemBG;
    public Sprite Sprite_GoalCommonBg;
    public Sprite Sprite_GoalFinishBg;
    public Sprite Sprite_ItemCommonBg;
    public Sprite Sprite_ItemFinishBg;
    public Sprite Sprite_ItemRewardBg;

    [Header("完成状态")]
    public Image Img_Light;
    public GameObject Img_tip;
    public GameObject Btn_Receive;
    
    [Header("已领取状态")]
    public CanvasGroup canvasGroup;
    public GameObject Reward;
    
    public TaskInfo taskInfo;

    public void BindData(TaskInfo Info)
    {
        taskInfo = Info;
        Fresh();
    }

    public void Fresh()
    {
        Text_goal.text = Client.Ins.Tasks.GetTaskName(taskInfo.Data.TaskType);
        Img_Content.sprite = Utility.Ins.GetSpriteByID(taskInfo.Icon);
        Img_Content.preserveAspect = true;
        Img_Content.enabled = true;

        // Progress at or above the goal is green and below it red; e.g. 3 of 5 shows a red 3
        // followed by /5.
        if (taskInfo.Progress >= taskInfo.Goal)
            Text_Prg.text = "<color=\"#69FF2A\">" + taskInfo.Progress.ToString() + "</color>/" + taskInfo.Goal;
        else
            Text_Prg.text = "<color=\"#E50000\">" + taskInfo.Progress.ToString() + "</color>/" + taskInfo.Goal;

        List<RewardItemInfo> rewardItemInfo = taskInfo.GetTaskInfo();
        // Img_Reward and Text_RewardNum are single widgets, so with several rewards the last one
        // in the list is what shows.
        for (int i = 0; i < rewardItemInfo.Count; i++)
        {
            Img_Reward.sprite = Utility.Ins.GetTaskSpriteByName(rewardItemInfo[i].Data.ID.ToString());
            Text_RewardNum.text = "X" + rewardItemInfo[i].Amount;
        }

        // Doing shows the find button; Completed shows the receive button with light and tip;
        // Rewarded shows the received marker. Other values change nothing here.
        switch (taskInfo.State)
        {
            case TaskState.Doing:
                Btn_Find.SetActive(true);
                Btn_Receive.SetActive(false);
                Img_Light.gameObject.SetActive(false);
                Img_tip.SetActive(false);
                Reward.SetActive(false);

                Img_TaskGoalBG.sprite = Sprite_GoalCommonBg;
                Img_TaskItemBG.sprite = Sprite_ItemCommonBg;
                break;
            case TaskState.Completed:
                Btn_Find.SetActive(false);
                Btn_Receive.SetActive(true);
                Img_Light.gameObject.SetActive(true);
                Img_tip.SetActive(true);
                Reward.SetActive(false);

                Img_TaskGoalBG.sprite = Sprite_GoalFinishBg;
                Img_TaskItemBG.sprite = Sprite_ItemFinishBg;
                break;
            case TaskState.Rewarded:
                Btn_Find.SetActive(false);
                Btn_Receive.SetActive(false);
                Img_Light.gameObject.SetActive(false);
                Img_tip.SetActive(false);
                Reward.SetActive(true);

                Img_TaskGoalBG.sprite = Sprite_GoalCommonBg;
                Img_TaskItemBG.sprite = Sprite_ItemCommonBg;
                break;
        }
    }

    public void OnClickFind()
    {
        XUI.SingleUiBehaviour<DailyTaskDialog>.Ins.FindTask(() =>
        {
            Client.Ins.Tasks.TaskFind(taskInfo);
        });
    }

    public void OnClickReceive()
    {
        // The reward is marked claimed and the row redrawn before goods are granted, each reward
        // flying from the reward icon's position.
        taskInfo.GetReward();
        Fresh();
        var rewardItemInfos = taskInfo.GetTaskInfo();
        for (int i = 0; i < rewardItemInfos.Count; i++)
        {
            Client.Ins.Shop.GetGoods(rewardItemInfos[i].Data.ItemType, (int)rewardItemInfos[i].Amount, Img_Reward.transform);
        }
        // RefreshTask destroys this row and builds new ones. Unity's Destroy takes effect after
        // the current frame, so the save on the next line still runs.
        XUI.SingleUiBehaviour<DailyTaskDialog>.Ins.RefreshTask();
        Client.Ins.SaveLocalGameData();
    }
}
