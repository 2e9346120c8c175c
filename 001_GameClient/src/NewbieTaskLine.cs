/*
 * Renders one newbie task row: its icon, "complete/goal" progress, a localized reward title looked
 * up by reflection, the reward icon and count, and a background, button, mask and tick layout
 * chosen by task state. Fresh caches the task passed in, so calling it with no argument redraws
 * the cached task. The jump button forwards the task id only while the ActivityDialog exists and
 * is not in its forbid time. The reward button claims the reward, blocks the dialog for 1.5
 * seconds, redraws this row and the parent prefab, and fires a stage-finish stat event when the
 * task's level is fully complete.
 */
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XUI;

public class NewbieTaskLine : MonoBehaviour
{
    [RenameAttr("任务图标")]
    public Image icon;
    [RenameAttr("任务目标")]
    public Text goalText;
    [RenameAttr("奖励图标")]
    public Image rewardIcon;
    [RenameAttr("奖励描述")]
    public Text rewardTitle;
    [RenameAttr("奖励数量")]
    public Text rewardCount;
    public NewbieTaskPrefab Prefab_NewbieTask;

    [RenameAttr("按钮状态")]
    public State btnState;
    [RenameAttr("背景状态")]
    public State bgState;

    [RenameAttr("炫光")]
    public GameObject lightG;
    [RenameAttr("遮罩")]
    public GameObject mask;
    [RenameAttr("勾")]
    public GameObject tick;

    private int _taskId;
    private NewbieTaskInfo _taskInfo;

    /// <summary>
    /// A null argument keeps the previously cached task, so the first call must pass a task or
    /// _taskInfo is still unset.
    /// </summary>
    public void Fresh(NewbieTaskInfo taskInfo = null)
    {
        if (taskInfo != null)
        {
            _taskId = taskInfo.id;
            _taskInfo = taskInfo;
        }
        icon.sprite = Singleton<Utility>.Ins.GetSpriteFromID(_taskInfo.icon);
        goalText.text = $"{_taskInfo.complete}/{_taskInfo.goal}";
        // The key comes from a constant on LString named from the task id, for example
        // Novice_Task_12 for id 12, so every task id needs a matching constant there.
        rewardTitle.text = LocalizedDict.Localized((string)(typeof(LString).GetField("Novice_Task_" + _taskInfo.id.ToString()).GetRawConstantValue()));
        // Each pass overwrites the same icon and count, so with several rewards the row shows only
        // the last key enumerated.
        foreach (var item in _taskInfo.rewards.Keys)
        {
            rewardIcon.sprite = Singleton<Utility>.Ins.GetNewbieTaskSpriteByName(((int)item).ToString() ?? "");
            rewardCount.text = "X" + _taskInfo.rewards[item].ToString();
        }
        // Doing and any unlisted state share the same layout: default background, button state 1,
        // no mask and no tick.
        if (_taskInfo.state == TaskState.Doing)
        {
            bgState.stateChange(0);
            btnState.stateChange(1);
            mask.SetActive(false);
            tick.SetActive(false);
        }
        else if (_taskInfo.state == TaskState.Completed)
        {
            bgState.stateChange(1);
            btnState.stateChange(2);
            mask.SetActive(false);
            tick.SetActive(true);
            // Turns the glow 180 degrees every 3 seconds with incremental looping, so it spins
            // without end at a steady 60 degrees per second.
            lightG.transform.DORotate(new Vector3(0, 0, 180), 3).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }
        else if (_taskInfo.state == TaskState.Rewarded)
        {
            // Rewarded rows get button state 0 and the mask over them.
            bgState.stateChange(0);
            btnState.stateChange(0);
            mask.SetActive(true);
            tick.SetActive(false);
        }
        else
        {
            bgState.stateChange(0);
            btnState.stateChange(1);
            mask.SetActive(false);
            tick.SetActive(false);
        }
    }

    public void OnTouchJump()
    {
        if (XUI.SingleUiBehaviour<ActivityDialog>.Ins && XUI.SingleUiBehaviour<ActivityDialog>.Ins.fobidTime <= 0)
        {
            Client.Ins.Tasks.NewbieTaskJump(_taskId);
        }
    }

    public void OnTouchGet()
    {   
        Client.Ins.Tasks.NewbieTaskGetReward(_taskId, rewardIcon.transform);
        XUI.SingleUiBehaviour<ActivityDialog>.Ins?.ForbidDialog(1.5f);
        // Redraws from the cached _taskInfo object after the claim call, and the level is read
        // from that same object afterwards.
        Fresh();
        Prefab_NewbieTask.Refresh();
        var level = _taskInfo.level;
        // The progress entry for a level is a pair, treated as finished when both values match,
        // for example 8 of 8.
        var progress = Client.Ins.Tasks.GetNewbieTaskProgress()[level];
        if (progress[0] == progress[1])
        {
            TriggerStatEvent(level);
        }
            
    }
    public void TriggerStatEvent(int level)
    {
        // Levels 2 and 3, and any level outside 1 to 8, fire no event.
        switch (level)
        {
            case 1:
                StatEvent.Stage_One_Finsh?.Trigger();
                break;
            case 2:
            case 3:
                break;
            case 4:
                StatEvent.Stage_Four_Finsh?.Trigger();
                break;
            case 5:
                StatEvent.Stage_Five_Finsh?.Trigger();
                break;
            case 6:
                StatEvent.Stage_Six_Finsh?.Trigger();
                break;
            case 7:
                StatEvent.Stage_Seven_Finsh?.Trigger();
                break;
            case 8:
                StatEvent.Stage_Eight_Finsh?.Trigger();
                break;
        }
    }
}
