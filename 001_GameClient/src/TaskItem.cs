/*
 * Represents one entry of the main task list. It holds a TaskInfo, shows its icon and progress
 * text, and refreshes that text on each side-list change event while enabled. A click opens
 * TaskInfoDialog unless a guide is running or a TaskDoneDialog or NewTaskDialog instance exists.
 */
using DG.Tweening;
using FX;
using GameClient;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;


public class TaskItem : MonoBehaviour
{
    public Image Goal;
    public Text Amount;
    public TaskInfo _taskInfo;

    #region Event Handlers

    private void OnEnable()
    {
        TaskEvent.EventOnMainBoardTaskSideListChange.Register(GetProgress);
    }
    private void OnDisable()
    {
        TaskEvent.EventOnMainBoardTaskSideListChange.Remove(GetProgress);
    }

    #endregion

    public void BindData(TaskInfo taskInfo)
    {
        _taskInfo = taskInfo;
        Goal.sprite = Utility.Ins.GetTaskInfoSprite(_taskInfo.Icon);
        Goal.preserveAspect = true;
        Goal.enabled = true;
        GetProgress();
    }

    void GetProgress(ClientEvent clientEvent = null, object[] args = null)
    {
        Amount.text = _taskInfo.ProgressStr;
    }

    /// <summary>
    /// 侦测任务是否已完成
    /// </summary>
    public bool DetectTaskCompleted()
    {
        // Both Completed and Rewarded count as done. MainTask uses this to drop the item.
        if (_taskInfo.State == TaskState.Completed || _taskInfo.State == TaskState.Rewarded)
        {
            return true;
        }
        return false;
    }

    public void OnClickCheck()
    {
        if (Client.Ins.Guide.IsGuiding || SingleUiBehaviour<TaskDoneDialog>.Ins || SingleUiBehaviour<NewTaskDialog>.Ins)
        {
            return;
        }

        TaskInfoDialog.Show(_taskInfo);
    }
}
