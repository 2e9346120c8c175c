/*
 * Drives the friends popup, whose three tabs (friends, incoming applications, visitors) share one
 * scroller and one empty-list tip. Opening the popup greys the like controls and plays the popup
 * effect. It then switches on the toggle chosen by the show argument and subscribes to the friend
 * add, friend delete and next-day events; closing unsubscribes them. Choosing a tab sets the
 * current type and sends a server query. The query's callback redraws the list, the friend count
 * or the like icons, and may advance tutorial big step 20 at small steps 5, 6, 9, 19 or 20. Row
 * cells reach this dialog through its singleton instance to accept or refuse applications and to
 * query the current tab again.
 */
using System;
using System.Collections.Generic;
using FX;
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;


namespace UI
{
    public class FriendDialog : SingleUiBehaviour<FriendDialog>
    {
        //模糊背景和底板
        public Image Mask;
        public Transform Main;
        
        [Header("引导专用")] 
        //添加好友入口
        public Transform FriendApply;
        //转换Tog的父物体引导位置
        public Transform FriendTag;
        //三大类型的引导位置
        public Transform FriendContent;
        public Transform FriendRecord;
        //好友item的引导位置
        public Transform FriendItem;
        [Header("底部按钮")]
        public Transform TransFriendApply;
        public Transform TransFriend;
        public Transform TransFriendVisit;
        
        [Header("内容")]
        public SimpleScroller Scroll;
        public Toggle TogFriend;
        public Toggle TogApply;
        public Toggle TogRecord;

        public Text Text_FriendAmount;
        public Text Text_MyID;
        public Text Text_TIP;

        [Header("点赞相关")]
        private bool canClick;
        public GameObject ObjGetLike;
        public Image ImgLike;
        public Image ImgLikeTo; //点赞动画
        public Image ImgLikeFrom; //被赞动画
        /// <summary>
        /// Needs at least four entries. Index 0 or 2 is used while a like can be given or a reward
        /// claimed, and 1 or 3 otherwise, for the give and receive icons.
        /// </summary>
        public Sprite[] SpLikes;

        private EFriendType _friendType = EFriendType.Friend;
        /// <summary>
        /// Holds the tab types whose query has succeeded since the dialog was last shown. Every
        /// success adds an entry, so a type can appear more than once. A tab found here runs its
        /// guide hooks at once on a repeat click.
        /// </summary>
        private List<EFriendType> _isClickType = new List<EFriendType>();
        [HideInInspector] public int FriendAmount = 0;
        /// <summary>
        /// CanLike and CanGetReward are set true only in RefreshFriendUI and cleared only in
        /// ClickFriendLike, so a true value survives later refreshes until the like button is
        /// pressed.
        /// </summary>
        private bool CanLike = false;
        private bool CanGetReward = false;

        /// <summary>
        /// FriendItem reads this when a cell is bound to choose which row layout to show.
        /// </summary>
        public EFriendType FriendTabType => _friendType;

        /// <summary>
        /// The type is passed to OnUIShow as args[0]: 1 opens the friends tab, 2 the applications
        /// tab and 3 the visitors tab.
        /// </summary>
        public static void Show(int type = 1)
        {
            UIMod<ModMenu>.Ins.Overlay("UI/FriendDialog", type);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Client.Ins.Guild.GetGuildInfo();
            Client.Ins.Guild.GetMeInviteOtherList();
            _isClickType.Clear();
            AudioManager.Ins.ShowDialogAudioClip();
            Text_TIP.gameObject.SetActive(false);
            // All four like visuals start grey, and only RefreshGetLikeReward lifts the grey after
            // a friend query finds something to like or claim.
            ObjGetLike.GetComponent<Image>().SetGreyMaterail(true);
            ImgLike.SetGreyMaterail(true);
            ImgLikeTo.SetGreyMaterail(true);
            ImgLikeFrom.SetGreyMaterail(true);
            EffectManager.Ins.PopupDialogShow(Main, Mask, () => { });
            Text_MyID.text = LocalizedUtil.T("UI_FRIENDMANAGERDIALOG_ONUISHOW")+ Client.Ins.Player.Me.ID;
            // args[0] must be a boxed int. Values other than 1, 2 or 3 leave every toggle as it
            // was.
            switch ((int) args[0])
            {
                case 1:
                    TogFriend.isOn = true;
                    break;
                case 2:
                    TogApply.isOn = true;
                    break;
                case 3:
                    TogRecord.isOn = true;
                    break;
            }

            // OnUIClose removes these same handlers, so each show must be matched by a close or
            // the handlers would be registered twice.
            RegisterEvent();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            CancelEvent();
        }

