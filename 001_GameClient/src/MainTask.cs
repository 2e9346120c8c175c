/*
 * Keeps a side list of main-board task items in step with the task data in Client.Ins.Tasks. Start
 * builds the list with CreateAllTask, which calls CreateTaskItem once per task, and CreateTaskItem
 * records each item object in allTask. That list controls scrolling in DetectSlide and is what
 * RemoveCompletedTask purges. AddNewTask spawns hidden items and locks the panel, and each later
 * RefreshTask call reveals one of them. Outside the home scene, RefreshTaskLayout destroys every
 * item clone and rebuilds the list from current data. Daily-task setup runs only when daily tasks
 * are open and the scene is not the home scene.
 */
using DG.Tweening;
using FX;
using GameClient;
using Spine.Unity;
using System.Collections.Generic;
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class MainTask : MonoBehaviour
{
    [Header("任务表")]
    public GameObject TaskPre;
    public Transform CreatePos;
    public ScrollRectTouch rectTouch;
    public Canvas Canvas;

    [Header("每日任务")]
    public GameObject DailyTask;
    public GameObject DailyTaskRedTip;
    public Text DailyTaskPrg;

    [Header("Graphic")]
    public GraphicRaycaster GR;

    /// <summary>
    /// Item objects this panel has created and not yet dropped. Entries may already be destroyed,
    /// so the loops over it test each entry before using it.
    /// </summary>
    private List<GameObject> allTask = new List<GameObject>();
    /// <summary>
    /// Scratch buffer for RemoveCompletedTask, filled and cleared within one call.
    /// </summary>
    private List<GameObject> _cmpTaskList = new List<GameObject>();
    /// <summary>
    /// Items from AddNewTask that are still transparent. RefreshTask reveals them from the end, so
    /// the last one added is shown first.
    /// </summary>
    private List<GameObject> _newTask = new List<GameObject>();
    
    private bool IsHomeScene;

    /// <summary>
    /// Read once in Start: when set, tutorial step "12" fires and the flag is cleared, so one
    /// setting triggers it for only one Start.
    /// </summary>
    public static bool IsRefreshComplete = false;

    private void Start()
    {
        IsHomeScene = EffectManager.Ins.sceneType == LoadingScene.HomeScene;

        Client.Ins.Tasks.mainTask = this;
        
        List<TaskInfo> completeTasks = Client.Ins.Tasks.GetCompleteTask(TaskMode.MainTask);
        var sb = new System.Text.StringBuilder();
        sb.AppendLine(LocalizedUtil.T("UI_MAINDIALOG_CREATEALLDOINGTASK"));
        sb.AppendLine("");
        for (int i = 0; i < completeTasks.Count; i++)
        {
            sb.Append(completeTasks[i].Data.ID.ToString() + " ");
        }
        sb.AppendLine(LocalizedUtil.T("UI_MAINDIALOG_CREATEALLDOINGTASK_1"));
        List<TaskInfo> allDoingTasks = Client.Ins.Tasks.GetAllDoingTask(IsHomeScene);
        CreateAllTask(allDoingTasks);
        InitDailyTask();
        RefreshDailyTaskPrg();
        // The panel is hidden when no task is in progress, but only after the daily-task setup
        // above has already run.
        if (allDoingTasks.Count <= 0)
        {
            gameObject.SetActive(false);//如果没任务，就不显示
        }

        sb.AppendLine("");
        for (int i = 0; i < allDoingTasks.Count; i++)
        {
            sb.Append(allDoingTasks[i].Data.ID.ToString() + " ");
        }

        if (IsRefreshComplete)
        {
            TaskEvent.TutorialStep.Trigger("12");
            IsRefreshComplete = false;
        }
    }

    //监听任务完成和进度变化
    public void RegisterEventListener()
    {
        // Both task-completion events go to RemoveCompletedTask. RemoveEventListener removes
        // exactly these handlers, so keep the two lists identical when adding one.
        Debug.Log("task Enable ");
        TaskEvent.EventOnTaskCompleteShow.Register(RemoveCompletedTask);
        TaskEvent.EventOnMainDestoryCircularTaskShow.Register(RemoveCompletedTask);//合成剩余主线环任务
        TaskEvent.EventOnRefreshDailyTaskPrg.Register(EventOnRefreshDailyTaskPrg);
        TaskEvent.EventOnRefreshNewDayDailyTask.Register(RefreshNewDayDailyTask);

        //移除特殊任务
        TaskEvent.EventCompleteFlogSpecial.Register(EventCompleteFlogSpecial);
    }
    public void RemoveEventListener()
    {
        TaskEvent.EventOnTaskCompleteShow.Remove(RemoveCompletedTask);
        TaskEvent.EventOnMainDestoryCircularTaskShow.Remove(RemoveCompletedTask);//合成剩余主线环任务
        TaskEvent.EventOnRefreshDailyTaskPrg.Remove(EventOnRefreshDailyTaskPrg);
        TaskEvent.EventOnRefreshNewDayDailyTask.Remove(RefreshNewDayDailyTask);

        //移除特殊任务
        TaskEvent.EventCompleteFlogSpecial.Remove(EventCompleteFlogSpecial);
    }

    public void EventOnRefreshDailyTaskPrg(ClientEvent clientEvent, object[] args)
    {
        RefreshDailyTaskPrg();
    }
    /// <summary>
    /// Does nothing in the home scene or while daily tasks are closed, so the previous progress
    /// text stays in place.
    /// </summary>
    public void RefreshDailyTaskPrg()
    {
        if (IsHomeScene)
            return;

        if (Client.Ins.Tasks.OpenDailyTask)
        {
            DailyTaskPrg.text = Client.Ins.Tasks.GetDailyTaskProgress();
        }
    }

    /// <summary>
    /// Outside the home scene, tasks with IDs 400 to 599 are moved to the front, e.g. IDs [101,
    /// 450, 202, 520] become [450, 520, 101, 202]. CreateTaskItem makes each new item the first
    /// sibling, which reverses creation order, so those tasks end up after the others. The list
    /// passed in loses those entries.
    /// </summary>
    public void CreateAllTask(List<TaskInfo> tasks)
    {
        var finalTasks = new List<TaskInfo>();

        //大厅任务不需要将文字和奖章交换位置
        if (!IsHomeScene)
        {
            //文字奖章提前创建
            var textAndMedalTasks = new List<TaskInfo>();
            for (int i = 0; i < tasks.Count; i++)
            {
                if (tasks[i].Data.ID >= 400 && tasks[i].Data.ID < 600)
                {
                    textAndMedalTasks.Add(tasks[i]);
                    // Remove shifts the later entries down by one, so i-- makes the loop read the
                    // same index again.
                    tasks.Remove(tasks[i]);
                    i--;
                }
            }
            //合并任务
            finalTasks = textAndMedalTasks.Concat(tasks).ToList();
        }
        else
        {
            finalTasks = tasks;
        }
        
        for (int i = 0; i < finalTasks.Count; i++)
        {
            CreateTaskItem(finalTasks[i]);
        }
        
        Debug.Log("allTask长度：" + allTask.Count);
        DetectSlide();
    }

    /// <summary>
    /// 初始化日常任务面板
    /// </summary>
    public void InitDailyTask()
    {
        // Outside this guard no daily tasks are generated and the red dot keeps its state.
        if(Client.Ins.Tasks.OpenDailyTask && !IsHomeScene)
        {
            CreateDailyTask();
            CheckDailyRedTip();
            RefreshDailyTaskPrg();
        }
    }
    public void RefreshNewDayDailyTask(ClientEvent clientEvent, object[] args)
    {
        CheckDailyRedTip();//维护每日任务刷新红点
        RefreshDailyTaskPrg();
    }

    /// <summary>
    /// 维护每日任务刷新红点
    /// </summary>
    public void CheckDailyRedTip()
    {
        // The red dot mirrors the manager's RefreshNewDayDailyTask flag. Unlike the progress text,
        // this runs in the home scene too.
        DailyTaskRedTip.SetActive(Client.Ins.Tasks.RefreshNewDayDailyTask);
    }

    /// <summary>
    /// 创建日常任务
    /// </summary>
    public void CreateDailyTask()
    {
        if (Client.Ins.Tasks.DailyTaskList.Count == 0)
        {
            Client.Ins.Tasks.CreateDailyTask();
        }
    }

    /// <summary>
    /// 显示达成的任务
    /// </summary>
    public List<Transform> AddNewTask(List<TaskInfo> tasks, bool isIgnoreRaycaster = false)
    {
        // Returns the new transforms in the same order as tasks. Each item gets a CanvasGroup at
        // alpha 0, so RefreshTask must be called once per item. RefreshTask is also what turns the
        // raycaster back on and resets the sorting order.
        if (isIgnoreRaycaster)
        {
            GR.enabled = false;
        }

        Canvas.sortingOrder = EffectManager.Ins.CheckCanvasSortingLayer(false);
        rectTouch.vertical = false;
        CreatePos.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        var list = new List<Transform>();
        for (int i = 0; i < tasks.Count; i++)
        {
            GameObject newTask = CreateTaskItem(tasks[i]);
            newTask.AddComponent<CanvasGroup>().alpha = 0;
            _newTask.Add(newTask);
            list.Add(newTask.transform);
        }

        Debug.Log("加入新任务，allTask长度：" + allTask.Count);
        //防止强制刷新布局导致错位
        LayoutRebuilder.ForceRebuildLayoutImmediate(CreatePos.GetComponent<RectTransform>());
        return list;
    }

    GameObject CreateTaskItem(TaskInfo taskInfo)
    {
        // Each new item becomes the first child of CreatePos. DetectSlide runs after every item,
        // so the scroll lock always matches the current count.
        GameObject testItem = Instantiate(TaskPre, CreatePos);
        testItem.GetComponent<TaskItem>().BindData(taskInfo);
        testItem.transform.SetAsFirstSibling();
        testItem.SetActive(true);
        allTask.Add(testItem);
        DetectSlide();
        return testItem;
    }

    /// <summary>
    /// 刷新表现，不要刷新数据！！！
    /// </summary>
    public void RefreshTask()
    {
        rectTouch.vertical = true;
        // Needs at least one entry in _newTask, because on an empty list the index Count - 1 is -1
        // and throws.
        _newTask[_newTask.Count - 1].GetComponent<CanvasGroup>().alpha = 1;
        Destroy(_newTask[_newTask.Count - 1].GetComponent<CanvasGroup>());
        _newTask.RemoveAt(_newTask.Count - 1);
        // Once the last hidden item is shown, the canvas goes back to sorting order 0 and the
        // raycaster is enabled, whether or not AddNewTask had disabled it.
        if (_newTask.Count == 0)
        {
            Canvas.sortingOrder = 0;
            GR.enabled = true;
        }
        Debug.Log("新任务结束飞行，allTask长度：" + allTask.Count);
        DetectSlide();
        RefreshTaskLayout();
    }
    /// <summary>
    /// 侦测滑动
    /// </summary>
    public void DetectSlide()
    {
        // For example, 3 items keep scrolling locked and 4 items unlock it.
        rectTouch.vertical = allTask.Count > 3;//一屏四个
    }
    public void RemoveCompletedTask(ClientEvent clientEvent = null, object[] args = null)
    {
        CreatePos.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Completed and Rewarded items are destroyed in this first pass and removed from allTask
        // in the second, so the list is not changed while it is being indexed.
        for (int i = 0; i < allTask.Count; i++)
        {
            //状态为已完成
            if (allTask[i] && allTask[i].GetComponent<TaskItem>().DetectTaskCompleted())
            {
                Destroy(allTask[i]);
                _cmpTaskList.Add(allTask[i]);
            }
        }
        for (int i = 0; i < _cmpTaskList.Count; i++)
        {
            if (allTask.Contains(_cmpTaskList[i]))
            {
                allTask.Remove(_cmpTaskList[i]);
            }
        }
        _cmpTaskList.Clear();
        
        Debug.Log("删除完成任务，allTask长度：" + allTask.Count);
        DetectSlide();
        RefreshTaskLayout();
    }

    public void OnBtnDailyTaskClick()
    {
        if (Client.Ins.Guide.IsGuiding)
            return;
        DailyTaskDialog.Show();
    }

    public void EventCompleteFlogSpecial(ClientEvent clientEvent, object[] args)
    {
        // Reads mainTaskInfos by keys 1 to Count, and a missing key gives null, which ?. skips.
        // Tasks with one of the listed TaskParam values are forced to Rewarded and their
        // CreatPiece stat is set to the goal, so RemoveCompletedTask below treats them as done.
        for (int i = 0; i < Client.Ins.Tasks.mainTaskInfos.Count; i++)
        {
            Client.Ins.Tasks.mainTaskInfos.TryGetValue(i + 1, out TaskInfo taskInfo);
            var param = taskInfo?.Data.TaskParam;
            if (param == "800403" || param == "800404" || param == "800405" || param == "800406" || param == "800407" || param == "890400")
            {
                taskInfo.State = TaskState.Rewarded;
                taskInfo.TaskChecker.TaskStat.SetStat(string.Format("CreatPiece_{0}", taskInfo.Data.TaskParam), taskInfo.Goal);
            }
        }

        RemoveCompletedTask();
    }
    public void RefreshTaskLayout()
    {
        // The first pass destroys any item whose task ID already appeared earlier in allTask,
        // keeping the first one. Object.Destroy takes effect only at the end of the frame, so the
        // old clones still exist while CreateAllTask adds the new ones.
        List<int> allTaskDo = new List<int>();
        for (int i = 0; i < allTask.Count; i++)
        {
            if (allTask[i] == null)
                continue;
            if (allTaskDo.Contains(allTask[i].GetComponent<TaskItem>()._taskInfo.Data.ID))
            {
                Destroy(allTask[i]);
            }
            else
            {
                allTaskDo.Add(allTask[i].GetComponent<TaskItem>()._taskInfo.Data.ID);
            }
        }

        if (EffectManager.Ins.sceneType == LoadingScene.HomeScene)
            return;
        //处理杂项
        for (int i = 0; i < CreatePos.childCount; i++)
        {
            if (CreatePos.GetChild(i).name == "TaskItem(Clone)")
            {
                Destroy(CreatePos.GetChild(i).gameObject);
            }
        }
        List<TaskInfo> allDoingTasks = Client.Ins.Tasks.GetAllDoingTask(IsHomeScene);
        allTask.Clear();
        CreateAllTask(allDoingTasks);
    }
}
