/*
 * Drives the home-scene heads-up display. On show it picks between the own-home panel and the
 * friend-home panel, depending on whether the current home belongs to someone else, and fills the
 * level, energy, currency, like and feature widgets from the Client.Ins modules. It then
 * subscribes to refresh events, which OnUIClose removes again. Update throttles the stamina
 * countdown to roughly once a second and checks the shop red dot every frame. Button handlers open
 * dialogs, switch scenes through LoadingDialog, and advance tutorial steps through
 * HideGuideDialogs and NextGuiding. Some refreshes are network requests whose callbacks write
 * their text fields later.
 */
using System.Collections;
using UnityEngine;
using XUI;
using XPlugin.Request;
using GameClient;
using DG.Tweening;
using FX;
using Game;
using System;
using System.Collections.Generic;
using UI;
using TMPro;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// Single-instance board. Event subscriptions exist only between OnUIShow and OnUIClose, so
    /// handlers below run only while it is shown.
    /// </summary>
    public class HomeMainBoard : SingleUiBehaviour<HomeMainBoard>
    {
        #region 组件

        [Header("引导")]
        public GameObject btnDecorate; //装修按钮

        public GameObject btnReplacement;
        public GameObject btnShop;

        public GameObject btnFriend;

        public GameObject btnBackMain;
        public GameObject btnBackSelfHome;
        public GameObject btnImageLV;

        public GameObject btnLevel;

        public GameObject upDataBtns;
        public GameObject btnPhoto;
        public GameObject btnMenu;

        public UICanvasPool _uiCanvasPool;
        public CanvasGroup content_Self;
        public CanvasGroup content_Friend;

        [Header("繁荣度")] public GameObject goProsperityIcon;
        public Text txtProsperity;

        [Header("创意征集")] public GameObject goCallForIdeas;

        /// <summary>
        /// Static, so the group returned by Cover stays reachable through the class rather than
        /// through a board instance.
        /// </summary>
        public static UIGroup uiGroup;

        [Header("经验")] public Transform Experience;
        public Transform ExperienceEndPos;
        public Text txt_Level;
        public GameObject obj_UpgradeArrow;
        public Text txt_Exp;
        public Slider slider_Exp;

        [Header("体力")] public Transform energy;
        public Transform EnergyEndPos;
        public GameObject Energy_Add;
        public Text text_Energy;
        public Transform TimeTip;
        public Text text_TimeTip;
        public GameObject Energy_Tip;

        public Material GrayUI;

        [Header("金币")] public Transform coins;
        public Transform CoinEndPos;
        public GameObject Coin_Add;
        public Text text_Coin;

        [Header("钻石")] public Transform Dimonds;
        public Transform DimondEndPos;
        public GameObject Dimond_Add;
        public Text text_Diamond;

        [Header("装修")] public GameObject Decorate_NewTag;
        public Text txt_NewDecorateNum;

        [Header("置换点")] public Transform permutation;
        public Text text_Per;

        public Image img_Per;

        [Header("吃蛋糕次数")] public Transform cakePont;
        public Text text_CakePont;

        [Header("商店")] public Transform Shop;
        public GameObject Shop_Tip;
        public GameObject Shop_Light;

        [Header("庄园设计明星赛")] public GameObject StarDesign;
        public Transform StarDesign_Icon;

        [Header("好友")] public Transform FriendBtn;
        public Transform FriendBtn_AtFriendHome;
        public GameObject FriendBtn_NewTag;
        public GameObject FriendBtn_AtFriendHome_NewTag;

        [Header("好友等级")] public Image FriendHome_Img_Head;
        public Text FriendHome_Txt_Level;

        [Header("在好友家显示的自己体力")] public Transform EnergyFriend;
        public Transform EnergyFriendEndPos;
        public Text FriendHome_Text_Energy;
        public Transform FriendHome_TimeTip;
        public Text FriendHome_Text_TimeTip;

        [Header("吃蛋糕次数")] public Text FriendHome_Txt_EatCakeNum;
        
        [Header("梦幻家居")] public GameObject goBtnDrawCard;

        [Header("点赞")] public GameObject ObjLike;
        public Image ImgBtnLike;
        public Image ImgBtnMyLike;
        public Text TxtLikeNum;
        public Text TxtLikeMyNum;
        public ParticleSystem AnimLike;
        public MainTask mainTask;
        public GameObject homeStarBtnTip;

        private bool IsStartCountDown;
        private long DesignActRemainTime;
        #endregion

        public static void Show()
        {
            uiGroup = UIMod<ModMenu>.Ins.Cover(new[] { "UI/HomeMainBoard" }, false);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            // These three are hidden before branching, so at a friend's home they stay hidden; in
            // the own home only IsNeedHideRightBtns turns them back on, once Guide1 has ended.
            EffectManager.Ins.GetHomeSceneTrans();
            upDataBtns.SetActive(false);
            btnPhoto.SetActive(false);
            btnMenu.SetActive(false);
            if (Client.Ins.Home.Vo.isNoMyHome)
            {
                content_Self.gameObject.SetActive(false);
                content_Friend.gameObject.SetActive(true);
                RefreshFriendLevel();
                RefreshEnergy();
                RefreshEatCakeNum();
                // Passes true only when the visited owner is a friend and MeLike is set. The &&
                // short-circuits, so the cast to FriendData is evaluated only when isMyFriend is
                // true.
                RefreshLike((Client.Ins.Home.Vo.isMyFriend && ((FriendData)Client.Ins.Home.Vo.CurHomeUserData).MeLike)
                    ? true
                    : false);
            }
            else
            {
                IsNeedHideRightBtns();
                content_Self.gameObject.SetActive(true);
                content_Friend.gameObject.SetActive(false);
                RefreshLevelAndExp();
                RefreshEnergy();
                RefreshCoinDiamond();
                RefreshDecorateBtn();
                RefreshFriendActive();
                RefreshStarDesign();
                RefreshCallForIdeas();
                RefreshRoomLockState();
                RefreshPermutation();
                RefreshTotalExchangePoint();
                RefreshMyLike();
            }

            // Registered on every show and paired with EventRemove in OnUIClose, so handlers do
            // not outlive the visible board.
            EventRegister();
            Client.Ins.Friend.GetApplyListToMe();
            // Friend apply list, draw-card button and feature-manual red points run in both modes,
            // after the mode-specific refreshes.
            Client.Ins.SetInitedValue(false);
            goBtnDrawCard.SetActive(Client.Ins.Activity.IsOpenDrawCard);
            Client.Ins.FeatureManual.CheckPreviewUnlockState();
            FeatureManualModule.EventOnRefreshRedPoint.Trigger();
        }

        /// <summary>
        /// Activates the tip when isShow is true and hides it when false.
        /// </summary>
        public void HideHomeStarBtnTip(bool isShow)
        {
            homeStarBtnTip.SetActive(isShow);
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            EventRemove();
        }

        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);
            // On returning from a covering dialog, only the own home re-reads currencies, exchange
            // points and star design. RefreshStarDesign can show the unlock dialog again here if
            // HasShowUnlock is still false.
            if (!Client.Ins.Home.Vo.isNoMyHome)
            {
                RefreshCoinDiamond();
                RefreshTotalExchangePoint();
                RefreshStarDesign();
            }

            // Undoes the swap made by OnBtnCoinShopClick and OnBtnDiamondShopClick, putting the
            // cake counter back in place of coins after a shop closes.
            coins.gameObject.SetActive(false);
            cakePont.gameObject.SetActive(true);
            Client.Ins.FeatureManual.CheckPreviewUnlockState();
            FeatureManualModule.EventOnRefreshRedPoint.Trigger();
        }

        /// <summary>
        /// Enables the back, update, photo and menu buttons only after Guide1 has ended and never
        /// disables them. The decorate, replacement and shop buttons are set both ways from Guide9
        /// progress.
        /// </summary>
        void IsNeedHideRightBtns()
        {
            if (Client.Ins.Guide.Guide1.IsEnd)
            {
                btnBackMain.SetActive(true);
                upDataBtns.SetActive(true);
                btnPhoto.SetActive(true);
                btnMenu.SetActive(true);
            }

            if (Client.Ins.Guide.Guide9.IsEnd)
            {
                btnDecorate.SetActive(true);
                btnReplacement.SetActive(true);
                btnShop.SetActive(true);
            }
            else
            {
                // While Guide9 runs, the buttons appear in sequence. For example, at step 13
                // decorate and replacement are shown, but shop stays hidden until step 20.
                btnDecorate.SetActive(Client.Ins.Guide.Guide9.Step >= 5);
                btnReplacement.SetActive(Client.Ins.Guide.Guide9.Step >= 13);
                btnShop.SetActive(Client.Ins.Guide.Guide9.Step >= 20);
            }
        }

        #region 监听刷新

        void EventRegister()
        {
            // Each Register uses ?. so a null event is skipped without error. Every handler here
            // must have a matching Remove in EventRemove, or it keeps firing after the board
            // closes.
            HomeModel.EventOnRefreshLevelAndExp?.Register(EventRefreshLevelAndExp);
            HomeModel.EventOnRefreshEatCakeNum?.Register(EventRefreshEatCakeNum);
            GameModule.EventOnRefreshStamina?.Register(EventRefreshEnergy);
            PlayerModule.EventOnRefreshCoinDiamond?.Register(OnCoinDiamondRefresh);
            FriendModule.EventOnNewApplyFriend?.Register(EventRefreshFriendNewTag);
            HomeModel.EventRefreshPrenontation?.Register(EventRefreshPrenontation);
            GameModule.EventOnTomorrow?.Register(RefreshTomorrowLike);
            mainTask.RegisterEventListener();
        }

        void EventRemove()
        {
            HomeModel.EventOnRefreshLevelAndExp?.Remove(EventRefreshLevelAndExp);
            HomeModel.EventOnRefreshEatCakeNum?.Remove(EventRefreshEatCakeNum);
            GameModule.EventOnRefreshStamina?.Remove(EventRefreshEnergy);
            PlayerModule.EventOnRefreshCoinDiamond?.Remove(OnCoinDiamondRefresh);
            FriendModule.EventOnNewApplyFriend?.Remove(EventRefreshFriendNewTag);
            HomeModel.EventRefreshPrenontation?.Remove(EventRefreshPrenontation);
            GameModule.EventOnTomorrow?.Remove(RefreshTomorrowLike);
            mainTask.RemoveEventListener();
        }

        void EventRefreshLevelAndExp(ClientEvent clientEvent, object[] arguments)
        {
            RefreshLevelAndExp();
        }

        void EventRefreshEnergy(ClientEvent clientEvent, object[] arguments)
        {
            RefreshEnergy();
        }

        void EventRefreshEatCakeNum(ClientEvent clientEvent, object[] arguments)
        {
            RefreshEatCakeNum();
        }

        void OnCoinDiamondRefresh(ClientEvent clientEvent, object[] arguments)
        {
            RefreshCoinDiamond();
        }

        void EventRefreshFriendNewTag(ClientEvent clientEvent, object[] arguments)
        {
            RefreshFriendNewTag();
        }

        void EventRefreshPrenontation(ClientEvent clientEvent, object[] arguments)
        {
            RefreshTotalExchangePoint();
        }

        private float timer = 1f;
        private float likeTimer = 1f;
        /// <summary>
        /// Seconds left until the next stamina countdown refresh in RefreshEnergyTimer. Starting at
        /// 1 delays the first tick by about a second.
        /// </summary>
        private float powerTimer = 1f;

        #endregion

        #region 刷新界面

        //设置经验
        void RefreshLevelAndExp()
        {
            txt_Level.text = "LV." + Client.Ins.Home.Vo.Level;

            int _exp = Client.Ins.Home.Vo.Exp;
            HomeLevelData levelData = Client.Ins.Home.GetLevelData(Client.Ins.Home.Vo.Level);
            // At or above MaxExp the bar is full and the experience shows in green. For example,
            // Exp 120 with MaxExp 100 shows "120/100" in green, and the slider value is 1.
            if (_exp >= levelData.MaxExp)
            {
                txt_Exp.text = "<color=\"#69FF2A\">" + _exp + "</color>" + "/" + levelData.MaxExp;
                slider_Exp.value = 1;
                //是否达成升级条件
                if (Client.Ins.Bag.AcquireItemInfo(ItemType.Wood).Amount >= levelData.Wood &&
                    Client.Ins.Bag.AcquireItemInfo(ItemType.Stone).Amount >= levelData.Stone &&
                    Client.Ins.Home.Vo.ExchangePoint >= levelData.Flower &&
                    Client.Ins.Experience.NowLevel >= levelData.IslandLevel)
                {
                    // The arrow needs full experience plus enough wood, stone, exchange points
                    // (compared with Flower) and island level. It is then hidden again at or
                    // beyond the last level in HomeLevelList.
                    obj_UpgradeArrow.SetActive(true);
                    if (Client.Ins.Home.Vo.Level >= Client.Ins.Home.Config.HomeLevelList.Count)
                    {
                        obj_UpgradeArrow.SetActive(false);
                    }

                    // At level 1 this queues guide 10 unless Guide15 or Guide11 is active or
                    // finished. Those early returns also skip RefreshProsperity at the end of the
                    // method.
                    if (Client.Ins.Home.Vo.Level == 1)
                    {
                        if (Client.Ins.Guide.Guide15.IsActive || Client.Ins.Guide.Guide15.IsEnd) return;
                        if (Client.Ins.Guide.Guide11.IsActive || Client.Ins.Guide.Guide11.IsEnd) return;
                        Client.Ins.DialogQueue.Enqueue(() => { Client.Ins.Guide.JudgeIsGuiding(10); }, DialogType.Guide,
                            "家园升级引导", false);
                    }
                }
                else
                {
                    obj_UpgradeArrow.SetActive(false);
                }
            }
            else
            {
                txt_Exp.text = _exp + "/" + levelData.MaxExp;
                // The float cast avoids integer division. For example, 40/100 gives 0.4 instead of
                // 0.
                slider_Exp.value = (float)_exp / levelData.MaxExp;
                obj_UpgradeArrow.SetActive(false);
            }

            RefreshProsperity();
        }

        void RefreshProsperity()
        {
            txtProsperity.text = $"{Client.Ins.Home.GetProsperity()}";
        }

        //设置体力
        void RefreshEnergy()
        {
            // The add-energy button is clickable only while GuideNoEnoughPhysical is above 0.
            // Otherwise it is greyed with the GrayUI material; setting the material to null
            // restores the default look.
            if (Client.Ins.Physical.GuideNoEnoughPhysical > 0)
            {
                Energy_Add.GetComponent<Button>().enabled = true;
                Energy_Add.GetComponent<Image>().material = null;
            }
            else
            {
                Energy_Add.GetComponent<Button>().enabled = false;
                Energy_Add.GetComponent<Image>().material = GrayUI;
            }

            // Green is used only when stamina exceeds the maximum, as in 130/100; exactly 100/100
            // stays plain. The text is written to the friend-home or own-home label depending on
            // isNoMyHome.
            if (Client.Ins.Player.GetStamina() > Client.Ins.Player.GetMaxStamina())
            {
                if (Client.Ins.Home.Vo.isNoMyHome)
                {
                    FriendHome_Text_Energy.text = "<color=\"#69FF2A\">" + Client.Ins.Player.GetStamina() + "</color>" + "/" +
                                                  Client.Ins.Player.GetMaxStamina();
                }
                else
                {
                    text_Energy.text = "<color=\"#69FF2A\">" + Client.Ins.Player.GetStamina() + "</color>" + "/" +
                                       Client.Ins.Player.GetMaxStamina();
                }
            }
            else
            {
                if (Client.Ins.Home.Vo.isNoMyHome)
                {
                    FriendHome_Text_Energy.text =
                        Client.Ins.Player.GetStamina() + "/" + Client.Ins.Player.GetMaxStamina();
                }
                else
                {
                    text_Energy.text = Client.Ins.Player.GetStamina() + "/" + Client.Ins.Player.GetMaxStamina();
                }
            }

            RefreshPowerTimeLeft();
        }

        /// <summary>
        /// 刷新当前体力值与恢复时间
        /// </summary>
        private void RefreshPowerTimeLeft()
        {
            // Below maximum stamina the countdown is shown and updated. Visibility is switched by
            // scaling TimeTip between one and zero rather than deactivating it.
            if (Client.Ins.Player.GetStamina() < Client.Ins.Player.GetMaxStamina())
            {
                if (TimeTip.localScale == Vector3.zero)
                {
                    TimeTip.localScale = Vector3.one;
                }

                if (Client.Ins.Home.Vo.isNoMyHome)
                {
                    FriendHome_Text_TimeTip.text =
                        SUtility.Kit_NumToTime(Client.Ins.Player.GetStaminaRestoreNextTime());
                }
                else
                {
                    text_TimeTip.text = SUtility.Kit_NumToTime(Client.Ins.Player.GetStaminaRestoreNextTime());
                }
            }
            else //满体力
            {
                if (TimeTip.localScale == Vector3.one)
                {
                    TimeTip.localScale = Vector3.zero;
                }
            }
        }


        //设置金币钻石
        void RefreshCoinDiamond()
        {
            PlayerModule _player = Client.Ins.Player;
            text_Coin.text = _player.Coin.ToString();
            text_Diamond.text = _player.Diamond.ToString();
        }

        /// <summary>
        /// 检查创意星球解锁
        /// </summary>
        private void CheckStarDesignUnlock()
        {
            // An unlock is attempted only while still locked and when the call-for-ideas level is
            // 16 or higher. UnlockTime is stamped with the current time only when CheckUnlock
            // actually flips IsUnlock.
            if (Client.Ins.HomeStarDesign.IsUnlock == false && Client.Ins.HomeCallForIdeas.CurLevel > 15)
            {
                Client.Ins.HomeStarDesign.CheckUnlock();
                if (Client.Ins.HomeStarDesign.IsUnlock)
                {
                    Client.Ins.HomeStarDesign.UnlockTime = SUtility.Stamp_NowDateTime;
                }
            }
        }

        /// <summary>
        /// 刷新创意星球
        /// </summary>
        public void RefreshStarDesign(bool isFirstOpen = false)
        {
            CheckStarDesignUnlock();
            // There are three outcomes. Locked hides the button. Unlocked but not yet announced
            // hides it and shows the unlock dialog; HasShowUnlock is not changed here. Announced
            // shows the button and fetches season data.
            if (Client.Ins.HomeStarDesign.IsUnlock)
            {
                if (Client.Ins.HomeStarDesign.HasShowUnlock)
                {
                    StarDesign.SetActive(true);
                    // When the season data arrives, the start and end stamps are converted and
                    // registered as the HomeStarDesign limited-time activity window.
                    Client.Ins.HomeStarDesign.GetContextQueToNet(() =>
                    {
                        long startTimeStamp = Client.Ins.HomeStarDesign.SeasonStartTime;
                        long endTimeStamp = Client.Ins.HomeStarDesign.SeasonEndTime;
                        System.DateTime startTime = startTimeStamp.ToDateTime();
                        System.DateTime endTime = endTimeStamp.ToDateTime();
                        ActivityModule.SetTimeLimitedActivity(ActivityType.HomeStarDesign,
                            startTime, endTime);
                    });

                    if (isFirstOpen)
                    {
                        OpenHomeStarDesignMainDialog(true);
                    }
                }
                else
                {
                    StarDesign.SetActive(false);
                    HomeStarDesignUnlockDialog.Show();
                }
            }
            else
            {
                StarDesign.SetActive(false);
            }
        }

        /// <summary>
        /// 刷新家园本身的创意征集
        /// </summary>
        public void RefreshCallForIdeas()
        {
            // Hidden first, so the button stays off while call-for-ideas is locked.
            goCallForIdeas.SetActive(false);
            if (Client.Ins.HomeCallForIdeas.isUnLock)
            {
                // On the first unlock (Guide28 neither staying nor finished), the button only
                // appears in the dialog's close callback. That callback also activates Guide28 and
                // queues guide 27.
                if (!Client.Ins.Guide.Guide28.IsStayGuide() && !Client.Ins.Guide.Guide28.IsGuideEnd())
                {
                    HomeCallForIdeasUnlockDialog.Show(() =>
                    {
                        goCallForIdeas.SetActive(true);
                        Client.Ins.Guide.Guide28.SetActive();
                        Client.Ins.DialogQueue.Enqueue(() => { Client.Ins.Guide.JudgeIsGuiding(27); },
                            DialogType.Guide, "创意征集", false);
                    });
                }
                else
                {
                    goCallForIdeas.SetActive(true);
                }
            }
        }

        /// <summary>
        /// 打开创意星球主界面
        /// </summary>
        public void OpenHomeStarDesignMainDialog(bool isFirstOpen = false)
        {
            // When isTomorrow is set, the server season is checked first. The dialog opens only if
            // the server's day differs from CurDay, which also clears isTomorrow; otherwise a
            // "starting" tip is shown. A failed request does nothing.
            if (Client.Ins.HomeStarDesign.isTomorrow)
            {
                Client.Ins.NewNetWork.Req("Design.GetSeason", null, false, (ret) =>
                {
                    if (ret.Success)
                    {
                        if (ret.Ret.OptObject()["day"].OptInt() !=
                            Client.Ins.HomeStarDesign.CurDay)
                        {
                            Client.Ins.HomeStarDesign.isTomorrow = false;
                            HomeStarMainDialog.Show(isFirstOpen);
                        }
                        else
                        {
                            CommonTip.Show(LocalizedUtil.T("HomeStar_DesignStarting"));
                        }
                    }
                });
            }
            else
            {
                HomeStarMainDialog.Show(isFirstOpen);
            }
        }

        private void RefreshFriendLevel()
        {
            Client.Ins.Player.LoadAvatar(FriendHome_Img_Head, Client.Ins.Home.Vo.CurHomeUserData.Avatar);
            FriendHome_Txt_Level.text = "LV." + Client.Ins.Home.Vo.FriendLevel;
        }

        /// <summary>
        /// 刷新吃蛋糕次数
        /// </summary>
        void RefreshEatCakeNum()
        {
            // The denominator 3 is fixed here, not read from data.
            FriendHome_Txt_EatCakeNum.text = Client.Ins.Home.Vo.eatCakeTime.ToString() + "/3";
        }

        /// <summary>
        /// 刷新装修按钮
        /// </summary>
        public void RefreshDecorateBtn()
        {
            int _num = Client.Ins.Home.GetNewDecorateTagNum();
            // The badge shows only for a positive count; the number text is written even when it
            // is zero.
            Decorate_NewTag.SetActive(_num > 0);
            txt_NewDecorateNum.text = _num.ToString();
        }

        /// <summary>
        /// 刷新好友按钮的显示状态
        /// </summary>
        public void RefreshFriendActive()
        {
            DecoratePosInfo posInfo = Client.Ins.Home.GetDecoratePosInfo(1801004); //公寓一楼
            // The friend button follows the unlock state of that decorate position.
            FriendBtn.gameObject.SetActive(posInfo.IsUnlock);
        }

        /// <summary>
        /// 刷新好友按钮的红点
        /// </summary>
        public void RefreshFriendNewTag()
        {
            // Both badges share one condition, so the own-home and friend-home friend buttons
            // always agree.
            if (Client.Ins.Friend.ApplyFriendMap.Count > 0)
            {
                FriendBtn_NewTag.SetActive(true);
                FriendBtn_AtFriendHome_NewTag.SetActive(true);
            }
            else
            {
                FriendBtn_NewTag.SetActive(false);
                FriendBtn_AtFriendHome_NewTag.SetActive(false);
            }
        }

        /// <summary>
        /// 刷新房间的解锁状态
        /// </summary>
        void RefreshRoomLockState()
        {
            // Only in HomeScene, where HomeManager rooms are loaded. Each room whose UnlockLevel
            // is at or below the home level is unlocked. For example, at level 3 a room with
            // UnlockLevel 3 qualifies.
            if (EffectManager.Ins.sceneType == LoadingScene.HomeScene)
            {
                foreach (var roomData in Client.Ins.Home.Config.RoomDataDict)
                {
                    if (Client.Ins.Home.Vo.Level >= roomData.Value.UnlockLevel)
                    {
                        RoomInfo roomInfo = Client.Ins.Home.GetRoomInfo(roomData.Key);
                        // The flag and the stat event change only on the first transition, so the
                        // event fires once per room. UnlockRoom on the scene object still runs on
                        // every refresh.
                        if (!roomInfo.IsUnlock)
                        {
                            roomInfo.IsUnlock = true;
                            GameClient.StatEvent.Room_Unlock?.Trigger("room_unlock_id", roomInfo.RoomID);
                        }

                        HomeManager.Ins.GetRoom(roomInfo.RoomID).UnlockRoom();
                    }
                }
            }
        }

        /// <summary>
        /// 刷新总置换值
        /// </summary>
        public void RefreshTotalExchangePoint()
        {
            text_Per.text = Client.Ins.Home.Vo.ExchangePoint.ToString();
        }
        
        /// <summary>
        /// 刷新吃蛋糕次数
        /// </summary>
        void RefreshPermutation()
        {
            // Asynchronously fetches the steal-cake count and shows it out of 3. The Unity bool
            // check skips the write if the text object has been destroyed before the reply
            // arrives.
            Client.Ins.NewNetWork.Req("User.getStealCakeNum", null, false, (ret) =>
            {
                if (ret.Success)
                {
                    int _eatCakeTime = ret.Ret.OptInt();
                    if (text_CakePont)
                    {
                        text_CakePont.text = _eatCakeTime.ToString() + "/3";
                    }
                }
            });
        }

        #endregion

        void Update()
        {
            // Energy work is throttled by powerTimer. The shop refresh time and shop red dot are
            // evaluated every frame.
            RefreshEnergyTimer();
            Client.Ins.Shop.SetHomeShopRefreshTime();

            if (Client.Ins.Shop.RrefreshMainRedDot())
            {
                Shop_Tip.SetActive(true);
                Shop_Light.SetActive(true);
            }
            else
            {
                Shop_Tip.SetActive(false);
                Shop_Light.SetActive(false);
            }
        }

        #region 体力

        public void OnBtnPhysicalTipClick()
        {
            // Ignored while visiting a friend. Otherwise Guide4 and Guide5 are advanced before the
            // shop may open, so tutorial progress happens even when the shop stays closed.
            if (Client.Ins.Home.Vo.isNoMyHome)
            {
                return;
            }

            Client.Ins.Guide.Guide4.CheckGuideUpStep();
            Client.Ins.Guide.Guide5.CheckGuideUpStep();
            if (Client.Ins.Physical.GuideNoEnoughPhysical > 0)
            {
                PhysicalShopDialog.Show();
            }
        }

        void RefreshEnergyTimer()
        {
            // Counts down by deltaTime and acts once it reaches zero, then resets to 1. At 60 fps
            // that is roughly one countdown refresh every 60 frames.
            if (powerTimer <= 0)
            {
                if (Client.Ins.Player._strength.IsRestoring)
                {
                    RefreshPowerTimeLeft();
                }

                powerTimer = 1;

                // The energy red dot is updated only when GuideNoEnoughPhysical is 2 or more;
                // below that, Energy_Tip keeps its current state.
                if (Client.Ins.Physical.GuideNoEnoughPhysical >= 2)
                {
                    Energy_Tip.SetActive(Client.Ins.Physical.RrefreshMainRedDot());
                }
            }
            else
            {
                powerTimer -= Time.deltaTime;
            }
        }

        #endregion

        #region 等级

        public void OnBtnLevelClick()
        {
            HideGuideDialogs();
            // NextGuiding is passed as the upgrade dialog's callback, so tutorial progress waits
            // for that dialog.
            HomeUpgradeDialog.Show(() => { NextGuiding(); });
        }

        #endregion

        #region 商店

        /// <summary>
        /// Same flow as OnBtnPhysicalTipClick, but without the friend-home check.
        /// </summary>
        public void OnBtnStrengthShopClick()
        {
            Client.Ins.Guide.Guide4.CheckGuideUpStep();
            Client.Ins.Guide.Guide5.CheckGuideUpStep();
            if (Client.Ins.Physical.GuideNoEnoughPhysical > 0)
            {
                PhysicalShopDialog.Show();
            }
        }

        public void OnBtnCoinShopClick()
        {
            //返回的时候避免叠加，把show都放在OnBackClick后面了
            if (SingleUiBehaviour<DiamondShopDialog>.Ins)
            {
                // If the diamond shop is open, it is closed first and the coin shop opens in the
                // close callback. In both paths, coins replace the cake counter until OnUIResume
                // restores it.
                SingleUiBehaviour<DiamondShopDialog>.Ins.OnClickBack(() =>
                {
                    coins.gameObject.SetActive(true);
                    cakePont.gameObject.SetActive(false);
                    CoinShopDialog.Show();
                });
            }
            else
            {
                coins.gameObject.SetActive(true);
                cakePont.gameObject.SetActive(false);
                CoinShopDialog.Show();
            }
        }

        public void OnBtnDiamondShopClick()
        {
            if (SingleUiBehaviour<CoinShopDialog>.Ins)
            {
                // Mirror of OnBtnCoinShopClick: an open coin shop is closed before the diamond
                // shop opens.
                SingleUiBehaviour<CoinShopDialog>.Ins.OnClickBack(() =>
                {
                    coins.gameObject.SetActive(true);
                    cakePont.gameObject.SetActive(false);
                    DiamondShopDialog.Show();
                });
            }
            else
            {
                coins.gameObject.SetActive(true);
                cakePont.gameObject.SetActive(false);
                DiamondShopDialog.Show();
            }
        }

        public void OnBtnShop()
        {
            HideGuideDialogs();
            HomeShopDialog.Show();
        }

        #endregion

        #region 客户端按钮

        /// <summary>
        /// 拍照
        /// </summary>
        public void OnBtnPhotoClick()
        {
            // The null is cast to Dictionary to pick that Trigger overload; no parameters are
            // sent.
            GameClient.StatEvent.Camera_Click.Trigger((Dictionary<string, object>)null);
            HomePhotoBoard.Show();
        }

        /// <summary>
        /// 点击设置
        /// </summary>
        public void OnBtnSettingClick()
        {
            SettingDialog.Show();
        }

        public void OnBtnAnnounceClick()
        {
            // The Preview tab opens only when there are no announcement red points but some
            // preview ones. For example, 0 and 2 opens Preview, while 1 and 2 opens Announce.
            if (Client.Ins.FeatureManual.AnnounceRedPointCount <= 0 && Client.Ins.FeatureManual.PreviewRedPointCount > 0)
            {
                HotUpdateUIManager.ShowUIDialog("AnnounceDialog", (int)AnnounceTagType.Preview, false);
            }
            else
            {
                HotUpdateUIManager.ShowUIDialog("AnnounceDialog", (int)AnnounceTagType.Announce, false);
            }
        }

        /// <summary>
        /// 点击返回按钮
        /// </summary>
        public void OnBtnBackClick()
        {
            Debug.Log("家园回到游戏");
            // Disabled so a second click cannot start another scene load while this one runs.
            btnBackMain.GetComponent<Button>().enabled = false;
            UIMod<ModMenu>.Ins.BackTo(null, true);
            if (TipsManager.Ins)
            {
                TipsManager.Ins.DespawnUITip();
            }

            // Guide1 is stepped and IsReload set before TileScene loading starts.
            Client.Ins.Guide.Guide1.UpStep(1);
            LoadingDialog.OnShow();
            Client.IsReload = true;
            LoadingDialog.Ins.StartLoad(
                "TileScene",
                LoadingScene.TileScene,
                (isSuccess) =>
                {
                    if (isSuccess)
                    {
                        // The coroutine runs on Client.Ins rather than this board, so it is not
                        // tied to the board whose UI was just backed out.
                        Client.Ins.StartCoroutine(NextGuide1());
                    }
                },
                1,
                true
            );
        }

        public void OnBtnDrawCardClick()
        {
            HotUpdateUIManager.ShowUIDialog("DrawCardDialog");
        }
        
        private IEnumerator NextGuide1()
        {
            // Half a second after the scene loads, Guide1 is re-checked only if the tutorial is at
            // big step 0.
            yield return new WaitForSeconds(0.5f);
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                Client.Ins.Guide.Guide1.CheckGuide();
            }
        }

        /// <summary>
        /// 点击装修
        /// </summary>
        public void OnBtnDecorateClick()
        {
            HideGuideDialogs();
            HomeDecorateBoard.Show();
            NextGuiding();
        }

        //点击售卖按钮
        public void OnBtnSell()
        {
            HideGuideDialogs();

            // At tutorial big step 8, the sell board opens in its Guide mode.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                HomeDecorateSellBoard.Show(HomeDecorateSellBoard.SellDecorateType.Guide);
            }
            else
            {
                HomeDecorateSellBoard.Show();
            }

            // Tutorial advance is delayed 0.5 seconds, after the sell board is shown.
            Utility.Ins.Delay(() => { NextGuiding(); }, 0.5f);
        }

        //点击明星赛
        public void OnBtnStarDesignClick()
        {
            // Same season-day check as OpenHomeStarDesignMainDialog, without the first-open flag.
            if (Client.Ins.HomeStarDesign.isTomorrow)
            {
                Client.Ins.NewNetWork.Req("Design.GetSeason", null, false, (ret) =>
                {
                    if (ret.Success)
                    {
                        if (ret.Ret.OptObject()["day"].OptInt() !=
                            Client.Ins.HomeStarDesign.CurDay)
                        {
                            Client.Ins.HomeStarDesign.isTomorrow = false;
                            HomeStarMainDialog.Show();
                        }
                        else
                        {
                            CommonTip.Show(LocalizedUtil.T("HomeStar_DesignStarting"));
                        }
                    }
                });
            }
            else
            {
                HomeStarMainDialog.Show();
            }
        }

        public void OnBtnCallForIdeasClick()
        {
            // If Guide28 is waiting, its other pages are closed before the map board opens.
            if (Client.Ins.Guide.Guide28.IsStayGuide())
            {
                Client.Ins.Guide.Guide28.CloseOtherPage();
            }

            HomeCallForIdeasMapBoard.Show();
        }

        public void OnBtnFriend()
        {
            GameClient.StatEvent.Friends_Open.Trigger((Dictionary<string, object>)null);
            HideGuideDialogs();
            FriendDialog.Show(FriendDialogType.FriendList);
        }

        public void OnBtnLike()
        {
            // Only a successful like plays the particle effect and greys the button.
            // RefreshLike(true) also re-fetches the count.
            Client.Ins.Friend.OnClickLike(true, ret =>
            {
                if (ret)
                {
                    AnimLike.Play();
                    RefreshLike(true);
                }
            });
        }

        /// <summary>
        /// 设置是否已经点赞
        /// </summary>
        /// <param name="setGrey"></param>
        public void RefreshLike(bool setGrey)
        {
            //不能给自己点赞
            ImgBtnLike.transform.parent.gameObject.SetActive(Client.Ins.Home.Vo.isMyFriend);
            // The like widget is shown only for a friend's home.
            ObjLike.SetActive(Client.Ins.Home.Vo.isMyFriend);
            UGUIGrey.SetGreyMaterail(ImgBtnLike, setGrey);
            // The like count for the visited user arrives asynchronously and is written only on
            // success.
            Client.Ins.Friend.GetLikeNum((ret, num) =>
            {
                if (ret)
                {
                    TxtLikeNum.text = $"{num}";
                }
            }, Client.Ins.Home.Vo.CurHomeUserID);
        }
        
        /// <summary>
        /// Runs on EventOnTomorrow in both modes, removing the grey so a new like is possible.
        /// </summary>
        public void RefreshTomorrowLike(ClientEvent clientEvent, object[] arguments)
        {
            RefreshLike(false);
        }

        private void RefreshMyLike()
        {
            // Passes null as the user ID, where RefreshLike passes the visited user's ID, and
            // writes to the own-like label.
            Client.Ins.Friend.GetLikeNum((ret, num) =>
            {
                if (ret)
                {
                    TxtLikeMyNum.text = $"{num}";
                }
            }, null);
        }

        #endregion

        /// <summary>
        /// Returns whichever friend button belongs to the current mode, own home or friend's home.
        /// </summary>
        public Transform GetCurrentFriendBtn()
        {
            if (Client.Ins.Home.Vo.isNoMyHome)
            {
                return FriendBtn_AtFriendHome;
            }
            else
            {
                return FriendBtn;
            }
        }

        #region 好友家

        /// <summary>
        /// 返回自己的家
        /// </summary>
        public void OnBtnBackToSelfHomeClick()
        {
            Debug.Log("回到自己家");

            if (TipsManager.Ins)
            {
                TipsManager.Ins.DespawnUITip();
            }

            HideGuideDialogs();
            // The home is switched back before the UI is unwound and HomeScene reloads. No
            // completion callback is given.
            Client.Ins.Home.BackToSelfHome();
            UIMod<ModMenu>.Ins.BackTo(null, true);
            LoadingDialog.OnShow();
            LoadingDialog.Ins.StartLoad("HomeScene", LoadingScene.HomeScene, null, 1, true);

            // The eat-cake stat fires only at tutorial big step 20, but Guide21 is stepped on
            // every return.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 20)
            {
                GameClient.StatEvent.Novice_Guide_Eat_Cake.Trigger((Dictionary<string, object>)null);
            }

            Client.Ins.Guide.Guide21.UpStep(1);
        }

        #endregion

        #region  引导

        public void DelayCheckDialogQueue()
        {
            // Runs on Client.Ins so the deferred dequeue does not depend on this board staying
            // alive.
            Client.Ins.StartCoroutine(CheckDialogQueue());
        }

        IEnumerator CheckDialogQueue()
        {
            // yield return 0 waits one frame before the next queued dialog is tried.
            yield return 0;
            Client.Ins.DialogQueue.TryDequeue();
        }

        //隐藏弹窗
        void HideGuideDialogs()
        {
            // Outside a tutorial, existing masks and tips are left alone.
            if (Client.Ins.Guide.IsGuiding)
            {
                if (SingleUiBehaviour<BlackTipMask>.Ins)
                {
                    SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
                }

                if (TipsManager.Ins)
                {
                    TipsManager.Ins.DespawnUITip();
                }
            }
        }

        //下一步引导
        void NextGuiding()
        {
            // Only big steps 8 and 10 advance a guide (Guide9 and Guide11); any other step does
            // nothing.
            if (Client.Ins.Guide.IsGuiding)
            {
                if (Client.Ins.Guide.NowGuidingBigStep == 8)
                {
                    Client.Ins.Guide.Guide9.UpStep(1);
                    Client.Ins.Guide.Guide9.CheckGuide();
                }

                if (Client.Ins.Guide.NowGuidingBigStep == 10)
                {
                    Client.Ins.Guide.Guide11.UpStep(1);
                    Client.Ins.Guide.Guide11.CheckGuide();
                }
            }
        }

        #endregion
    }
}