        private void RegisterEvent()
        {
            FriendModule.EventOnDeleteFriend.Register(OnEventChangeMyFriend);
            FriendModule.EventOnAddFriend.Register(OnEventChangeMyFriend);
            GameModule.EventOnTomorrow.Register(RefreshTomorrow);
        }

        private void CancelEvent()
        {
            FriendModule.EventOnDeleteFriend.Remove(OnEventChangeMyFriend);
            FriendModule.EventOnAddFriend.Remove(OnEventChangeMyFriend);
            GameModule.EventOnTomorrow.Remove(RefreshTomorrow);
        }

        /// <summary>
        /// Any friend add or delete re-reads the friend count and, on the friends tab, redraws the
        /// list.
        /// </summary>
        private void OnEventChangeMyFriend(ClientEvent even, params object[] args)
        {
            OnRefreshFriendAmount();
        }

        private void RefreshGetLikeReward()
        {
            // Does nothing off the friends tab. It only un-greys, so calling it again changes
            // nothing further.
            if (_friendType!=EFriendType.Friend)
                return;
            canClick = true;
            ObjGetLike.GetComponent<Image>().SetGreyMaterail(false);
            ImgLike.SetGreyMaterail(false);
            ImgLikeTo.SetGreyMaterail(false);
            ImgLikeFrom.SetGreyMaterail(false);
            
        }
        
        /// <summary>
        ///
        ///  刷新好友列表
        /// </summary>
        private void RefreshFriendUI()
        {
            // Reads the cached list for the current tab, so it shows whatever the last query
            // stored. An empty list shows the tip instead.
            List<FriendData> list = Client.Ins.Friend.GetFriendListByType(_friendType);
            Scroll.SetDatas(list);
            Text_TIP.gameObject.SetActive(list.Count == 0);
            switch (_friendType)
            {
                case EFriendType.Friend:
                    // Example: friend A has MeLike false, and friend B has MeLike true, TargetLike
                    // true and TargetLikeReward false. A sets CanLike, B sets CanGetReward, and
                    // each of them calls RefreshGetLikeReward.
                    foreach (var VARIABLE in list)
                    {
                        if (!VARIABLE.MeLike)
                        {
                            CanLike = true;
                        }

                        if (VARIABLE.TargetLike && !VARIABLE.TargetLikeReward)
                        {
                            CanGetReward = true;
                        }
                        
                        if (!VARIABLE.MeLike ||(VARIABLE.TargetLike && !VARIABLE.TargetLikeReward))
                        {
                            RefreshGetLikeReward(); 
                        }
                    }
                    // The tip text is set after the list, but the tip is visible only when the
                    // list is empty.
                    Text_TIP.text = LocalizedUtil.T("No_Have_Friend");
                    break;
                case EFriendType.Apply:
                    Text_TIP.text = LocalizedUtil.T("No_Have_Apply");
                    break;
                case EFriendType.Visitor:
                    Text_TIP.text = LocalizedUtil.T("No_Have_Visitor");
                    break;
            }
        }

        private void OnRefreshFriendAmount()
        {
            int amount = Client.Ins.Friend.FriendMap.Count;
            // The zero test forces the first write when the cached count is still 0. Example: with
            // no friends, amount equals FriendAmount, yet the label still becomes "0/max".
            if (amount != FriendAmount || amount == 0)
            {
                FriendAmount = amount;
                Text_FriendAmount.text = $"{FriendAmount}/{Client.Ins.Friend.FriendAmountMax}";
            }

            // RefreshFriendUI runs here before QueryFriendList reads CanLike and CanGetReward, so
            // the like icons reflect the freshly scanned list.
            if (_friendType == EFriendType.Friend)
            {
                RefreshFriendUI();
            }
        }
        #region 数据请求

        /// <summary>
        /// Tog被点击
        /// </summary>
        /// <param name="isOn"></param>
        /// <param name="arg"></param>
        public void OnTabBtnClick(bool isOn, string arg)
        {
            // A toggle being switched off also calls this handler; only the toggle turning on is
            // handled.
            if (!isOn)
                return;
            // arg is the inspector-bound numeric value of the tab's EFriendType; a non-numeric
            // string makes int.Parse throw.
            _friendType = (EFriendType) int.Parse(arg);
            // On a revisited tab the guide hooks run immediately and again in the query callback.
            // On a first visit they run only in the callback.
            if (_isClickType.Contains(_friendType))
            {
                switch (_friendType)
                {
                    case EFriendType.Friend:
                        QueryFriendList();
                        if (_isClickType.Count > 0)
                        {
                            NextGuiding2();
                        }
                        break;
                    case EFriendType.Apply:
                        QueryApplyList();
                        NextGuiding1();
                        break;
                    case EFriendType.Visitor:
                        QueryVistorList();
                        NextGuiding3();
                        break;
                }
            }
            else
            {
                switch (_friendType)
                {
                    case EFriendType.Friend:
                        QueryFriendList();
                        break;
                    case EFriendType.Apply:
                        QueryApplyList();
                        break;
                    case EFriendType.Visitor:
                        QueryVistorList();
                        break;
                }
                
            }
        }

