/*
 * Shows completed tasks together with their rewards, grants the rewards and, when closed, advances
 * task, reward and guide state. OnUIShow clears what the previous opening left, resolves the
 * TaskInfo from the ID and mode, builds a task icon plus reward items and starts a staged
 * animation. Rewards of the same item type are merged into one item, and AchieveReward runs after
 * each task's rewards are built. Other code may append to taskInfoList and raise
 * EventAddTaskDoneInDialog, so that AddTaskDone shows those entries as well. CloseOnClick marks
 * the tasks rewarded, plays the collect effects, may request new circular tasks, runs the guide
 * checks and returns control to the dialog queue.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class TaskDoneDialog : SingleUiBehaviour<TaskDoneDialog>
    {
        public System.Action GuideAction;

        public Transform CreateTaskPos;

        public Transform CreateRewardPos;

        public GameObject TaskDonePre;

        /// <summary>
        /// Used as a template. BindData is applied to this component before each Instantiate, so
        /// the clone carries the bound values.
        /// </summary>
        public TaskRewardItem RewardPre;
        
        [Header("动效")]
        public Button MaskBtn;
        public RectTransform npc; //npc
        public RectTransform btnContinue; //继续按钮
        public CanvasGroup reward;  //奖励图标
        public RectTransform title; //标题
        public RectTransform goal; //任务
        public Animation btnContinueAni;
        
        private void OnEnable()
        {
            TaskEvent.EventAddTaskDoneInDialog.Register(AddTaskDone);
        }

        private void OnDisable()
        {
            TaskEvent.EventAddTaskDoneInDialog.Remove(AddTaskDone);
        }

        public static void Show( int _taskID,TaskMode taskMode)
        {
           UIMod<ModTask>.Ins.Overlay(new[] {"UI/MergeForest/TaskDoneDialog"}, _taskID, taskMode);
        }

        /// <summary>
        /// Grows on each show and whenever other code appends to it; it is cleared only in
        /// CloseOnClick.
        /// </summary>
        public List<TaskInfo> taskInfoList = new List<TaskInfo>();
        /// <summary>
        /// Holds the tasks already built in this opening, so AddTaskDone skips them. It is cleared
        /// on each show.
        /// </summary>
        public List<TaskInfo> createList = new List<TaskInfo>();
        public List<TaskRewardItem> rewardItem = new List<TaskRewardItem>();
        private List<GameObject> taskObjList = new List<GameObject>();
        private bool  IsHomeScene;
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Destroys the reward and task objects left from the previous opening; the null checks
            // skip any that are already gone.
            for (int i = 0; i < rewardItem.Count; i++)
            {
                if (rewardItem[i] != null) Destroy(rewardItem[i].gameObject);
            }
            rewardItem.Clear();
            for (int i = 0; i < taskObjList.Count; i++)
            {
                if (taskObjList[i] != null) Destroy(taskObjList[i]);
            }
            taskObjList.Clear();
            createList.Clear();
            IsHomeScene =Singleton<FX.EffectManager>.Ins.sceneType == LoadingScene.HomeScene;
            // Locks the follow camera outside the home scene; OnUIClose unlocks it.
            if (!IsHomeScene)
            {
             Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;  
            }
            // Show passes the task ID first and the TaskMode second, and these casts depend on
            // that order.
            int _taskID = (int) args[0];
            TaskMode taskMode = (TaskMode)args[1];
            TaskInfo taskInfo = GetTaskInfo(_taskID, taskMode);
            taskInfoList.Add(taskInfo);
            // Objects are built before InitAni, which also starts the animation coroutine, and
            // before RecordOpenGuide reads the list.
            InitDoneTask();
            InitAni();
            RecordOpenGuide();
        }

        /// <summary>
        /// Runs over every reward item shown so far; each grants only what it has not granted yet,
        /// then saves.
        /// </summary>
        private void AchieveReward()
        {
            for (int i = 0; i < rewardItem.Count; i++)
            {
                rewardItem[i].InitAddReward();
            }
            Client.Ins.SaveLocalGameData();
        }

        /// <summary>
        /// Plays each reward item's collect effect and then saves local game data.
        /// </summary>
        private void RecivedReward()
        {
            for (int i = 0; i < rewardItem.Count; i++)
            {
                rewardItem[i].EffectCollect();
            }
            Client.Ins.SaveLocalGameData();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            // Outside the home scene the camera is unlocked, unless a guide is running.
            if (!IsHomeScene && !Client.Ins.Guide.IsGuiding)
            {
                Singleton<Game.SmoothFollow>.Ins.IsCanMove = true; 
            }
           
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
            
        }

        private TaskInfo GetTaskInfo(int _taskID, TaskMode taskMode)
        {
            // For task ID 412, one new home circular task is requested before the lookup.
            if (_taskID == 412)
            {
                Client.Ins.Tasks.GetHomeCircularTask(1);
            }
            TaskInfo taskInfo = null;
            // Main and decorate tasks come from the same lookup. Both circular modes raise the
            // destroy-show event and disable the task right away. Any other mode leaves taskInfo
            // null.
            if (taskMode == TaskMode.MainTask || taskMode == TaskMode.Decorate)
            {
                taskInfo = Client.Ins.Tasks.GetTaskInfo(_taskID);
            }
            else if (taskMode == TaskMode.CircularTask)
            {
               
                taskInfo = Client.Ins.Tasks.GetCircularTaskInfo(_taskID);
                TaskEvent.EventOnMainDestoryCircularTaskShow.Trigger();
                taskInfo.Disable();
            }
            else if (taskMode == TaskMode.HomeCircularTask)
            {
                Debug.LogError("taskInfo"+_taskID);
                taskInfo = Client.Ins.Tasks.GetHomeCircularTaskInfo(_taskID);
                TaskEvent.EventOnMainDestoryCircularTaskShow.Trigger();
                taskInfo.Disable();
            }

            return taskInfo;
        }

        /// <summary>
        /// Completing task 9 turns on daily tasks: it sets the flag, shows the main dialog's button
        /// and initialises the panel. Completing task 10 activates Guide3.
        /// </summary>
        void RecordOpenGuide()
        {
            for (int i = 0; i < taskInfoList.Count; i++)
            {
                if (taskInfoList[i].Data.ID == 9)
                {
                    Client.Ins.Tasks.OpenDailyTask = true;
                    SingleUiBehaviour<MainDialog>.Ins.ShowDailyTaskBtn();
                    Client.Ins.Tasks.mainTask.InitDailyTask();
                }

                if (taskInfoList[i].Data.ID == 10)
                {
                    Client.Ins.Guide.Guide3.IsActive = true;
                }
            }
        }

        /// <summary>
        /// Fetches the live TaskInfo again by mode and ID and calls RewardedUIDone on its checker.
        /// Decorate tasks get no call here.
        /// </summary>
        void CheckNewTask()
        {
            for (int i = 0; i < taskInfoList.Count; i++)
            {  if (taskInfoList[i].Data.TaskMode == TaskMode.MainTask)
                {
                         Client.Ins.Tasks.GetTaskInfo( taskInfoList[i].Data.ID).TaskChecker.RewardedUIDone();
                }
                else if (taskInfoList[i].Data.TaskMode == TaskMode.CircularTask)
                {
                    Client.Ins.Tasks.GetCircularTaskInfo(taskInfoList[i].Data.ID).TaskChecker.RewardedUIDone();
                }
                else if (taskInfoList[i].Data.TaskMode == TaskMode.HomeCircularTask)
                {
                    Client.Ins.Tasks.GetHomeCircularTaskInfo(taskInfoList[i].Data.ID).TaskChecker.RewardedUIDone();
                }
            }
        }

        void CheckCircularTask()
        {
            // Needs at least 6 unlocked fog areas. With 0 to 2 tasks in progress, 2 circular tasks
            // are requested; with 3 or 4, one is requested; with 5 or more, none.
            if (Client.Ins.MergeForest.allUnlockFogArea.Count < 6)
                return;
            if (Client.Ins.Tasks.CurrentDoingTaskCount < 3)
            {
                Client.Ins.Tasks.GetCircularTask(2);
            }
            else if (Client.Ins.Tasks.CurrentDoingTaskCount < 5)
            {
                Client.Ins.Tasks.GetCircularTask(1);
            }
        }

        public void DisableCircularTask()
        {
            for (int i = 0; i < taskInfoList.Count; i++)
            {
                if (taskInfoList[i].Data.TaskMode == TaskMode.CircularTask)
                {
                    taskInfoList[i].Disable();
                }
            }
        }
        public void InitAni()
        {
            // Starts the NPC one full height below its resting spot, so the tween to Y = 0 slides
            // it up into view.
            npc.anchoredPosition = new Vector2(0, -npc.rect.size.y);
            btnContinue.localScale = Vector3.zero;
            reward.alpha = 0;
            title.localScale = Vector3.zero;
            goal.localScale = Vector3.zero;
            StartCoroutine(Ani());
        }

        /// <summary>
        /// Timeline: the NPC slides in over 0.2 s. At 0.15 s the title and goal pop to 1.2 and
        /// settle to 1. At 0.45 s the reward fades in over 0.3 s. At 0.7 s the button animation
        /// starts and MaskBtn is enabled, so a close tap only works from then on.
        /// </summary>
        IEnumerator Ani()
        {
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.RareBox);
            npc.DOAnchorPosY(0,0.2f);
            yield return new WaitForSeconds(0.15f);

            title.DOScale(1.2f, 0.2f).OnComplete(() => { title.DOScale(1, 0.2f); });
            goal.DOScale(1.2f, 0.2f).OnComplete(() => { goal.DOScale(1, 0.2f); });
            yield return new WaitForSeconds(0.3f);
            reward.DOFade(1, 0.3f);
            yield return new WaitForSeconds(0.25f);
            
            btnContinueAni.Play();
            MaskBtn.enabled = true;
        }

        /// <summary>
        /// Order matters: tasks are marked rewarded and their effects played before new circular
        /// tasks are requested and before the list is cleared.
        /// </summary>
        public void CloseOnClick()
        {
            CheckNewTask();
            RecivedReward();
            CheckCircularTask();
            // IDs are copied out because taskInfoList is cleared before CheckGuide runs.
            List<int> CurrentTaskDoneId = new List<int>();
            
            for (int i = 0; i < taskInfoList.Count; i++)
            {
                CurrentTaskDoneId.Add(taskInfoList[i].Data.ID);
                if (taskInfoList[i].Data.TaskMode ==  TaskMode.HomeCircularTask)
                {
                    // One new home circular task is requested for each completed home circular
                    // task.
                    Client.Ins.Tasks.GetHomeCircularTask(1);
                }
            }

            taskInfoList.Clear();
            CheckGuide(CurrentTaskDoneId);
            // The dialog is closed first. Then, while a guide runs, the queue is only flagged;
            // otherwise the next dialog is dequeued.
            UIMod<ModTask>.Ins.Back(true);
            if (Client.Ins.Guide.IsGuiding)
            {
                Client.Ins.DialogQueue.gudieTask=true;   
            }
            else
            {
                Client.Ins.DialogQueue.TryDequeue();   
            }
          
        }
        private void CheckGuide(List<int> CurrentTaskDoneId)
        {
            for (int i = 0; i < CurrentTaskDoneId.Count; i++)
            {
                Client.Ins.Guide.CheckGuidByTask(CurrentTaskDoneId[i]);
            }
        }
        #region 动效
        /// <summary>
        /// Builds a task icon and its rewards for every entry currently in the list.
        /// </summary>
        public void InitDoneTask()
        {
            for (int i = 0; i < taskInfoList.Count; i++)
            {
                CreateDoneTask(taskInfoList[i]);
                CreateReward(taskInfoList[i]);
            }
        }

        public void CreateDoneTask(TaskInfo taskInfo)
        {
            GameObject taskObj = Instantiate(TaskDonePre, CreateTaskPos);
            var image = taskObj.transform.GetChild(0).GetComponent<Image>();
            image.sprite = Utility.Ins.GetTaskInfoSprite(taskInfo.Data.Icon);
            image.preserveAspect = true;
            image.enabled = true;
            taskObj.SetActive(true);
            taskObjList.Add(taskObj);
            createList.Add(taskInfo);
            if (taskInfo.Data.TaskMode==TaskMode.MainTask)
            {
                StatEvent.Main_Task_Finish.Trigger("task_finish_id",taskInfo.Data.ID);
            }
        }

        public void CreateReward(TaskInfo taskInfo)
        {
            // Reward entries for this task; each one either becomes a new item or is merged into
            // an existing one.
            List<RewardItemInfo>infos= taskInfo.GetTaskInfo();
            for (int i = 0; i < infos.Count; i++)
            {
                // True means no shown item has this ItemType yet, so a new item is created.
                if (DetectSameType(infos[i]))
                {
                    RewardPre.BindData(Utility.Ins.GetTaskSpriteByName(infos[i].Data.ID.ToString()),infos[i].Data.ItemType, (int) infos[i].Amount);
                    GameObject obj=  Instantiate(RewardPre.gameObject, CreateRewardPos);
                    obj.SetActive(true);
                    rewardItem.Add(obj.GetComponent<TaskRewardItem>());
                }
            }

            // Runs after every task's rewards are built; per its summary, it grants only what each
            // item has not yet granted.
            AchieveReward();
        }

        /// <summary>
        /// Has a side effect: when an existing item has the same ItemType, it calls
        /// ChangeSameAmount on the first match with the new amount and returns false. For example,
        /// a shown item of some type plus a new reward of 30 of that type calls
        /// ChangeSameAmount(30).
        /// </summary>
        bool DetectSameType(RewardItemInfo reward)
        {
            for (int i = 0; i < rewardItem.Count; i++)
            {
                if (rewardItem[i].ItemType == reward.Data.ItemType)
                {
                    rewardItem[i].ChangeSameAmount((int)reward.Amount);
                    return false;
                }
            }

            return true;
        }
        #endregion
        
        /// <summary>
        /// Has the ClientEvent handler signature. It builds icons and rewards only for entries not
        /// yet in createList.
        /// </summary>
        private void AddTaskDone(ClientEvent clientEvent=null, object[] args=null)
        {
            for (int i = 0; i < taskInfoList.Count; i++)
            {
                if (createList.Contains(taskInfoList[i])) continue;
                CreateDoneTask(taskInfoList[i]);
                CreateReward(taskInfoList[i]);
            }
        }
    }
}
