/*
 * Shows the reward popup for a finished sub-task. Show queues it through the dialog queue after a
 * configured delay, and OnUIShow fills the icon and reward slots from the task data. The close
 * button stays disabled until the pop-in tween ends. Closing marks the reward received, refreshes
 * island props and saves local data if any slot reports receipt. CloseUI then has the island
 * dialog close the task, advances the dialog queue and fires the story trigger.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using DG.Tweening;
using GameClient;
using NaughtyAttributes;

namespace UI
{
    public class TaskRewardDialog : UIBehaviour
    {
        public Button btnClose;
        public Transform main;
        public Transform root;
        public Transform btnContinue;
        public Image icon;

        [ReorderableList]
        public ItemSubTaskReward[] rewards;

        private int _taskId = -1;

        public static void Show(int taskId)
        {
            Utility.Ins.Delay(() =>
            {
                Client.Ins.DialogQueue.Enqueue(delegate
                {
                    UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/SubTask/TaskRewardDialog" }, taskId);
                }, DialogType.First, "SubTask");

            }, Client.Ins.SubIsland.taskRewardDialogDelay);
        }

        public override void OnUIShow(params object[] args)
        {
            _taskId = (int)args[0];
            SubTaskInfo info = Client.Ins.SubTask.GetTaskInfo(_taskId);

            // An unknown task ID goes straight to CloseUI, so the dialog queue still advances.
            if (info == null)
            {
                CloseUI();
                return;
            }
            // 播放宝箱音效
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.RareBox);

            icon.sprite = Utility.Ins.GetTaskInfoSprite(info.Data.Icon);

            // Slot i shows reward i, and slots beyond the task's reward count are hidden.
            for (int i = 0; i < rewards.Length; i++)
            {
                ItemSubTaskReward item = rewards[i];
                item.gameObject.SetActive(i < info.Data.Rewards.Count);

                if (i < info.Data.Rewards.Count)
                {
                    SubTaskReward reward = info.Data.Rewards[i];
                    item.InitUI(reward);
                }
            }

            btnClose.gameObject.SetActive(true);
            btnClose.enabled = false;
            // Kills any looping pulse left from an earlier showing; OnLoadSuccess restarts it
            // after the pop-in.
            btnContinue.DOKill();

            main.gameObject.SetActive(true);
            Tween tween = DOTween.Sequence().Append(main.DOScale(Vector3.zero, 0)).Append(main.DOScale(Vector3.one, 0.4f));
            tween.onComplete = OnLoadSuccess;
        }
        private void OnLoadSuccess()
        {
            btnClose.enabled = true;

            btnContinue.DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
        public void OnBtnClose()
        {
            bool isGetReward = false;
            // Every slot is checked, and isGetReward becomes true if any slot's Recived() returns
            // true.
            for (int i = 0; i < rewards.Length; i++)
            {
                if (rewards[i].Recived())
                {
                    isGetReward = true;
                }
            }
            Client.Ins.SubTask.RecivedReward(_taskId);
            Client.Ins.SubIsland.RefreshMainPropManager();
            if (isGetReward)
            {
                Client.Ins.SaveLocalGameData(false);
            }
            CloseUI();
        }
        private void CloseUI()
        {
            SingleUiBehaviour<SubisLandMainDialog>.Ins.CloseTask(_taskId);
            Client.Ins.DialogQueue.TryDequeue();
            UIMod<ModMenu>.Ins.Back(true);
            SubStoryModule.TaskFinishTrigger.Trigger(_taskId);
        }

    }
}
