/*
 * Drives the sub-island main screen: level, props, VIP, avatar, bag badge, merchant button and the
 * side-task list. It also slides its panels off and back on, and provides a scroll view that
 * reports drag phases. OnUIShow refreshes everything, subscribes to task, prop and VIP events that
 * OnUIClose removes, then shows reward dialogs for tasks already ended. Two id lists follow tasks
 * between dialogs. _waitTask keeps a newly opened task off the list until its AddTaskDialog closes
 * and calls OpenedTask. _offTask gives each ended task one TaskRewardDialog until CloseTask. On
 * resume the client dialog queue advances, either at once or after the panels slide back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using  NaughtyAttributes;
using XPlugin.Data.Json;
using GameClient;
using OSA;
using XUI;


namespace UI
{
    public class SubisLandMainDialog : SingleUiBehaviour<SubisLandMainDialog>
    {
        public Transform Top;
        public Transform Left;
        public Transform Right;
        public Transform Bottom;
        /// <summary>
        /// Set by Show from the Cover call; because it is static it holds the last group opened.
        /// </summary>
        public static UIGroup SubMainDialogGroup;

        [Header("等级")] public Text text_Experience;
        public Image Img_Experience;
        public Text text_Level;
        
        [Header("金币")]
        public Transform coins;
        public Transform CoinEndPos;
        public GameObject Coin_Add;
        public Text text_Coin;

        [Header("钻石")]
        public Transform Dimonds;
        public Transform DimondEndPos;
        public GameObject Dimond_Add;
        public Text text_Diamond;

        [Header("体力")]
        public Transform energy;
        public Transform EnergyEndPos;
        public GameObject Energy_Add;
        
        [Header("经验")]
        public Transform Experience;
        public Transform ExperienceEndPos;
        
        [Header("道具")]
        public Transform[] SubMainPropMgr;
        public PropItem[] PropItems;

        [Header("背包")] 
        public Transform bag;
        public Image bagBg;
        public Image newIcon;
        
        [Header("任务")] 
        public GameObject taskView;
        public SimpleScroller taskScroll;
        public SubItemTaskUI itemTask;
        public GameObject RaycastMask;

        [Header("VIP")] 
        public Transform VIPStar;
        public Text VIPLabel;
        
        [Header("头像")] 
        public Image ImgAvatar;
        public Image ImgAvatarFrame;
        public GameObject ImgAvatarRed;

        [Header("关卡选择")] 
        public RectTransform ChooseLevelBtn;
        
        /// <summary>
        /// Set true by RefreshExShopTime once the exchange shop end time has passed; this class
        /// never sets it back to false.
        /// </summary>
        public bool ExShopTimeEnd = false;
        public Arrow arrow;
        /// <summary>
        /// Id of the prop the arrow currently points at, or null when no arrow is shown.
        /// </summary>
        public int? arrowPropId;

        public GameObject merchantBtn;

        /// <summary>
        /// Ids announced by the task-open event whose AddTaskDialog has not closed yet;
        /// RefreshTaskUI leaves them out.
        /// </summary>
        private List<int> _waitTask = new List<int>();
        /// <summary>
        /// Ids of ended tasks that already had a TaskRewardDialog, so repeated end events show no
        /// second dialog.
        /// </summary>
        private List<int> _offTask = new List<int>();

        /// <summary>
        /// True while OnMoveHideUI has the panels slid off screen.
        /// </summary>
        private bool _moveHide = false;
        
        /// <summary>
        /// Reads the bag's dictionary on each access, so it reflects the bag's current contents.
        /// </summary>
        private Dictionary<int, SubBagInfo> _itemList
        {
            get
            {
                return Client.Ins.SubBag.itemList;
            }
        }
        
        
        public static void Show()
        {
            SubMainDialogGroup = UIMod<ModMenu>.Ins.Cover(new[] { "UI/SubisLand/SubisLandMainDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Client.Ins.SetInitedValue(false);
            Singleton<FX.EffectManager>.Ins.GetSubisLandSceneTrans();
            InitAllDatas();
            RefreshTaskUI();
            RefreshVIP();
            RefreshAvatar();
            RegisterEvent();
            // Replaces the list with the module's ended tasks; CheckTaskUI then shows a reward
            // dialog for each one that still has task info.
            _offTask = Client.Ins.SubTask.GetOffTasks();
            CheckTaskUI();
        }

        public void TouchEnable(bool enable)
        {
            // Touch is blocked by turning on the raycast mask, so passing false shows it.
            RaycastMask.SetActive(!enable);
        }
        void InitAllDatas()
        {
            RefreshExperience();
            RefreshSubMainPropManager();
            RefreshExShopTime();
            RefreshMerchantBtn();
        }
        
        void RefreshMerchantBtn()
        {
            // The merchant button appears only after stage 1 has been passed.
            merchantBtn.SetActive(Client.Ins.SubIsland.GetStageHasPassed(1));
        }

        public override void OnUIResume(bool fromCover)
        {
            // Coming back with the panels hidden, OnMoveShowUI slides them in and dequeues once
            // the slide ends; otherwise the queue advances at once.
            if (_moveHide)
            {
                OnMoveShowUI();
            }
            else
            {
                Client.Ins.DialogQueue.TryDequeue();
            }
            RefreshAvatar();
        }
        
        void CheckTaskUI()
        {
            foreach (int id in _offTask)
            {
                if (Client.Ins.SubTask.GetTaskInfo(id) != null)
                {
                    TaskRewardDialog.Show(id);
                }
            }
        }

        public void FreshBagRedHot()
        {
            bool hot = false;
            // Any item flagged redHot shows the new badge; an empty bag leaves the badge hidden.
            foreach (var item in _itemList.Values)
            {
                if (item.redHot)
                {
                    hot = true;
                    break;
                }
            }
            newIcon.gameObject.SetActive(hot);
        }

        void RefreshExperience()
        {
            text_Experience.text = $"{Client.Ins.Experience.CurrentLevelReceivedExp()}/{Client.Ins.Experience.NowLevelNeedExp()}";
            text_Level.text = Client.Ins.Experience.NowLevel.ToString();
            Img_Experience.fillAmount = Client.Ins.Experience.CurrentLevelReceivedExp() /
                                            Client.Ins.Experience.NowLevelNeedExp();
        }

        void RefreshExShopTime()
        {
            // Converts the end timestamp to a DateTime and compares it with local now; zero or
            // fewer seconds left counts as ended.
            if ((SUtility.Stamp_StampToTime(Client.Ins.SubPlayer.ExShopUpdataEndTime) - DateTime.Now).TotalSeconds <=
                0)
            {
                Client.Ins.SubPlayer.ExShopUpdataTime = 0;
                var endTime = SUtility.Stamp_StampToTime(Client.Ins.SubPlayer.ExShopUpdataEndTime);
                ExShopTimeEnd = true;
            }
        }

        /// <summary>
        ///  跳转到设置
        /// </summary>
        public void GoToSettings()
        {
            SettingDialog.Show();
        }

        public void GoToMapChoose()
        {
            Debug.Log("地图选择");
            ChooseLevelsDialog.Show();
        }
        
        public void GoToBag()
        {
            Debug.Log("背包");
            PackageDialog.Show();
        }

        

        public void GoToMainLand()
        {
            Client.Ins.SubIsland.LeaveSubIsland1();
        }

        
        void RefreshVIP()
        {
            VIPLabel.text = "VIP" + Client.Ins.Player.Me.VipLevel.Level;
            // The star shows only for a VIP level above 0; the label always reads VIP plus the
            // level, for example VIP0.
            VIPStar.gameObject.SetActive(Client.Ins.Player.Me.VipLevel.Level > 0);
        }
        
        public void RefreshAvatar()
        {
            RefreshAvatarRed();
            // When the player has no avatar data at all, it is refreshed before the avatar and
            // frame images load.
            if (Client.Ins.Player.CheckAllAvatarIsNull())
            {
                Client.Ins.Player.RefreshAvatar();
            }

            Client.Ins.Player.LoadAvatar(ImgAvatar, Client.Ins.Player.Me.Avatar);
            Client.Ins.Player.LoadAvatar(ImgAvatarFrame, Client.Ins.Player.Me.AvatarFrame);
            ImgAvatarFrame.SetNativeSize();

        }

        public void RefreshAvatarRed()
        {
            // The red dot shows when the avatar red mark is set or the daily VIP experience has
            // not been collected.
            ImgAvatarRed.SetActive(Client.Ins.Player.AvatarMainRedMark || !Client.Ins.VIP.hasGotDailyExp);
        }

        public void OnClickAvatar()
        {
            UserOwnerInfoDialog.Show();
        }

        public void RefreshSubMainPropManager()
        {
            // Each prop slot reloads its data first and then its drag state.
            for (int i = 0; i < PropItems.Length; i++)
            {
                PropItems[i].SetData();
                PropItems[i].RefreshUIDrag();
            }
        }

        public void ShowArrow(Vector2 from, Vector2 to)
        {
            arrow.PlayAni(from, to);
        }

        public void ShowArrow(int itemId)
        {
            // Scans prop slots 0 to 4; a missing slot yields a null prop and is skipped, and the
            // first match wins. For an item in slot 2 at anchored x 150, the arrow runs from (150,
            // 80) to (150, 0).
            for (int i = 0; i < 5; i++)
            {
                Client.Ins.SubIsland.CurPropList.TryGetValue(i, out var prop);

                if (prop != null && itemId == prop.Data.Id)
                {
                    var srcPos = PropItems[i].transform.GetComponent<RectTransform>().anchoredPosition;
                    var from = new Vector2(srcPos.x, 80);
                    var to = new Vector2(srcPos.x, 0);
                    ShowArrow(from, to);
                    arrowPropId = prop.Data.Id;
                    // HideArrow runs after 30 seconds; a second ShowArrow schedules another call
                    // without cancelling the first.
                    Invoke(nameof(HideArrow), 30);
                    return;
                }
            }
            // Reached only when no slot holds the requested item.
            Debug.LogError("没找到id为" + itemId + "的道具");
        }

        public void HideArrow()
        {
            arrowPropId = null;
            arrow.StopAni();
        }
        
        public override void OnUIClose()
        {
            base.OnUIClose();
            // Removes the same handlers that RegisterEvent added, so the two lists must be kept
            // matched.
            RemoveEvent();
        }
        
        private void RegisterEvent()
        {
            // All three task events go to OnEvent, which tells them apart by comparing the event
            // object.
            SubTaskModule.EventViceTaskOpen.Register(OnEvent);
            SubTaskModule.EventViceTaskEnd.Register(OnEvent);
            SubTaskModule.EventViceTaskFinish.Register(OnEvent);
            SubIslandModule.RefreshPropManager.Register(RefreshPropManager);
            // The VIP event may be null; the null-conditional then skips it here and in
            // RemoveEvent.
            VIPModule.EventOnVIPLevelChange?.Register(OnVipLevelUp);
        }

        private void RemoveEvent()
        {
            SubTaskModule.EventViceTaskOpen.Remove(OnEvent);
            SubTaskModule.EventViceTaskEnd.Remove(OnEvent);
            SubTaskModule.EventViceTaskFinish.Remove(OnEvent);
            SubIslandModule.RefreshPropManager.Remove(RefreshPropManager);
            VIPModule.EventOnVIPLevelChange?.Remove(OnVipLevelUp);
        }
        
        private void OnVipLevelUp(ClientEvent e, params object[] args)
        {
            RefreshVIP();
        }
        
        public void OnEvent(ClientEvent eve, params System.Object[] args)
        {
            if (eve == SubTaskModule.EventViceTaskOpen)
            {
                // args[0] is the task id; a repeated open event for an id that is already waiting
                // shows no second AddTaskDialog.
                int id = (int) args[0];
                if (!_waitTask.Contains(id))
                {
                    _waitTask.Add(id);
                    AddTaskDialog.Show(id);
                }
            }
            else if (eve == SubTaskModule.EventViceTaskFinish)
            {
                // A finished task only refreshes the list.
                RefreshTaskUI();
            }
            else if (eve == SubTaskModule.EventViceTaskEnd)
            {
                int id = (int) args[0];
                // An id already in _offTask, including those loaded on show, gets no second reward
                // dialog.
                if (!_offTask.Contains(id))
                {
                    _offTask.Add(id);
                    TaskRewardDialog.Show(id);
                }
            }
        }

        public void OpenedTask(int id)
        {
            // Called from AddTaskDialog.CloseUI; releasing the id puts the task back into the
            // list.
            if (_waitTask.Contains(id))
            {
                _waitTask.Remove(id);
                RefreshTaskUI();
            }
        }
        
        public void CloseTask(int id)
        {
            // Removing the id lets a later end event for the same task show a reward dialog again.
            if (_offTask.Contains(id))
            {
                _offTask.Remove(id);
                RefreshTaskUI();
            }
        }

        void RefreshTaskUI()
        {
            // Builds the list from every side task except those still waiting on AddTaskDialog;
            // the task view hides when nothing is left.
            var tasks = Client.Ins.SubTask.ViceTaskinfos;
            List<SubTaskInfo> tmp = new List<SubTaskInfo>();
            foreach (var task in tasks)
            {
                if (_waitTask.Contains(task.ID))
                {
                    continue;
                }
                tmp.Add(task);
            }
            taskView.SetActive(tmp.Count > 0);
            taskScroll.SetDatas(tmp);
        }

        public void OnClickTest()
        {
        }
        
        public void RefreshPropManager(ClientEvent e, object[] args)
        {
            RefreshSubMainPropManager();
        }

        public void OnClickMerchantBtn()
        {
            SubisLandShopDialog.Show(SubIslandShopOpenType.MainScene);
        }

        public void OnClickVIP()
        {
            VIPDialog.Show();
        }

        public void OnMoveHideUI(bool topAni = true, bool leftAni=true, bool bottomAni=true, Action cb = null)
        {
            var topRect = Top.GetComponent<RectTransform>();
            var leftRect = Left.GetComponent<RectTransform>();
            var bottomRect = Bottom.GetComponent<RectTransform>();

            // Panels slide by their own size in 0.1 s: Top up by its height, Left left by its
            // width, Bottom down by its height. Right is not moved.
            float topTime = 0.1f, leftTime = 0.1f, bottomTime = 0.1f;
            if (topAni)
            {
                topRect.DOAnchorPosY(topRect.rect.height, topTime);
            }

            if (leftAni)
            {
                leftRect.DOAnchorPosX(-leftRect.rect.width, leftTime);
            }
            
            if(bottomAni)
            {
                // cb fires only from the bottom tween, so with bottomAni false it is never
                // invoked.
                bottomRect.DOAnchorPosY(-bottomRect.rect.height, bottomTime).onComplete = () =>
                {
                    cb?.Invoke();
                };
            }

            // Set even when no panel animated, so a later OnMoveShowUI still runs its slide back.
            _moveHide = true;

        }

        public void OnMoveShowUI()
        {
            // Without a prior hide this returns without dequeuing anything.
            if (!_moveHide)
            {
                return;
            }

            _moveHide = false;
            float topTime = 0.1f, leftTime = 0.1f, bottomTime = 0.1f;
            var topRect = Top.GetComponent<RectTransform>();
            var leftRect = Left.GetComponent<RectTransform>();
            var bottomRect = Bottom.GetComponent<RectTransform>();
            // All three panels return to 0 whichever ones were hidden, and the dialog queue
            // advances when Bottom arrives.
            topRect.DOAnchorPosY(0, topTime);
            leftRect.DOAnchorPosX(0, leftTime);
            bottomRect.DOAnchorPosY(0, bottomTime).OnComplete(() =>
            {
                Client.Ins.DialogQueue.TryDequeue();
            });
        }
        
        // 背包入场动画
        public void ScaleBag(Action cb=null)
        {
            // Tints the bag background and grows the bag to 1.2 in 0.096 s, then snaps color and
            // scale back before calling cb.
            bagBg.color = new Color(1, 218/255f, 73/255f);
            bag.DOScale(1.2f, 0.096f).OnComplete(() =>
            {
                bagBg.color = new Color(1, 1, 1);
                bag.localScale = new Vector3(1, 1, 1);
                cb?.Invoke();
            });
        }
    }

    #region 拖动地图用的

    /// <summary>
    /// ScrollRect that broadcasts the static ScrollDragEvent with Start, Stay or End after the base
    /// class handles each drag phase.
    /// </summary>
    public class ScrollDrag : ScrollRect
    {
        /// <summary>
        /// Shared by every ScrollDrag, so listeners receive only the phase and not which scroll
        /// view sent it.
        /// </summary>
        public static readonly ClientEvent ScrollDragEvent = new ClientEvent();

        public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);
            ScrollDragEvent.Trigger(EScrollDragType.Start);
        }

        public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnDrag(eventData);
            ScrollDragEvent.Trigger(EScrollDragType.Stay);
        }

        public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
        {
            base.OnEndDrag(eventData);
            ScrollDragEvent.Trigger(EScrollDragType.End);
        }
    }
    #endregion
}
