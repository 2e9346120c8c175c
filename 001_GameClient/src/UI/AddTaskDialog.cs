/*
 * Shows a popup announcing a newly added sub-island task, then flies its goal icon to the task
 * button on SubisLandMainDialog. Show only enqueues the opening on the client dialog queue, so the
 * popup appears when the queue reaches it. OnUIShow fills and animates the popup, OnBtnClose
 * starts the fly-out, and CloseUI finishes the sequence. CloseUI tells the main dialog the task is
 * open, releases the queue, goes back and fires SubGuideModule.OnAddTask.
 * Client.Ins.SubGuide.taskIconIsFlying is true between the start of the fly-out and CloseUI.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameClient;
using XUI;

namespace UI
{
    public class AddTaskDialog : XUI.UIBehaviour
    {
        public Text title;
        public Image icon;
        public Transform Root;
        public Transform Main;
        public Transform BtnContinue;

        public Transform Goal;
        public Button btnClose;

        /// <summary>
        /// Task id taken from the overlay's first argument; it stays -1 until OnUIShow runs.
        /// </summary>
        private int _taskId = -1;

        public static void Show(int taskId)
        {
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                // args[0] in OnUIShow is this taskId, so the value passed here must stay an int.
                UIMod<ModMenu>.Ins.Overlay(new[] { "UI/SubTask/AddTaskDialog" }, taskId);
            }, DialogType.First, "SubTask");
        }

        public override void OnUIShow(params object[] args)
        {
            _taskId = (int)args[0];
            var info = Client.Ins.SubTask.GetTaskInfo(_taskId);
            // With no task info the popup closes at once through CloseUI, which still notifies the
            // main dialog and releases the dialog queue.
            if (info == null)
            {
                CloseUI();
                return;
            }

            //勿改
            title.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByIDAll(info.Data.Title, "SubMap_Task_"));
            icon.sprite = Utility.Ins.GetTaskInfoSprite(info.Data.Icon);
            Goal.gameObject.SetActive(true);
            btnClose.gameObject.SetActive(true);

            Root.gameObject.SetActive(true);

            Goal.localPosition = Vector3.zero;
            // Kills any pulse left on the continue button from an earlier showing before
            // OnLoadSuccess starts a new one.
            BtnContinue.DOKill();
            // Close stays disabled until the pop-in ends: Main snaps to scale 0, grows to 1.2 in
            // 0.4 s, then settles to 1 in 0.1 s.
            btnClose.enabled = false;
            var seq = DOTween.Sequence();
            seq.Append(Goal.DOScale(1, 0))
                .Append(Main.DOScale(0, 0))
                .Append(Main.DOScale(1.2f, 0.4f))
                .Append(Main.DOScale(1, 0.1f));
            seq.onComplete = () =>
                {
                    OnLoadSuccess();
                };
        }

        void OnLoadSuccess()
        {
            btnClose.enabled = true;
            BtnContinue.DOScale(1.2f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }

        public void OnBtnClose()
        {
            btnClose.gameObject.SetActive(false);
            Root.gameObject.SetActive(false);
            CloseUIFly();
        }

        void CloseUIFly()
        {
            Client.Ins.SubGuide.taskIconIsFlying = true;
            Goal.DOScale(0.6f, 0.2f);
            Singleton<FX.EffectManager>.Ins.DOBackForward(
                Goal, SingleUiBehaviour<SubisLandMainDialog>.Ins.itemTask.transform,
            () =>
            {
                Goal.gameObject.SetActive(false);
                CloseUI();
            }, 0.3f, 0.75f);
        }

        void CloseUI()
        {
            SingleUiBehaviour<SubisLandMainDialog>.Ins.OpenedTask(_taskId);
            Client.Ins.DialogQueue.TryDequeue();
            UIMod<ModMenu>.Ins.Back();
            SubGuideModule.OnAddTask.Trigger(_taskId);
            Client.Ins.SubGuide.taskIconIsFlying = false;
        }

    }
}
