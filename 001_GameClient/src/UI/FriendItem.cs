/*
 * Shows one row in the friends popup's scroller, laid out for the tab that is active when the row
 * is bound. Every row shows name, level, VIP, avatar and frame, cake count and a like count
 * fetched from the server. The friends tab adds like icons, a guild-invite button and an
 * online/offline label; the visitors tab adds a visit time and a greyed or normal cake. The
 * buttons call back into FriendDialog.Ins to accept or refuse applications, or start a home-scene
 * load to visit the player. While enabled, the row redraws when a guild event carries its player's
 * ID. Accepting an application can advance tutorial big step 20 at small step 7.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;

namespace UI
{
    public class FriendItem : SimpleCellView
    {
        [Header("引导")] 
        //去好友主城池
        public Transform ObjBtnGoFriendHome;
        //需要点击后关闭界面的Tog
        public Transform TransFriend;
        public Transform TransApply;
        public Transform TransVisitor;
        
        
        public Text Text_Name;
        public Text Text_Level;
        public Text Text_CakeCount;
        public Text FriendOffLineTime;
        public Text VisitOffLineTime;
        public GameObject VIP;
        public Text TxtVip;
        public Image Avatar;
        public Image AvatarFrame;
        public Image VisitCake;
        public Sprite VisitCakeGray;

        [Header("点赞")] 
        public Image ImgLikeTo; //点赞动画
        public Image ImgLikeFrom; //被赞动画
        public Sprite[] SpLike;
        public Text TxtLikeNum;
        public Material GrayUIMat;
        private Material _cakeMat;

        private FriendData _data;

        /// <summary>
        /// Copied from the dialog at bind time, so a row keeps its layout until it is bound again.
        /// </summary>
        private EFriendType _friendType = EFriendType.Friend;
        
        
        

        [Header("公会邀请")]
        public Button GuildInviteBtn;

        /// <summary>
        /// Valid only after UpdateCell has bound data.
        /// </summary>
        public int GetId => _data.ID;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            if (!(data is FriendData fd))
                return;
            // Requires the FriendDialog instance to exist whenever rows are bound.
            _friendType = FriendDialog.Ins.FriendTabType;
            _data = fd;
            RefreshUI();
        }


        #region 公会功能监听

        /// <summary>
        /// Each enabled row registers its own handlers, and OnDisable removes them.
        /// </summary>
        private void OnEnable()
        {
            GameClient.Guild.GuildModule.OnKickMember.Register(OnKickMember);
            GameClient.Guild.GuildModule.RefreshFriendItem.Register(Refresh);
        }

        public void OnDisable()
        {
            GameClient.Guild.GuildModule.OnKickMember.Remove(OnKickMember);
            GameClient.Guild.GuildModule.RefreshFriendItem.Remove(Refresh);
        }

        private void OnKickMember(ClientEvent e, params object[] args)
        {
            // args[0] must be a boxed int player ID.
            if ((int)args[0] == _data.ID)
                RefreshUI();
        }

        private void Refresh(ClientEvent e, params object[] args)
        {
            if ((int)args[0] == _data.ID)
                RefreshUI();
        }
        #endregion
        
        /// <summary>
        /// 刷新界面
        /// </summary>
        private void RefreshUI()
        {
            // Exactly one of the three button groups is visible for each tab.
            TransFriend.gameObject.SetActive(_friendType==EFriendType.Friend);
            TransApply.gameObject.SetActive(_friendType==EFriendType.Apply);
            TransVisitor.gameObject.SetActive(_friendType==EFriendType.Visitor);
            Text_Name.text = _data.Name;
            Text_Level.text = $"LV.{_data.HomeLevel}";
            TxtVip.text = $"VIP{_data.VIPLevel}";
            VIP.SetActive(_data.VIPLevel > 0);
            Client.Ins.Player.LoadAvatar(Avatar, _data.Avatar);
            // Frame values below 900000 fall back to the frame of default avatar entry 1. Example:
            // 0 uses that default, while 900123 is used as given.
            Client.Ins.Player.LoadAvatar(AvatarFrame, (JToken)(_data.AvatarFrame<900000?Client.Ins.Player.AvatarDefaultList[1].Data.Heard:_data.AvatarFrame));
            // NPC rows show the home's NPC cake count when it is positive and otherwise fall back
            // to the row's own CakeNum.
            if (_data.NPC && Client.Ins.Home.NPCCakeNum > 0)
            {
                Text_CakeCount.text = Client.Ins.Home.NPCCakeNum.ToString();
            }
            else
            {
                Text_CakeCount.text = _data.CakeNum.ToString();
            }
            // Fetched on every bind and applied when the reply arrives; a failed reply leaves the
            // label's previous text.
            Client.Ins.Friend.GetLikeNum((ret, num) =>
            {
                if (ret)
                {
                    TxtLikeNum.text = $"{num}";
                }
            }, _data.ID);
            if (_friendType == EFriendType.Friend)
            {
                // SpLike entry 0 means the player has not yet liked this friend, and entry 1 means
                // the like was already given.
                if (!_data.MeLike)
                {
                    ImgLikeTo.sprite = SpLike[0];
                }
                else
                {
                    ImgLikeTo.sprite = SpLike[1];
                }
                ImgLikeFrom.gameObject.SetActive(true);
                // The received-like icon is hidden unless the friend liked the player. When it
                // shows, entry 2 marks an unclaimed reward and entry 3 a claimed one.
                if (!_data.TargetLike)
                {
                    ImgLikeFrom.gameObject.SetActive(false);
                }
                if (_data.TargetLike && !_data.TargetLikeReward)
                {
                    ImgLikeFrom.sprite = SpLike[2];
                }
                else
                {
                    ImgLikeFrom.sprite = SpLike[3];
                }
                GuildInviteBtn.SetBtnDisableGrey(_data.CanBeInvited,false);
                // Hidden only when both players are in the same guild. The button also needs the
                // player to be guild master, guilds unlocked and the player's guild not full.
                bool canShow = _data.GuildInfo == null || Client.Ins.Player.Me.GuildInfo == null || _data.GuildInfo.id != Client.Ins.Player.Me.GuildInfo.id;
                GuildInviteBtn.gameObject.SetActive(Client.Ins.Player.Me.isGuildMaster&& Client.Ins.Guild.isUnlocked &&!Client.Ins.Player.Me.GuildInfo.isMemberMax&& canShow);
            }
            switch (_friendType)
            {
                case EFriendType.Friend:
                    FriendOffLineTime.text = _data.Status
                        ? $"<color=\"#46B219\">{LocalizedUtil.T("UI_FRIENDITEM_SETVIEWINFO")}</color>"
                        : $"<color=\"#989898\">{SUtility.Stamp_OfflineTime(_data.OfflineTime)}</color>";
                    break;
                case EFriendType.Visitor:
                    VisitOffLineTime.text = $"<color=\"#46B219\">{SUtility.Stamp_OfflineTime(_data.AccessTime)}</color>";
                    // The cake is greyed unless the visitor is an NPC or EAT is set. The grey
                    // material is copied once per row and reused after that.
                    if (_data.NPC || _data.EAT)
                    {
                        VisitCake.material = null;
                    }
                    else
                    {
                        if (_cakeMat == null)
                        {
                            _cakeMat = Instantiate(GrayUIMat);
                        }
                        VisitCake.material = _cakeMat;
                    }
                    break;
            }
        }

        #region 按钮点击

        /// <summary>
        /// 拒绝添加好友
        /// </summary>
        public void ClickRefuse()
        {
            // Refusing is allowed only on the applications tab.
            if (_friendType != EFriendType.Apply)
                return;
            FriendDialog.Ins.RefuseApply(_data.ID);
        }

        /// <summary>
        /// 接受添加好友
        /// </summary>
        public void ClickConfrim()
        {
            // Success fires the stat event and tries guide small step 7. Failure offers a retry of
            // this same click. Either way the dialog queries its current tab again.
            FriendDialog.Ins.AcceptFriend(_data.ID, ret =>
            {
                if (ret)
                {
                    StatEvent.Novice_Guide_Add_Friend.Trigger();
                    NextGuiding();
                }
                else
                {
                    NetworkFailHomeDialog.Show(ClickConfrim);
                }
                FriendDialog.Ins.RefreshTomorrow();
            });
        }
        /// <summary>
        /// 去主城池按钮被点击
        /// </summary>
        public void ClickGoFriendHome()
        {
            // Visiting is blocked while the tutorial waits at big step 20, small step 23.
            if (Client.Ins.Guide.IsGuiding 
                && Client.Ins.Guide.NowGuidingBigStep == 20 
                && Client.Ins.Guide.NowGuidingSmallStep(20) == 23)
                return;
            Client.Ins.Friend.AccessFriend(_data, ret =>
            {
                if (ret)
                {
                    HideAllGuideDialogs();
                    Debug.Log("切换到好友家园");
                    // Returns through the menu stack before showing the loading dialog and loading
                    // the home scene for the visited friend.
                    UIMod<ModMenu>.Ins.BackTo();
                    LoadingDialog.OnShow();
                    LoadingDialog.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, null, 1);
                    // Advances the tutorial by one step after the scene load starts, while big step 20 is guiding.
                    if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 20)
                        Client.Ins.Guide.Guide21.UpStep(1);
                }
            });
        }
        /// <summary>
        /// 回访
        /// </summary>
        public void ClickReturnVisit()
        {
            // The same visit as ClickGoFriendHome, but with no guide checks or overlay hiding.
            Client.Ins.Friend.AccessFriend(_data, ret =>
            {
                if (ret)
                {
                    UIMod<ModMenu>.Ins.BackTo();
                    LoadingDialog.OnShow();
                    LoadingDialog.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, null, 1);
                }
            });
        }

        /// <summary>
        /// 点击邀请公会
        /// </summary>
        public void ClickGuildInvite()
        {
            // The invite is sent only after the player confirms. On success CanBeInvited is
            // cleared, so rebinding keeps the button grey.
            CommonConfirmDialog.Show(LocalizedUtil.T("UI_FRIENDITEM_CLICKGUILDINVITE_1"), LocalizedUtil.T("UI_FRIENDITEM_CLICKGUILDINVITE_2"),
                () =>
                {
                    Client.Ins.Guild.InviteJoin(_data.ID, 
                        success =>
                        {
                            if (success)
                            {
                                _data.CanBeInvited = false;
                                GuildInviteBtn.SetBtnDisableGrey(false, false);
                            }
                        });
                });
        }

        public void OnClickSelf()
        {
            UserInfoDialog.Show(_data);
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
        #endregion
        
        /// <summary>
        /// 接收好友
        /// </summary>
        private void NextGuiding()
        {
            // Advances Guide21 one step only when big step 20 is at small step 7, hiding guide
            // overlays first.
            if (!Client.Ins.Guide.IsGuiding 
                || Client.Ins.Guide.NowGuidingBigStep != 20 
                || Client.Ins.Guide.NowGuidingSmallStep(20) != 7)
                return;
            HideAllGuideDialogs();
            Client.Ins.Guide.Guide21.UpStep(1);
            Client.Ins.Guide.Guide21.CheckGuide();
        }
    }
}
