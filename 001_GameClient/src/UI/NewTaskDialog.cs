/*
 * Shows one or more newly received tasks as icons, then flies each icon to a position supplied by
 * the main task panel and closes once the last flight lands. OnUIShow adds the passed task to
 * taskInfoList, builds an item for it and plays a pop-in coroutine. Other code may append to the
 * public list and raise EventAddTaskInDialog, so that AddNewTask builds the extra items. A tap
 * routes through CloseOnClick, ReadyFly, Flying and EndFly. The last EndFly clears the lists, runs
 * guide checks and hands control back to the dialog queue.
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
    /// <summary>
    /// Singleton dialog; its list and index state persists between openings of the same instance.
    /// </summary>
    public class NewTaskDialog : SingleUiBehaviour<NewTaskDialog>
    {
        /// <summary>
        /// Invoked once after every item has finished flying and then set to null, so one
        /// assignment fires at most once.
        /// </summary>
        public System.Action GuideAction;
        public GameObject NewTaskItemPre;
        public Button Mask;
        public LayoutGroup Content;
        public ContentSizeFitter Fitter;
        public GameObject Light;
        
        [Header("动效")]
        public RectTransform title; //标题
        public RectTransform lightTran;
        public RectTransform btnContinue;
        public Animation btnContinueAni;
        
        private void OnEnable()
        {
            TaskEvent.EventAddTaskInDialog.Register(AddNewTask);
        }

        private void OnDisable()
        {
            TaskEvent.EventAddTaskInDialog.Remove(AddNewTask);
        }

        public static void Show(TaskInfo taskInfo)
        {
            UIMod<ModTask>.Ins.Overlay(new[] {"UI/MergeForest/NewTaskDialog"}, taskInfo);
        }

        /// <summary>
        /// Cleared only when the final flight ends, so entries added while the dialog is open are
        /// flown together with the first one.
        /// </summary>
        public List<TaskInfo> taskInfoList = new List<TaskInfo>();
        /// <summary>
        /// Records which entries already have an item, so AddNewTask never builds a second item for
        /// the same TaskInfo.
        /// </summary>
        private List<TaskInfo> _createdTask = new List<TaskInfo>();
        /// <summary>
        /// Kept in creation order; Flying pairs entry i with flyPos[i].
        /// </summary>
        private List<GameObject> _createdObj = new List<GameObject>();
        private List<Transform> flyPos = new List<Transform>();
        /// <summary>
        /// Cached on show so that close makes the same scene decision as show did.
        /// </summary>
        private bool IsHomeScene;
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            IsHomeScene =Singleton<FX.EffectManager>.Ins.sceneType == LoadingScene.HomeScene;
            // Outside the home scene the follow camera is locked while the dialog is open;
            // OnUIClose unlocks it.
            if (!IsHomeScene && Singleton<Game.SmoothFollow>.Ins)
            {
              Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;  
            }
          
            // args[0] must be a TaskInfo; Show passes it in that position.
            TaskInfo taskInfo = (TaskInfo)args[0];
            taskInfoList.Add(taskInfo);
            // Items are built first, then InitAni zeroes every scale, including Content, before
            // Ani grows them back. Reordering these calls would make items pop in at full size.
            InitNewTask();
            InitAni();
            StartCoroutine(Ani());
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            flyPos.Clear();
            // While a guide runs the camera stays locked, leaving the guide in control of it.
            if (!IsHomeScene &&!Client.Ins.Guide.IsGuiding && Singleton<Game.SmoothFollow>.Ins)
            {
                Singleton<Game.SmoothFollow>.Ins.IsCanMove = true; 
            }
            // RemoveAll drops every handler registered on the event, not only this dialog's.
            EventShowNewTaskAfterTalk.RemoveAll();
        }

        public static readonly ClientEvent EventShowNewTaskAfterTalk = new ClientEvent();
        /// <summary>
        /// Has the ClientEvent handler signature. It re-enables raycasting on the dialog and
        /// replays the pop-in.
        /// </summary>
        public void ShowNewTaskAfterTalk(ClientEvent clientEvent, object[] args)
        {
            gameObject.GetComponent<GraphicRaycaster>().enabled = true;
            StartCoroutine(Ani());
        }

        public void InitAni()
        {
            title.localScale = Vector3.zero;
            lightTran.localScale = Vector3.zero;
            btnContinue.localScale = Vector3.zero;
            Content.gameObject.transform.localScale =Vector3.zero;
        }

        /// <summary>
        /// Timeline: title grows to 1.2 over 0.2 s and settles to 1 over 0.2 s, and the light grows
        /// alongside it. At 0.2 s the sound plays and Content pops the same way. At 0.6 s the
        /// button animation starts and Mask is enabled, so a close tap only works from then on.
        /// </summary>
        IEnumerator Ani()
        {
            title.DOScale(1.2f, 0.2f).OnComplete(() => { title.DOScale(1, 0.2f); });
            
            lightTran.DOScale(1, 0.2f);
            yield return new WaitForSeconds(0.2f);
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.NewTask);
            Content.transform.DOScale(1.2f, 0.2f).OnComplete(() => { Content.transform.DOScale(1, 0.2f); });

            yield return new WaitForSeconds(0.4f);
            btnContinueAni.Play();
            Mask.enabled = true;
        }

        private void InitNewTask()
        {
            RefreshList();
        }

        private void CreateTaskItem(int i)
        {
           GameObject obj=  Instantiate(NewTaskItemPre, Content.transform);
           // The item shows the task's icon sprite and its progress string.
           obj.GetComponent<NewTaskItem>().BindData(Utility.Ins.GetTaskInfoSprite(taskInfoList[i].Icon), taskInfoList[i].ProgressStr);
           obj.SetActive(true);
           _createdObj.Add(obj);
           // Only main tasks report a start statistic, once per item built.
           if (taskInfoList[i].Data.TaskMode==TaskMode.MainTask)
           {
               StatEvent.Main_Task_Start.Trigger("task_start_id",taskInfoList[i].Data.ID);
           }
        }
        private void RefreshList()
        {
            // Builds an item for every entry currently in the list and marks each entry as
            // created.
            for (int i = 0; i < taskInfoList.Count; i++)
            {
                CreateTaskItem(i);
                _createdTask.Add(taskInfoList[i]);
            }
        }

        private void AddNewTask(ClientEvent clientEvent=null, object[] args=null)
        {
            for (int i = 0; i < taskInfoList.Count; i++)
            {
                if (_createdTask.Contains(taskInfoList[i])) continue;
                CreateTaskItem(i);
                // The new-task sound plays once per item added, so three late tasks play it three
                // times.
                Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.NewTask);
                _createdTask.Add(taskInfoList[i]);
            }
        }

        public void CloseOnClick()
        {
            // Disabling Mask first stops a second tap from starting a second flight.
            Mask.enabled = false;
            ReadyFly();
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
        }

        #region 动效

        void ReadyFly()
        {
            btnContinue.gameObject.SetActive(false);
            // With the layout group and size fitter off, the items can be tweened freely without
            // the layout snapping them back into place.
            Content.enabled = false;
            Fitter.enabled = false;
            Light.SetActive(false);
            title.DOScale(1.2f, 0.1f).OnComplete(() => { title.DOScale(0, 0.2f); });
            lightTran.DOScale(1.2f, 0.1f).OnComplete(() => { lightTran.DOScale(0, 0.2f); });
            // Targets come from the main task panel. This list must hold at least as many entries
            // as _createdObj, because Flying indexes both lists in parallel.
            flyPos = Client.Ins.Tasks.mainTask.AddNewTask(taskInfoList, true);
            // The 0.1 s delay matches the first stage of the title and light shrink.
            Utility.Ins.Delay(() =>
            {
                Flying();
            }, 0.1f);
        }

        void Flying()
        {
            for (int i = 0; i < _createdObj.Count; i++)
            {
                // Each icon shrinks to 0.6 over 1 s while it travels.
                _createdObj[i].transform.DOScale(0.6f, 1);
              // Every finished flight calls EndFly, so it runs once per created object.
              Singleton<FX.EffectManager>.Ins.DOBackForward(_createdObj[i].transform, flyPos[i],
                    () => { EndFly(); });
            }
        }

       /// <summary>
       /// Counts finished flights. EndFly hides objects in index order, whichever flight actually
       /// finished.
       /// </summary>
       private int _completedIndex = 0;
        void EndFly()
        {
            _createdObj[_completedIndex].SetActive(false);
            Client.Ins.Tasks.mainTask.RefreshTask();
            _completedIndex++;
            // Teardown happens on the last completion; with 3 items, the third EndFly call brings
            // the counter to 3.
            if (_completedIndex==_createdObj.Count)
            {
                UIMod<ModTask>.Ins.Back(true);  
                // Runs before taskInfoList is cleared, because GoingGuiding reads the list to look
                // for task 17.
                GoingGuiding();    
                taskInfoList.Clear();
                _createdTask.Clear();
                GuideAction?.Invoke();
                GuideAction = null;
                // While a guide runs the queue is only flagged; otherwise the next queued dialog
                // is dequeued straight away.
                if (Client.Ins.Guide.IsGuiding)
                {
                    Client.Ins.DialogQueue.gudieTask=true; 
                }
                else
                {
                    Client.Ins.DialogQueue.TryDequeue();    
                }
             
            }
        }
        #endregion
        void GoingGuiding()//发布完任务出现什么动效
        {
            GuideModule guide = Client.Ins.Guide;
            if (guide.IsGuiding&&guide.NowGuidingBigStep==0)
            {
                // A small step of 1 or more is used as it is, and anything lower becomes 0. For
                // example, step 23 triggers Guide1.CheckGuide, while step 0 or -1 matches no case.
                switch ((guide.NowGuidingSmallStep(0) - 1)>= 0 ? guide.NowGuidingSmallStep(0): 0)
                {
                    case 16: guide.Guide1.CheckGuide(); break;
                    case 23: guide.Guide1.CheckGuide(); break;
                    case 30: guide.Guide1.CheckGuide(); break;
                }    
            }
            for (int i = 0; i < taskInfoList.Count; i++)
            {
                // Each entry with ID 17 queues a guide step chosen by the state of terrain
                // building 1. Any state other than Lock or Unlock queues nothing.
                if (taskInfoList[i].Data.ID == 17)
                {
                    switch (Client.Ins.TerrainBuilding.GetTerrainBuildingInfo(1).BuildingState)
                    {
                        case TerrainBuildingState.Lock:
                            Client.Ins.DialogQueue.Enqueue(() =>
                            {
                                Client.Ins.Guide.JudgeIsGuiding(11);
                            }, DialogType.Guide);
                            break;
                        case TerrainBuildingState.Unlock:
                            Client.Ins.DialogQueue.Enqueue(() =>
                            {
                                Client.Ins.Guide.JudgeIsGuiding(12);
                            }, DialogType.Guide);
                            break;
                    }
                }
            }
        }
    }
}