        /// <summary>
        /// Queries the current tab again. It runs on the next-day event, and FriendItem calls it
        /// with no arguments after an accept attempt.
        /// </summary>
        public void RefreshTomorrow(ClientEvent even = null, params object[] args)
        {
            switch (_friendType)
            {
                case EFriendType.Friend:
                    QueryFriendList();
                    break;
                case EFriendType.Apply:
                    QueryApplyList();
                    break;
                case EFriendType.Visitor:
                    QueryVistorList();
                    break;
            }
            
        }

        /// <summary>
        /// On success this may advance guide small step 9, records the tab and tries small steps 5
        /// or 19. On failure it shows a retry dialog that calls this method again. Either way it
        /// refreshes the count and the like icons.
        /// </summary>
        private void QueryFriendList()
        {
            Client.Ins.Friend.GetFriendList((ret =>
            {
                if (ret)
                {
                    if (_isClickType.Count > 0)
                    {
                        NextGuiding2();
                    }
                   // _friendType is read when the reply arrives, not when the request was sent.
                   _isClickType.Add(_friendType);
                   NextGuiding();
                }
                else
                {
                    NetworkFailHomeDialog.Show(QueryFriendList);
                }
                OnRefreshFriendAmount();
                // The heart stays grey only when nothing can be liked and no reward is waiting.
                ImgLike.SetGreyMaterail(!CanLike && !CanGetReward);
                ImgLikeTo.sprite = SpLikes[CanLike||CanGetReward?0:1];
                ImgLikeFrom.sprite = SpLikes[CanLike||CanGetReward?2:3];
            }));
        }

        /// <summary>
        /// On success this records the tab and may advance guide small step 6. On failure it offers
        /// a retry. Either way it redraws the list from the cache.
        /// </summary>
        private void QueryApplyList()
        {
            Client.Ins.Friend.GetApplyListToMe((ret =>
            {
                if (ret)
                {
                    _isClickType.Add(_friendType);
                    NextGuiding1();
                }
                else
                {
                    NetworkFailHomeDialog.Show(QueryApplyList);
                }
                RefreshFriendUI();
            }));
        }

        /// <summary>
        /// On success this records the tab and may advance guide small step 20. On failure it
        /// offers a retry. Either way it redraws the list from the cache.
        /// </summary>
        private void QueryVistorList()
        {
            Client.Ins.Friend.GetVisitorList((ret =>
            {
                if (ret)
                {
                    _isClickType.Add(_friendType);
                    NextGuiding3();
                }
                else
                {
                    NetworkFailHomeDialog.Show(QueryVistorList);
                }
                RefreshFriendUI();
            }));
        }

        #endregion

        #region 按下按钮

        /// <summary>
        /// 加好友
        /// </summary>
        public void ClickAddFriend()
        {
            FriendManagerDialog.Show(EFriendSearchType.Add);
        }

        /// <summary>
        /// 好友管理
        /// </summary>
        public void ClickFriendMgr()
        {
            FriendManagerDialog.Show(EFriendSearchType.Manager);
        }
        /// <summary>
        /// 点赞按钮被点击
        /// </summary>
        public void ClickFriendLike()
        {
            if (!canClick)
                return;
            // Two requests go out together: one claims rewards for likes received and shows the
            // reward count, the other sends likes. Each success queries the friend list again.
            Client.Ins.Friend.GetLikeReward((ret, num) =>
            {
                if (ret)
                {
                    HomeLikeRewardDialog.Show(num);
                    QueryFriendList();
                }
            });
            Client.Ins.Friend.OnClickLike(false,ret1 =>
            {
                if (ret1)
                {
                    QueryFriendList();
                    if (HomeMainBoard.Ins)
                        HomeMainBoard.Ins.RefreshLike(true);
                }
            });

            // Greying the button and clearing the flags happen before either reply arrives, so a
            // second click is ignored and the next friend query rebuilds the flags.
            canClick = false;
            ObjGetLike.GetComponent<Image>().SetGreyMaterail(true);
            CanLike = false;
            CanGetReward = false;
        }

       

        private void Update()
        {
           
        }

