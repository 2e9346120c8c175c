/*
 * Shows a build prompt with the build time and either a normal or a fast build button. RefreshInfo
 * shows the prompt, picks the month-card or plain time display, stores the two callbacks, writes
 * the time to all four labels, chooses which button is offered and registers for EventHideTips.
 * Confirm runs the normal callback when a worker is free or guide step 15 is active; otherwise it
 * moves the camera to an item chosen by GetLessTimeItemPos. Fast build runs the second callback,
 * then triggers WorkerOnChangeEvent. Despawn drops the event registration.
 */
using UnityEngine;
using TMPro;
using GameClient;
using System;

namespace Game
{
    public class BuildTips : SingletonTips
    {
        public TextMeshPro text_Time;  // 时间title
        public TextMeshPro text_TimeMonth;  // 时间title
        public TextMeshPro text_TimeFast;  // 时间title
        public TextMeshPro text_TimeFastMonth;  // 时间title
        public Transform FastBuild; // 快速建造
        public Transform NormalBuild; // 普通建造
        public GameObject _imgTimeNoMonth;
        public GameObject _imgTimeMonth;
        public GameObject _imgTimeNoMonthFast;
        public GameObject _imgTimeMonthFast;

        /// <summary>
        /// ClickOnConfirm invokes action, and ClickOnFastBuild invokes action1; both are replaced
        /// on every RefreshInfo.
        /// </summary>
        private Action action;
        private Action action1;
        /// <summary>
        /// The same formatted time goes into all four labels, and SetTimeState decides which of
        /// them is visible.
        /// </summary>
        public void RefreshInfo(long time, Action ac, Action ac1)
        {
            Show();
            SetTimeState();
            action = ac;
            action1 = ac1;
            text_Time.text = SUtility.Kit_NumToTime(time);
            text_TimeMonth.text = SUtility.Kit_NumToTime(time);

            text_TimeFast.text = SUtility.Kit_NumToTime(time);
            text_TimeFastMonth.text = SUtility.Kit_NumToTime(time);
            SetWorkerInfo();
            MergeForestGameModule.EventHideTips?.Register(EventHideTip);
        }

        /// <summary>
        /// Each pair is mutually exclusive: the month-card variant shows when GetMonthBCardIsOpen
        /// is true, and the plain one shows otherwise.
        /// </summary>
        private void SetTimeState()
        {
            _imgTimeMonth.SetActive(Client.Ins.Shop.GetMonthBCardIsOpen());
            _imgTimeNoMonth.SetActive(!Client.Ins.Shop.GetMonthBCardIsOpen());
            text_TimeMonth.gameObject.SetActive(Client.Ins.Shop.GetMonthBCardIsOpen());
            text_Time.gameObject.SetActive(!Client.Ins.Shop.GetMonthBCardIsOpen());

            _imgTimeMonthFast.SetActive(Client.Ins.Shop.GetMonthBCardIsOpen());
            _imgTimeNoMonthFast.SetActive(!Client.Ins.Shop.GetMonthBCardIsOpen());
            text_TimeFastMonth.gameObject.SetActive(Client.Ins.Shop.GetMonthBCardIsOpen());
            text_TimeFast.gameObject.SetActive(!Client.Ins.Shop.GetMonthBCardIsOpen());
        }

        public override void ClickOnConfirm()
        {
            base.ClickOnConfirm();
            // During guide big step 15, the worker check is skipped, so the guided build always
            // runs its callback.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 15) {
                action?.Invoke();
                Despawn();
                return;
            }
            Debug.Log(Client.Ins.Worker.worksQuene.Count);
            if (Client.Ins.Worker.CanUseWorker())
            {
                action?.Invoke();
                Despawn();
            }
            else
            {
                // With no usable worker, the prompt stays open unless there is an item to focus;
                // if GetLessTimeItemPos returns null, nothing happens.
                Item i = Singleton<GameManager>.Ins.GetLessTimeItemPos();
                if (i != null)
                {
                    Singleton<GameManager>.Ins.MoveCameraToTarget(i.transform, i.goods);
                    Despawn();
                }
            }
        }
        public override void ClickOnFastBuild()
        {
            base.ClickOnFastBuild();
            action1?.Invoke();
            Despawn();
            // Listeners of WorkerOnChangeEvent run after the fast-build callback and after the
            // prompt has been despawned.
            WorkerModule.WorkerOnChangeEvent?.Trigger();
        }
        #region 工作人员的管理

        /// <summary>
        /// This needs a parent transform. A parent tagged "Mineral" always gets the normal button.
        /// Otherwise, fast build is offered when the worker queue is empty and IsCanUseFastWork is
        /// true.
        /// </summary>
        private void SetWorkerInfo()
        {
            //如果物资是建造采集点 不能快速采集
            if (transform.parent.tag == "Mineral")
            {
                FastBuild.gameObject.SetActive(false);
                NormalBuild.gameObject.SetActive(true);
                return;
            }
            if (Client.Ins.Worker.worksQuene.Count <= 0 && Client.Ins.Build.IsCanUseFastWork())
            {
                FastBuild.gameObject.SetActive(true);
                NormalBuild.gameObject.SetActive(false);
            }
            else
            {
                FastBuild.gameObject.SetActive(false);
                NormalBuild.gameObject.SetActive(true);
            }
        }


        #endregion


        private void EventHideTip(ClientEvent clientEvent, object[] arguments)
        {
            Despawn();
        }

        /// <summary>
        /// Removing the handler here keeps a later EventHideTips from despawning a reused prompt;
        /// RefreshInfo registers it again.
        /// </summary>
        public override void Despawn()
        {
            base.Despawn();
            MergeForestGameModule.EventHideTips?.Remove(EventHideTip);
        }
    }
}