        /// <summary>
        /// 忽略按钮被点击
        /// </summary>
        public void ClickIgnore()
        {
            // On success the list is redrawn from the cache; on failure nothing changes.
            Client.Ins.Friend.RefuseAllApply(ret =>
            {
                if (ret)
                {
                    RefreshFriendUI();
                }
            });
        }

        /// <summary>
        /// 清楚访客按钮被点击
        /// </summary>
        public void ClickClearVisitors()
        {
            Client.Ins.Friend.ClearVistorList(ret =>
            {
                if (ret)
                {
                    RefreshFriendUI();
                }
            });
        }

        /// <summary>
        /// 拒绝
        /// </summary>
        public void RefuseApply(int id)
        {
            Client.Ins.Friend.RefuseApply(id, ret =>
            {
                if (ret)
                {
                    RefreshFriendUI();
                }
            });
        }

        /// <summary>
        /// 接受
        /// </summary>
        public void AcceptFriend(int id, Action<bool> callBack = null)
        {
            // The optional callBack receives the server result, and the list is redrawn only on
            // success.
            Client.Ins.Friend.AcceptApply(id, ret =>
            {
                if (ret)
                {
                    RefreshFriendUI();
                    callBack?.Invoke(true);
                }
                else
                {
                    callBack?.Invoke(false);
                }
            });
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        public void OnClickBack()
        {
            // The sound plays at once. The menu is popped only after the close animation, and the
            // next queued dialog is dequeued 0.2 seconds after that.
            EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                UIMod<ModMenu>.Ins.Back(true);
                Utility.Ins.Delay(() => { Client.Ins.DialogQueue.TryDequeue(); },0.2f);
            });
            AudioManager.Ins.CloseDialogAudioClip();
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        public void OnClickBackToGuide(Action callBack)
        {
            // Same close as OnClickBack but without the sound or the dialog-queue step; the
            // callback runs after the menu is popped.
            EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                UIMod<ModMenu>.Ins.Back(true);
                callBack?.Invoke();
            });
        }
        /// <summary>
        /// 关闭界面上的所有东西
        /// </summary>
        private void HideAllGuideDialogs()
        {
            // Acts only while a guide is running, and touches each overlay singleton only if it
            // exists.
            if(!Client.Ins.Guide.IsGuiding)
                return;
            if(BlackTipMask.Ins)
                BlackTipMask.Ins.CloseDialog();
            if(TipsManager.Ins)
                TipsManager.Ins.DespawnUITip();
        }
        

        /// <summary>
        /// 点击按钮，去加好友
        /// </summary>
        private void NextGuiding()
        {
            if (!Client.Ins.Guide.IsGuiding
                || Client.Ins.Guide.NowGuidingBigStep !=20)
                return;
            // Example: while big step 20 is at small step 5 or 19, a successful friend query moves
            // Guide21 forward one step and re-checks it; any other step leaves it alone.
            int step = Client.Ins.Guide.NowGuidingSmallStep(20);
            if(step ==5||step==19)
            {
                Client.Ins.Guide.Guide21.UpStep(1);
                Client.Ins.Guide.Guide21.CheckGuide();
            }
        }
        /// <summary>
        /// 点击请求申请按钮
        /// </summary>
        private void NextGuiding1()
        {
            if (!Client.Ins.Guide.IsGuiding
                || Client.Ins.Guide.NowGuidingBigStep != 20 ||
                Client.Ins.Guide.NowGuidingSmallStep(20)!=6)
                return;
            // Hides the guide overlays before moving to the next step so that step can show its
            // own.
            HideAllGuideDialogs();
                Client.Ins.Guide.Guide21.UpStep(1);
                Client.Ins.Guide.Guide21.CheckGuide();
        }

        /// <summary>
        /// 点击请求好友按钮
        /// </summary>
        private void NextGuiding2()
        {
            if (!Client.Ins.Guide.IsGuiding
                || Client.Ins.Guide.NowGuidingBigStep != 20 ||
                Client.Ins.Guide.NowGuidingSmallStep(20)!=9)
                return;
            HideAllGuideDialogs();
            Client.Ins.Guide.Guide21.UpStep(1);
            Client.Ins.Guide.Guide21.CheckGuide();
        }
        /// <summary>
        /// 点击请求访客按钮
        /// </summary>
        private void NextGuiding3()
        {
            if (!Client.Ins.Guide.IsGuiding
                || Client.Ins.Guide.NowGuidingBigStep != 20 ||
                Client.Ins.Guide.NowGuidingSmallStep(20)!=20)
                return;
            HideAllGuideDialogs();
            Client.Ins.Guide.Guide21.UpStep(1);
            Client.Ins.Guide.Guide21.CheckGuide();
        }
        
        

        #endregion
    }
}
