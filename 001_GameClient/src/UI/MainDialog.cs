/*
 * Main game HUD. OnUIShow recomputes play counters, registers model-event listeners, refreshes the
 * widgets, and runs one-off checks that queue dialogs for the world tree, first charge, month
 * card, pass card and several guides. Update then re-evaluates most button visibilities every
 * frame, hiding many of them while a guide runs. It also runs a one-second tick for the world tree
 * countdowns and the pass RemainTime, and a 30-second tick for CorrectStopBuy. Pass card state is
 * fetched asynchronously through GetGamePassInfo and applied by RenovateInfo or RefrePassCardInfo.
 * Listeners added in EventRegister are removed by EventRemove in OnUIClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;
using GameClient.DiscountGift;

namespace UI
{
public class MainDialog : SingleUiBehaviour<MainDialog>
{
    /// <summary>
    /// Used together with disabling EasyTouch to block clicks; see SetClickMaskState, which
    /// OnUIShow calls so the dialog starts unmasked.
    /// </summary>
    public GameObject ClickMask;
    #region 引导需要的所有对象
    [Header("引导需要的所有对象")]
    public GameObject guide_Experience;
    public GameObject guide_Level;
    public GameObject guide_Woker;
    public GameObject guide_Energy;
    public GameObject guide_Key;
    public GameObject guide_Coin;
    public GameObject guide_Diamond;
    public GameObject guide_Options;
    public GameObject guide_Order;
    public GameObject guide_Atlas;
    public GameObject guide_Task;
    public GameObject guide_Shovel;
    public GameObject guide_Reward;
    public GameObject guide_DailyTask;
    public GameObject taskNode;
    public Transform taskPoint2;
    #endregion 引导需要的所有对象

    #region 庄园等级
    [Header("庄园等级")]
    public Slider slider_HomeExp;
    public Text txt_HomeLevel;
    public Text txt_HomeLevelExperience;
    public GameObject obj_HomeUpgrade;
    #endregion 庄园等级

    #region 等级
    [Header("等级")]
    public Transform experience;
    public Text text_Experience;
    public Image Img_Experience;
    public Text text_Level;
    public Slider SExperience;
    public Transform ExperienceEndPos;
    public Transform trans_EffAddExp;
    public Image ImgAvatar;
    public Image ImgAvatarFrame;
    public GameObject ImgAvatarRed;
    #endregion 等级

    #region 工人
    [Header("工人")]
    public Transform Worker;
    public Text text_Worker;
    #endregion 工人

    #region 体力
    [Space(30)]
    [RenameAttr("体力")]
    public Energy energy;
    #endregion 体力

    #region 钥匙
    [Header("钥匙")]
    public Transform Keys;
    public Text text_Key;
    public Transform KeyEndPos;
    #endregion 钥匙

    #region 金币
    [Space(30)]
    [RenameAttr("金币")]
    public Coin coin;
    #endregion 金币

    #region 钻石
    [RenameAttr("钻石")]
    [Space(30)]
    public Diamond diamond;
    #endregion 钻石

    #region 副岛
    [Header("副岛")]
    public Transform SubIsland;
    public Transform SubAction;
    #endregion 副岛

    #region 订单
    [Header("订单")]
    public Transform Collection;
    public Animator Anim_Order;
    #endregion 订单

    #region 商店
    [Header("商店")]
    public GameObject ShopNode;
    public GameObject ShopRedTip;
    #endregion 商店

    #region 图鉴
    [Header("图鉴")]
    public GameObject SpriteMapNode;
    public GameObject SpriteMapRedTip;
    #endregion 图鉴

    #region 奖励
    [Header("奖励")]
    public Transform Reward;
    public Image RewardIcon;
    #endregion 奖励

    #region 庄园
    [Header("庄园")]
    public Transform Home;
    public Transform HomeEndPos;
    #endregion 庄园

    #region 扫把
    [Header("扫把")]
    public Button Btn_Shovel;
    #endregion 扫把

    #region VIP
    [Header("VIP")]
    public Transform VIPStar;
    public Text VIPLabel;
    public GameObject VIPLabelParent;
    public GameObject VIPRedPoint;
    #endregion VIP

    #region 活动
    [Header("活动")]
    public RectTransform activity;
    [RenameAttr("活动红点")]
    public RectTransform activityRedHot;
    #endregion 活动

    #region 新手礼包
    [Header("新手礼包")]
    public RectTransform firstCharge;
    [RenameAttr("新手礼包红点")]
    public RectTransform firstChargeRedHot;
    [RenameAttr("新手礼包红点动画")]
    public Animation firsetChargeRedHotAnim;
    #endregion 新手礼包

    #region 限购礼包
    [Header("限购礼包")]
    public RectTransform stopBuyCharge;
    [RenameAttr("限购礼包红点动画")]
    public Animation stopBuyRetHotAnim;
    [RenameAttr("限购礼包折扣图标")]
    public Transform stopBuyOffIcon;
    #endregion 限购礼包

    #region 月卡
    [Header("月卡")]
    public RectTransform monthCard;
    [RenameAttr("月卡红点动画")]
    public Animation monthCardRetHotAnim;
    public GameObject Text_Vip;
    public GameObject Text_Using;
    #endregion 月卡

    #region 月卡组合礼包
    [Header("月卡组合礼包")]
    public RectTransform monthCardCombination;
    public Text Txt_CombinationTime;
    public Text text_monthCardFreeRemainTime;
    #endregion 月卡组合礼包

    #region 冰霜礼包
    [Header("冰霜礼包")]
    public GameObject goBtnIceGift;
    #endregion 冰霜礼包

    #region 七日赠礼
    [Header("七日赠礼")]
    public GameObject sevenDayGift;
    #endregion 七日赠礼

    #region 梦幻家居
    [Header("梦幻家居")]
    public GameObject goBtnDrawCard;
    #endregion 梦幻家居

    #region 通行证
    [Header("通行证")]
    public Transform PassCard;
    public Transform RemainTimeBG;
    public Transform RedPoint;
    public Transform PassBox;
    public Transform PassMerge;
    public Transform PassOrder;
    public RectTransform PassCardBar;
    public Text Text_PassCardLeftTime;
    public Text Text_PassCardLevel;
    public Text Text_PassCardProgress;
    #endregion 通行证

    #region Pass卡状态
    /// <summary>
    /// Last state read from the pass info response. PassCardActive and PrePassCardActive in Update
    /// show their buttons only for Playing and PreOpen respectively.
    /// </summary>
    public EPassCardState PassCardState;
    /// <summary>
    /// Remaining pass time, taken from the response's endTime. Each one-second tick in Update
    /// lowers it by 1 and clamps it at 0, and the value is displayed through Kit_NumToHour.
    /// </summary>
    public int RemainTime;
    int PassType;
    #endregion Pass卡状态

    #region 预开启通行证
    [Header("预开启通行证")]
    public Transform PreOpen;
    public Text Text_PreRemainTime;
    /// <summary>
    /// Ticket type of the upcoming pass, read from the response's 'type' with 1 as the default, and
    /// passed to PrePassCardDialog.
    /// </summary>
    GoldenTicketType PreGoldenTicketType;
    #endregion 预开启通行证

    #region 商店刷新时间相关
    /// <summary>
    /// Set by CalcShopRefreshTime once the shop refresh end time has passed.
    /// </summary>
    public bool IsShopTimeEnd;
    #endregion

    #region 每日任务
    [Header("每日任务")]
    public GameObject DailyTask;
    public GameObject DailyTaskArrow;
    [RenameAttr("每日任务红点")]
    public RectTransform dailyTaskRedHot;
    #endregion

    #region 任务
    [Header("任务")]
    public MainTask mainTask;
    #endregion

    #region 限时折扣礼包
    [Header("限时折扣礼包")]
    public GameObject discountGift;
    public Text discountGiftTime;
    public Text discountGiftOffText;
    public GameObject discountGiftOffIcon;
    #endregion

    #region 自选礼包
    [Header("自选礼包")]
    public GameObject customBundle;
    public Text customBundleTime;
    public Text customBundleOffText;
    public GameObject customBundleOffIcon;
    #endregion

    #region 地标快捷入口
    [Header("地标快捷入口")]
    public GameObject ObjBuildingIcon;
    #endregion

    #region 功能手册
    [Header("功能手册")]
    public GameObject ObjPreviewEntrance;
    public GameObject PrefabPreviewLock;
    private GameObject _previewLock;
    #endregion

    #region 工会
    [Header("工会")]
    public GameObject guild;
    #endregion

    public float x;
    public float y;

    /// <summary>
    /// Set once RenovateInfo has queued the reward overview. It stops Update from also auto-showing
    /// the pass-end popup.
    /// </summary>
    bool IsAutoShowOverView;

    #region 连续充值
    [Header("连续充值")]
    public GameObject goRecharge;
    public GameObject goRechargeRed;
    #endregion

    #region 世界之树
    [Header("世界之树")]
    public GameObject goWorldTree;
    public GameObject goWorldTreeRed;
    #endregion

    /// <summary>
    /// Holds the group returned by the latest Cover call in Show.
    /// </summary>
    public static UIGroup mainDialogUIGroup;
    /// <summary>
    /// Covers the screen with the main dialog. isFromHome arrives as args[0] in OnUIShow and
    /// decides whether unfinished guides are checked.
    /// </summary>
    public static void Show(bool isFromHome = false)
    {
        mainDialogUIGroup = UIMod<ModMenu>.Ins.Cover(new string[]
        {
            "UI/MergeForest/MainDialog"
        }, false,isFromHome);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        Client.Ins.Game.CalcPlayDays();
        Client.Ins.Game.CalcPlayDaysReal();
        Client.Ins.Game.CalcSweetDays();
        Client.Ins.Guild.RefreshGuildReqRedPoint();
        Client.Ins.Mail.StartUpdate();
        Client.Ins.FeatureManual.CheckPreviewUnlockState();
        // Creates the preview lock object that RefreshPreviewLock needs further down, so it has to
        // come first.
        InitPreviewLock();
        FeatureManualModule.EventOnRefreshRedPoint.Trigger();

        // Starts unmasked with EasyTouch enabled, then registers the listeners that EventRemove
        // undoes in OnUIClose.
        SetClickMaskState(false);
        EventRegister();

        // args[0] is isFromHome. When it is false, the guide check runs in the callback passed to
        // GetTileSeceneTrans; when it is true, no callback is passed and no guide check is made.
        if (!(bool)args[0])
        {
            Singleton<FX.EffectManager>.Ins.GetTileSeceneTrans(() =>
            {
                Client.Ins.Guide.CheckUndoneGuide();
  
            });
        }
        else
        {
            Singleton<FX.EffectManager>.Ins.GetTileSeceneTrans();
        }
        RefreshBtnWho();
        RefreshHomeLevel();
        RefreshExperience();
        Refreshworker();
        RefreshKeys();
        ShopRedTipState();
        RefreshSpawnShopUI();
        SpriteMapRedTipState();
        RefreshCharges();
        RefreshMonthCard();
        RefreshMonthCardCombination();
        RefreshVIP();

        RefreshSevenDayGift();

        RefreshPreviewLock();
        RefreshGuild();

        // The pass state is only requested outside a guide. When IsFirstOpenPassCard is true, a
        // running pass does not queue PassCardDialog.
        if (!Client.Ins.Guide.IsGuiding)
        {
            RenovatePassCardState(Client.Ins.MergeForest.IsFirstOpenPassCard);
        }
        RenewPassCardRedPoint();



        Singleton<FloaterManager>.Ins.CreateGoods();
        ShowDailyTaskBtn();
        DanceCoinIsOpen();
        JudgeOldPlayerStartSeven();

        ShowMonthCardUsed();
        ShowMonthCardUsed72();
        Client.Ins.Shop.CheckAndOpenContinuousRecharge();

        JudgeHomeStarDesignIsOpen();
        Client.Ins.SweetInvention.InitData();


        Client.Ins.Book.HaveCanTransferGoods();



        // World tree flow, only once it is unlocked. The first visit opens the tree, outside
        // guides only. When the next schedule is ready, CheckCanSettle either settles or resets
        // the schedule. Otherwise, a growing tree without its map item queues the open dialog. A
        // stopped tree first fires the merge event, then settles, or, if it is still stopped, is
        // marked settled and queues the preview once settling has ended.
        if (Client.Ins.WorldTree.IsUnlock())
        {
            if (!Client.Ins.WorldTree.FirstOpenedWorldTree)
            {
                if (!Client.Ins.Guide.IsGuiding)
                {
                    Client.Ins.WorldTree.FirstOpenWorldTree();
                }
            }
            else if (Client.Ins.WorldTree.IsNextScheduleReady())
            {
                Client.Ins.WorldTree.CheckCanSettle(() =>
                {
                    Client.Ins.WorldTree.Settle();
                }, () =>
                {
                    Client.Ins.WorldTree.ResetSchedule();
                });
            }
            else
            {
                if (!Client.Ins.WorldTree.IsWorldTreeGrowStop())
                {
                    if (!Client.Ins.MergeForest.IsHaveWorldTree)
                    {
                        Client.Ins.DialogQueue.Enqueue(() =>
                        {
                            TheTreeOfWorldOpenDialog.Show();
                        }, DialogType.Second, "世界树活动");
                    }
                }
                else
                {
                    MergeForestGameModule.EventOnMergeWorldTree?.Trigger();
                    Client.Ins.WorldTree.CheckCanSettle(() =>
                    {
                        Client.Ins.WorldTree.IsSettled = true;
                        Client.Ins.WorldTree.Settle();
                    }, () =>
                    {
                        if (Client.Ins.WorldTree.IsWorldTreeGrowStop())
                        {
                            Client.Ins.WorldTree.IsSettled = true;
                            if (Client.Ins.WorldTree.IsSettleEnd())
                            {
                                Client.Ins.DialogQueue.Enqueue(() =>
                                {
                                    TheTreeOfWorldPreviewDialog.Show();
                                }, DialogType.First, "世界树活动预告");
                            }
                        }
                    });
                }
            }
        }

        // Starts the queued dialogs after the world tree checks above have enqueued theirs.
        Client.Ins.DialogQueue.TryDequeue();
        Client.Ins.Shop.CorrectStopBuy();
        Client.Ins.SetInitedValue(false);
        Singleton<Utility>.Ins.AddUpdateTimer(60, () =>
        {
            Client.Ins.Shop.CorrectMonthCard();
        });
        Client.Ins.Worker.FreshWorker();

        // The first charge dialog pops automatically once per new day, because NewDay is cleared
        // before it is shown. A firstChargeGetTime count of 3 is the same count at which
        // RefreshCharges swaps the first-charge button for the stop-buy button.
        if (Client.Ins.Shop.isOpenFirstCharge && Client.Ins.Shop.firstChargeGetTime.Count != 3
            && Client.Ins.Shop.NewDay && !Client.Ins.Guide.IsGuiding)
        {
            Client.Ins.Shop.NewDay = false;
            HotUpdateUIManager.ShowUIDialog("FirstChargeDialog");
        }
        CheckAndOpenIceGift();
        CheckAndOpenDrawCard();
        CheckOpenMonthCard();

        if (!Client.Ins.Guide.IsGuiding)
        {
            UIMod<ModJumpGuide>.Ins.BackTo();
        }
        // Keeps Area990 in allUnlockArea in step with the Area10 fog. Area990 is added, with a fog
        // refresh and the VIP land event, once Area10's fog is unlocked. It is removed, with fog
        // recovery and Guide20 and Guide27 reopened, when Area10's fog is locked and Area990's own
        // fog is not unlocked.
        if (Client.Ins.MergeForest.allUnlockFogArea.Contains(GridArea.Area10) && !Client.Ins.MergeForest.allUnlockArea.Contains(GridArea.Area990))
        {
            MergeForestGameModule.EventOnRefreshFogArea?.Trigger(GridArea.Area990);
            Client.Ins.MergeForest.allUnlockArea.Add(GridArea.Area990);
            MapLockCondModule.InitVIPMapLandEvent?.Trigger();
        }
        else if (!Client.Ins.MergeForest.allUnlockFogArea.Contains(GridArea.Area10) && Client.Ins.MergeForest.allUnlockArea.Contains(GridArea.Area990))
        {
            if (!Client.Ins.MergeForest.allUnlockFogArea.Contains(GridArea.Area990))
            {
                Client.Ins.MergeForest.allUnlockArea.Remove(GridArea.Area990);
                MergeForestGameModule.EventOnRecoverFogArea?.Trigger(GridArea.Area990);
                Client.Ins.Guide.Guide20.isEnd = false;
                Client.Ins.Guide.Guide27.isEnd = false;

            }
        }
        // With both areas open and Guide27's isEnd still false, Guide27 is deactivated and marked
        // ended through IsEnd.
        if (Client.Ins.MergeForest.allUnlockFogArea.Contains(GridArea.Area10) && Client.Ins.MergeForest.allUnlockArea.Contains(GridArea.Area990) && !Client.Ins.Guide.Guide27.isEnd)
        {
            Client.Ins.Guide.Guide27.IsActive = false;
            Client.Ins.Guide.Guide27.IsEnd = true;
        }
        OpenGuide25();
        Client.Ins.Guild.CheckOpenGuide30();

        if (!Client.Ins.Guide.Guide29.IsGuideEnd()&&!Client.Ins.Guide.Guide29.IsStayGuide())
        {
            // Landmark guide: picks the first terrain building index from 1 to 4 with at least 3
            // stars. With stars 1, 3, 5 and 0 it picks 2 and queues guide 28; if no building
            // qualifies, nothing is queued.
            int buildIndex = 0;
            for (int index = 1; index <= 4; index++)
            {
                if (Client.Ins.TerrainBuilding.GetTerrainBuildingInfo(index).Star >= 3)
                {
                    buildIndex = index;
                    break;
                }
            }
            if (buildIndex > 0)
            {
                Client.Ins.Guide.Guide29.SetBuildIndex(buildIndex);
                Client.Ins.DialogQueue.Enqueue(() =>
                {
                    Client.Ins.Guide.JudgeIsGuiding(28);
                }, DialogType.Guide, "地标引导");
            }
        }
        RefreshAvatar();
        Client.Ins.Player.UnlockAvatar();
    }

    /// <summary>
    /// Calls the currency widgets' OnEnable directly, so their enable-time setup runs again when
    /// the dialog returns from being covered. It then repeats the preview-lock and avatar refresh
    /// from OnUIShow.
    /// </summary>
    public override void OnUIResume(bool fromCover)
    {
        base.OnUIResume(fromCover);
        coin.OnEnable();
        diamond.OnEnable();
        energy.OnEnable();
        Client.Ins.FeatureManual.CheckPreviewUnlockState();
        FeatureManualModule.EventOnRefreshRedPoint.Trigger();
        MergeForestGameModule.EventOnWorldTreeMap.Trigger();
        RefreshPreviewLock();
        RefreshAvatar();
    }

    private void CanOpenWorldTree(Action action = null)
    {
    }

    #region EventRegister

    /// <summary>
    /// Each Register here has a matching Remove in EventRemove. OnUIShow registers and OnUIClose
    /// removes, so any handler added here needs its removal added there too.
    /// </summary>
    private void EventRegister()
    {
        HomeModel.EventOnRefreshLevelAndExp?.Register(EventRefreshHomeLevel);
        ExperienceModule.ExpChangeEvent?.Register(EventChangeExperience);

        WorkerModule.WorkerOnChangeEvent?.Register(RefreshWorker);

        PlayerModule.EventRefreshKeys?.Register(EventRefreshKeys);
        OrderModule.EventOnOrderStateChange?.Register(EventRefreshOrder);
        SpriteMapModule.RefreshSpriteMapEvent?.Register(RefreshSpriteMapEvent);

        VIPModule.EventOnVIPLevelChange?.Register(OnRefreshVIPEvent);
        VIPModule.EventOnGetDailyReward.Register(RefreshVIPRedPoint);
        mainTask.RegisterEventListener();
    }

    private void EventRemove()
    {
        HomeModel.EventOnRefreshLevelAndExp?.Remove(EventRefreshHomeLevel);
        ExperienceModule.ExpChangeEvent?.Remove(EventChangeExperience);
        WorkerModule.WorkerOnChangeEvent?.Remove(RefreshWorker);

        PlayerModule.EventRefreshKeys?.Remove(EventRefreshKeys);
        OrderModule.EventOnOrderStateChange?.Remove(EventRefreshOrder);

        SpriteMapModule.RefreshSpriteMapEvent?.Remove(RefreshSpriteMapEvent);
        VIPModule.EventOnVIPLevelChange?.Remove(OnRefreshVIPEvent);
        VIPModule.EventOnGetDailyReward.Remove(RefreshVIPRedPoint);
        mainTask.RemoveEventListener();

    }


    #endregion

    #region EventMethod

    private void EventRefreshHomeLevel(ClientEvent clientEvent, object[] arguments)
    {
        RefreshHomeLevel();
    }

    private void RefreshWorker(ClientEvent client, object[] arguments)
    {
        Refreshworker();
    }

    /// <summary>
    /// An experience change also re-evaluates the charge and month card buttons, not just the level
    /// bar.
    /// </summary>
    private void EventChangeExperience(ClientEvent clientEvent, object[] arguments)
    {
        RefreshExperience();
        RefreshCharges();
        RefreshMonthCard();
    }

    private void EventRefreshKeys(ClientEvent clientEvent, object[] args)
    {
        RefreshKeys();
    }

    private void EventRefreshOrder(ClientEvent clientEvent, object[] args)
    {
        RefreshOrder();
    }

    private void RefreshSpriteMapEvent(ClientEvent clientEvent, params object[] args)
    {
        SpriteMapRedTipState();
    }
    private void OnRefreshVIPEvent(ClientEvent e, params object[] args)
    {
        RefreshVIP();
    }

    #endregion

    public void RefreshVIP()
    {
        VIPLabelParent.SetActive(true);
        VIPLabel.text = "VIP" + Client.Ins.Player.Me.VipLevel.Level;
        VIPStar.gameObject.SetActive(Client.Ins.Player.Me.VipLevel.Level > 0);

        RefreshVIPRedPoint();
        VIPLabelParent.SetActive(false);
        VIPLabel.gameObject.SetActive(false);
        VIPStar.gameObject.SetActive(false);
        VIPRedPoint.SetActive(false);
    }

    /// <summary>
    /// The optional parameters let it serve both as the EventOnGetDailyReward handler and as a
    /// plain call. The point shows until hasGotDailyExp is set.
    /// </summary>
    private void RefreshVIPRedPoint(ClientEvent e = null, params object[] args)
    {
        VIPRedPoint.SetActive(!Client.Ins.VIP.hasGotDailyExp);
    }

    private void RefreshHomeLevel()
    {
        // Progress is Exp over MaxExp of the current level. For example, Exp 80 and MaxExp 200
        // show '80/200' and set the slider to 0.4.
        var homeLevelData = Client.Ins.Home.GetLevelData(Client.Ins.Home.Vo.Level);
        txt_HomeLevel.text = $"{Client.Ins.Home.Vo.Level}";
        txt_HomeLevelExperience.text = $"{(float)Client.Ins.Home.Vo.Exp}/{homeLevelData.MaxExp}";
        slider_HomeExp.value = (float)Client.Ins.Home.Vo.Exp / homeLevelData.MaxExp;

        // The upgrade badge needs full exp, plus wood, stone, exchange points and island level at
        // least as high as the level requires. It is hidden again at the last level in
        // HomeLevelList. At level 1, upgrade guide 14 is queued unless Guide11 is active or
        // finished.
        if (Client.Ins.Home.Vo.Exp >= homeLevelData.MaxExp)
        {
            if (Client.Ins.Bag.AcquireItemInfo(ItemType.Wood).Amount >= homeLevelData.Wood
                && Client.Ins.Bag.AcquireItemInfo(ItemType.Stone).Amount >= homeLevelData.Stone
                && Client.Ins.Home.Vo.ExchangePoint >= homeLevelData.Flower
                && Client.Ins.Experience.NowLevel >= homeLevelData.IslandLevel)
            {
                obj_HomeUpgrade.SetActive(true);
                if (Client.Ins.Home.Vo.Level >= Client.Ins.Home.Config.HomeLevelList.Count)
                {
                    obj_HomeUpgrade.SetActive(false);
                }

                // 引导
                if (Client.Ins.Home.Vo.Level == 1)
                {
                    if (Client.Ins.Guide.Guide11.IsActive || Client.Ins.Guide.Guide11.IsEnd)
                    {
                        return;
                    }
                    Client.Ins.DialogQueue.Enqueue(() =>
                    {
                        Client.Ins.Guide.JudgeIsGuiding(14);
                    }, DialogType.Guide, "家园升级引导");
                }
            }
            else
            {
                obj_HomeUpgrade.SetActive(false);
            }
        }
        else
        {
            obj_HomeUpgrade.SetActive(false);
        }
    }

    private void RefreshExperience()
    {
        // Shows cumulative totals: exp of previous levels plus exp gained in this level, over this
        // level's total. For example, 300 + 50 over 400 shows '350/400' and fills 0.875 of both
        // bars.
        float receivedExp = Client.Ins.Experience.CurrentLevelReceivedExp();
        float levelAllExp = Client.Ins.Experience.CurrentLevelAllExp();
        int preLevelAllExp = Client.Ins.Experience.PreLevelAllExp();
        float needExp = Client.Ins.Experience.NowLevelNeedExp();

        text_Experience.text = $"{preLevelAllExp + receivedExp}/{levelAllExp}";
        text_Level.text = $"{Client.Ins.Experience.NowLevel}";
        Img_Experience.fillAmount = (preLevelAllExp + receivedExp) / levelAllExp;
        SExperience.value = (preLevelAllExp + receivedExp) / levelAllExp;
    }

    private void RefreshActivity()
    {
        // Shown outside guides when any activity is registered, and always during Guide25's
        // waiting step. The red point shows if any activity has a HasRedPoint callback that
        // returns true.
        if ((!Client.Ins.Guide.IsGuiding && ActivityModule.ActivityDurationDict.Count > 0) || Client.Ins.Guide.Guide25.IsStayGuide())
        {
            activity.gameObject.SetActive(true);
            bool flag = false;
            foreach (var item in ActivityModule.ActivityDurationDict)
            {
                if (item.Value.HasRedPoint != null && item.Value.HasRedPoint())
                {
                    flag = true;
                    break;
                }
            }
            activityRedHot.gameObject.SetActive(flag);
        }
        else
        {
            activity.gameObject.SetActive(false);
        }
    }

    private void RefreshCharges()
    {
        // At most one of the first-charge and stop-buy buttons shows. First-charge shows while
        // firstChargeGetTime has a count other than 3. Otherwise stop-buy shows while
        // stopBuyChargeStartTime is set and startTime + 259200 is still above the current stamp;
        // for example, start 1000 and now 200000 leave 60200, so it shows.
        if (!Client.Ins.Guide.IsGuiding && Client.Ins.Shop.isOpenFirstCharge)
        {
            long startTime = Client.Ins.Shop.stopBuyChargeStartTime;
            if (Client.Ins.Shop.firstChargeGetTime.Count != 3)
            {
                firstCharge.gameObject.SetActive(true);
                stopBuyCharge.gameObject.SetActive(false);
            }
            else if (startTime != 0L)
            {
                if (startTime + 259200 - SUtility.Stamp_NowDateTime > 0)
                {
                    firstCharge.gameObject.SetActive(false);
                    stopBuyCharge.gameObject.SetActive(true);
                }
                else
                {
                    firstCharge.gameObject.SetActive(false);
                    stopBuyCharge.gameObject.SetActive(false);
                }
            }
            else
            {
                firstCharge.gameObject.SetActive(false);
                stopBuyCharge.gameObject.SetActive(false);
            }

            //新手礼包红点
            bool _hasRedPoint = false;
            // The first-charge red point spins while any charge item is ChargeItemType.can.
            List<ChargeItemType> chargeItemTypes = Client.Ins.Shop.GetChargeItemType();
            for (int i = 0; i < chargeItemTypes.Count; i++)
            {
                if (chargeItemTypes[i] == ChargeItemType.can)
                {
                    _hasRedPoint = true;
                    break;
                }
            }
            firstChargeRedHot.gameObject.SetActive(_hasRedPoint);
            if (_hasRedPoint)
            {
                firsetChargeRedHotAnim.Play("RedPointRotate");
            }

            //限购礼包红点
            bool _stopBuyHasRedPoint = false;
            // The stop-buy red point and its discount icon exclude each other: a claimable extra
            // shows the spinning point and hides the icon.
            foreach (var item in Client.Ins.Shop.stopBuyExtras)
            {
                if (item == ChargeItemType.can)
                {
                    _stopBuyHasRedPoint = true;
                }
            }
            stopBuyRetHotAnim.gameObject.SetActive(_stopBuyHasRedPoint);
            stopBuyOffIcon.gameObject.SetActive(!_stopBuyHasRedPoint);
            if (_stopBuyHasRedPoint)
            {
                stopBuyRetHotAnim.Play("RedPointRotate");
            }
        }

        else
        {
            firstCharge.gameObject.SetActive(false);
            stopBuyCharge.gameObject.SetActive(false);
        }
    }

    private void RefreshMonthCard()
    {
        if (!Client.Ins.Guide.IsGuiding && Client.Ins.Shop.isOpenMonthCard)
        {
            monthCard.gameObject.SetActive(true);
            MonthCardState BuyStateS = Client.Ins.Shop.GetMonthSCardState();
            MonthCardState BuyStateB = Client.Ins.Shop.GetMonthBCardState();

            // The red point spins when either the S card or the B card can be collected.
            if (BuyStateS == MonthCardState.canGet || BuyStateB == MonthCardState.canGet)
            {
                monthCardRetHotAnim.gameObject.SetActive(true);
                monthCardRetHotAnim.Play("RedPointRotate");
            }
            else
            {
                monthCardRetHotAnim.gameObject.SetActive(false);
            }

            // The stamp used for the 'using' label is BMonthCardTrialEnd15Min while it is 0 or
            // more and MonthCardUsingEnd is false, and bMonthCardTrialEnd otherwise. The label and
            // its remaining time show while that stamp is non-zero and in the future; Text_Vip
            // shows otherwise.
            var BCardTime = (Client.Ins.Shop.BMonthCardTrialEnd15Min >= 0 && !Client.Ins.Shop.MonthCardUsingEnd)
                ? Client.Ins.Shop.BMonthCardTrialEnd15Min : Client.Ins.Shop.bMonthCardTrialEnd;
            Text_Using.SetActive(BCardTime > SUtility.Stamp_NowDateTime && BCardTime != 0);
            Text_Vip.SetActive(!Text_Using.activeSelf);
            if (Text_Using.activeSelf)
            {
                text_monthCardFreeRemainTime.text =
                    SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(BCardTime - SUtility.Stamp_NowDateTime);
            }
        }
        else
        {
            monthCard.gameObject.SetActive(false);
        }
    }

    private void RefreshMonthCardCombination()
    {
        // Visible while CombinationCardEnd is positive. CheckCombinationCard sets it to now + 3600
        // when the B card trial runs out, and to -1 when that window ends.
        if (!Client.Ins.Guide.IsGuiding && Client.Ins.Shop.CombinationCardEnd > 0)
        {
            monthCardCombination.gameObject.SetActive(true);
            Txt_CombinationTime.text =
                SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(Client.Ins.Shop.CombinationCardEnd - SUtility.Stamp_NowDateTime);
        }
        else
        {
            monthCardCombination.gameObject.SetActive(false);
        }
    }

    private void RefreshDraWCard()
    {
        if (!Client.Ins.Guide.IsGuiding && Client.Ins.Activity.IsOpenDrawCard)
        {
            goBtnDrawCard.SetActive(true);
        }
        else
        {
            goBtnDrawCard.SetActive(false);
        }
    }

    private void RefreshRecharge()
    {
        if (!Client.Ins.Guide.IsGuiding && Client.Ins.Shop.IsOpenRecharge)
        {
            goRecharge.SetActive(true);
            var isShowRed = Client.Ins.Shop.GetIsShowRechargeRed();
            goRechargeRed.SetActive(isShowRed);
        }
        else
        {
            goRecharge.SetActive(false);
        }
    }

    private void RefreshWorldTree()
    {
        if (!Client.Ins.Guide.IsGuiding && Client.Ins.WorldTree.isPreview)
        {
            goWorldTree.SetActive(true);
            var isShowRed = false;
            if (ActivityModule.ActivityDurationDict.ContainsKey(ActivityType.TreeOfWorld))
            {
                var activityDuration = ActivityModule.ActivityDurationDict[ActivityType.TreeOfWorld];
                if (activityDuration.HasRedPoint != null && activityDuration.HasRedPoint())
                {
                    isShowRed = true;
                }
            }
            goWorldTreeRed.SetActive(isShowRed);
        }
        else
        {
            goWorldTree.SetActive(false);
        }
    }

    private void CheckAndOpenIceGift()
    {
        var model = Client.Ins.HomeStarDesign;
        // The ice gift dialog opens once, because IsHaveOpenIceGift is set first. Through &&
        // short-circuiting, CheckAndStartIceGift is only evaluated after the unlock, shown-unlock
        // and guide checks pass.
        if (model.IsUnlock && model.HasShowUnlock && !Client.Ins.Guide.IsGuiding &&
            Client.Ins.Activity.CheckAndStartIceGift() && !Client.Ins.Activity.IsHaveOpenIceGift)
        {
            Client.Ins.Activity.IsHaveOpenIceGift = true;
            IceGiftPackDialog.Show();
        }
        RefreshIceGift();
    }

    private void CheckOpenMonthCard()
    {
        var model = Client.Ins.Shop;
        if (model.isOpenMonthCard &&
            !model.TodayHaveShowMonthCard
            && !Client.Ins.Guide.IsGuiding)
        {
            MonthCardDialog.Show(true);
        }
    }

    private void CheckAndOpenDrawCard()
    {
        // Sets the button once from CheckAndOpenDrawCard's result. RefreshDraWCard in Update then
        // keeps it in step with IsOpenDrawCard and the guide state.
        var isOpen = Client.Ins.Activity.CheckAndOpenDrawCard();
        goBtnDrawCard.SetActive(isOpen);
    }

    private void RefreshIceGift()
    {
        if (!Client.Ins.Guide.IsGuiding && Client.Ins.Activity.IsOpenIceGift)
        {
            goBtnIceGift.SetActive(true);
            // Once the end time has passed, IsOpenIceGift is cleared but the button stays visible
            // for this call. The next call, from Update on the following frame, hides it.
            if (Client.Ins.Activity.IceGiftEndTime - DateTime.Now.ToTimeStamp() <= 0)
            {
                Client.Ins.Activity.IsOpenIceGift = false;
            }
        }
        else
        {
            goBtnIceGift.SetActive(false);
        }
    }

    private void RefreshSevenDayGift()
    {
        sevenDayGift.SetActive(!Client.Ins.Guide.IsGuiding && Client.Ins.Activity.StartSevenDay);
    }

    void ShowMonthCardUsed()
    {
        if (!Client.Ins.Shop.isOpenMonthCard || Client.Ins.Guide.IsGuiding)
        {
            return;
        }
        // Runs every frame from Update. Once BMonthCardTrialEnd15Min is set and in the past,
        // MonthCardUsingEnd is set on the first pass, so what follows runs only once. The limit
        // dialog then opens, after RecWoker, only if neither month card is open and no limit
        // dialog exists.
        if (Client.Ins.Shop.BMonthCardTrialEnd15Min != 0 && Client.Ins.Shop.BMonthCardTrialEnd15Min < SUtility.Stamp_NowDateTime)
        {
            if (Client.Ins.Shop.MonthCardUsingEnd) return;
            Client.Ins.Shop.MonthCardUsingEnd = true;

            if (Client.Ins.Shop.GetMonthSCardIsOpen() || Client.Ins.Shop.GetMonthBCardIsOpen()) return;
            // 打开新手尝试的界面 

            if (MonthCardLimitDialog.Ins != null)
            {
                return;
            }
            Client.Ins.Worker.RecWoker();
            MonthCardLimitDialog.Show(MonthCradFrom.Main);
        }
    }

    public void ShowMonthCardUsed72()
    {
        var shop = Client.Ins.Shop;
        // Continues only once BMonthCardTrialEnd15Min is set and past. bMonthCardTrialEnd then
        // acts as a state: 0 means unset, -2 means skipped because a card was bought, and -1 is
        // set by CheckCombinationCard when the trial ran out. A future stamp hands over to
        // CheckCombinationCard.
        if (shop.BMonthCardTrialEnd15Min == 0 || (shop.BMonthCardTrialEnd15Min != 0 && shop.BMonthCardTrialEnd15Min >= SUtility.Stamp_NowDateTime))
        {
            return;
        }
        if (shop.bMonthCardTrialEnd == 0)
        {
            if (shop.bMonthCardBuys.Count > 0 || shop.sMonthCardBuys.Count > 0)
            {
                shop.bMonthCardTrialEnd = -2;
                return;
            }
        }
        if (shop.bMonthCardTrialEnd == -2)
        {
            return;
        }
        if (shop.bMonthCardTrialEnd >= SUtility.Stamp_NowDateTime)
        {
            CheckCombinationCard();
            return;
        }

        if (isShowMonthCardUsed72) return;

        // Shown at most once per dialog instance, only while bMonthCardTrialEnd is still 0, and
        // only when the login day count is at least 4 or the GM flag is set.
        if (shop.LoginDay >= 4 || GMPlayer.OpenMonthCardTrial)
        {
            if (shop.bMonthCardTrialEnd == 0 && shop.isOpenMonthCard)
            {
                isShowMonthCardUsed72 = true;
                MonthCardLimitDialog.Show(MonthCradFrom.Main, false);
            }
        }
    }



    void CheckCombinationCard()
    {
        var shop = Client.Ins.Shop;
        // Called every frame from Update and also from ShowMonthCardUsed72. Trace: trial end 1000
        // and now 1005 set bMonthCardTrialEnd to -1, set CombinationCardEnd to 4605 and show the
        // combination dialog. Once now reaches 4605, CombinationCardEnd becomes -1 and the dialog
        // is shown again if it is not open; the negative value then stops all further checks.
        if (shop.CombinationCardEnd < 0)
        {
            return;
        }

        if (shop.CombinationCardEnd > 0 && shop.CombinationCardEnd <= SUtility.Stamp_NowDateTime)
        {
            shop.CombinationCardEnd = -1;
            if (MonthCardCombinationDialog.Ins == null)
            {
                MonthCardCombinationDialog.Show();
            }
            return;
        }
        if (shop.bMonthCardTrialEnd <= 0)
        {
            return;
        }

        if (shop.bMonthCardTrialEnd <= SUtility.Stamp_NowDateTime)
        {
            shop.bMonthCardTrialEnd = -1;
            MonthCardDialog.Ins?.Fresh();

            shop.CombinationCardEnd = SUtility.Stamp_NowDateTime + 3600;
            MonthCardCombinationDialog.Show();
        }
    }


    private void RefreshKeys()
    {
        text_Key.text = Client.Ins.Player.Relic.ToString();
    }

    public void RefreshOrder()
    {
        var applicantInfos = Client.Ins.Order.GetNotFreeCharacterInfoInQueue();
        if (applicantInfos.Count == 0)
        {
            Anim_Order.SetInteger("OrderState", 0);
            Anim_Order.SetBool("BGState", false);
            return;
        }

        // The animator gets OrderState 3 if an order is Finish, 1 if a Ready order has its raw
        // materials, 2 if every order checked is in Produce, and 0 otherwise. BGState is true only
        // for 3 and 1. The loop stops at the first Finish or ready-with-materials entry; for
        // example, [Produce, Ready with materials] gives 1 and [Produce, Produce] gives 2.
        var isProduceMaterialEnough = false;
        var isRawMaterialEnough = false;
        var isNeedProduce = true;
        foreach (var applicantInfo in applicantInfos)
        {
            if (applicantInfo.OrderState == OrderCharacterState.Finish)
            {
                isProduceMaterialEnough = true;
                break;
            }

            if (applicantInfo.OrderState == OrderCharacterState.Ready && Client.Ins.Order.IsRawMaterialEnough(applicantInfo.OrderID))
            {
                isRawMaterialEnough = true;
                break;
            }

            if (applicantInfo.OrderState != OrderCharacterState.Produce)
            {
                isNeedProduce = false;
            }
        }

        if (isProduceMaterialEnough)
        {
            Anim_Order.SetInteger("OrderState", 3);
            Anim_Order.SetBool("BGState", true);
            return;
        }

        if (isRawMaterialEnough)
        {
            Anim_Order.SetInteger("OrderState", 1);
            Anim_Order.SetBool("BGState", true);
            return;
        }

        if (isNeedProduce)
        {
            Anim_Order.SetInteger("OrderState", 2);
            Anim_Order.SetBool("BGState", false);
            return;
        }

        Anim_Order.SetInteger("OrderState", 0);
        Anim_Order.SetBool("BGState", false);
    }

    private void Refreshworker()
    {
        MergeForestGameModule.EventOnShowFastWorkerBuild.Trigger();
        // Fires the fast-worker build event, then shows the worksQuene count over GetWorkerNum.
        text_Worker.text = $"{Client.Ins.Worker.worksQuene.Count}/{Client.Ins.Worker.GetWorkerNum()}";
    }

    public void RefreshSpawnShopUI()
    {
        // While BubbleList is non-empty, the reward button shows the icon of its first item.
        // SpawnShopGoods drains the list and then calls this again.
        if (Client.Ins.MergeForest.BubbleList.Count > 0)
        {
            Reward.gameObject.SetActive(true);
            RewardIcon.sprite = Singleton<Utility>.Ins.GetSpriteByID(Client.Ins.MergeForest.BubbleList[0]);
        }
        else
        {
            Reward.gameObject.SetActive(false);
        }
    }

    public void RefreshDiscountGift()
    {
        if (!Client.Ins.Guide.IsGuiding && Client.Ins.DiscountGift.IsShowing)
        {
            var productInfo = Client.Ins.IAP.GetProduct(Client.Ins.DiscountGift.CurrentSelectProduct);
            discountGiftOffIcon.SetActive(productInfo != null);
            if (productInfo != null)
            {
                // Initial-type products show 90%, or 95% for initial packs 3 to 5. Other types
                // show (10 - numeric discount type) * 10; for example, type value 3 gives 70%. The
                // countdown is SaleCloseTime minus the current timestamp.
                var type = Convert.ToInt32(productInfo.DiscountType);
                if ((int)productInfo.DiscountType == (int)DiscountType.Initial)
                {
                    discountGiftOffText.text = "90%";
                    if (productInfo.PType == ProductEnum.forest_discount_initial_pack_3 ||
                        productInfo.PType == ProductEnum.forest_discount_initial_pack_4 ||
                        productInfo.PType == ProductEnum.forest_discount_initial_pack_5)
                    {
                        discountGiftOffText.text = 95 + "%";
                    }
                }
                else
                {
                    discountGiftOffText.text = ((10 - type) * 10) + "%";
                }
            }
            discountGift.SetActive(true);
            discountGiftTime.text = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(Client.Ins.DiscountGift.SaleCloseTime - TimeUtil.Timestamp);
        }
        else
        {
            discountGiftTime.text = "00:00";
            discountGift.SetActive(false);
        }
    }

    public void RefreshCustomBundle()
    {
        // Hidden while a discount gift is showing, so these two buttons are not shown together.
        // The label uses the same (10 - type) * 10 formula with CustomBundleDiscountType.
        if (!Client.Ins.Guide.IsGuiding && Client.Ins.CustomBundle.IsValid && !Client.Ins.DiscountGift.IsShowing)
        {
            var productInfo = Client.Ins.IAP.GetProduct(Client.Ins.CustomBundle.CurrentSelectProduct);
            customBundleOffIcon.SetActive(productInfo != null);
            if(productInfo != null)
            {              
                    customBundleOffText.text = ((10 - Convert.ToInt32(productInfo.CustomBundleDiscountType)) * 10) + "%";             
            }
            customBundle.SetActive(true);
            customBundleTime.text = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(Client.Ins.CustomBundle.EndTime - TimeUtil.Timestamp);
        }
        else
        {
            customBundleTime.text = "00:00";
            customBundle.SetActive(false);
        }
    }

    public void RefreshGuild()
    {
        // && binds tighter than ||, so the guild button is visible at level 6 or more while
        // Guide31 is waiting, or whenever Guide31 has ended.
        var active = (Client.Ins.Experience.NowLevel >= 6 && Client.Ins.Guide.Guide31.IsStayGuide()
                || Client.Ins.Guide.Guide31.isEnd);
        guild.SetActive(active);
    }

    public void RefreshBtnWho()
    {
        // The shop appears once Guide3 is active or done, and the shovel button appears from level
        // 4.
        ShopNode.SetActive(Client.Ins.Guide.Guide3.IsEnd || Client.Ins.Guide.Guide3.IsActive);
        guide_Shovel.SetActive(Client.Ins.Experience.NowLevel >= 4);
    }

    private void RefreshPreviewLock()
    {
        // From level 5 until every preview is unlocked, the entrance shows. The PreviewLock type,
        // looked up by name in the UI namespace through GALTAVIOUtil, is added to the lock object
        // if missing and then sent a Refresh message. _previewLock must already exist from
        // InitPreviewLock.
        if (Client.Ins.Experience.NowLevel >= 5 && !Client.Ins.FeatureManual.IsPreviewAllUnlock())
        {
            ObjPreviewEntrance.SetActive(true);
            Type _type = Util.GALTAVIOUtil.GetType("UI", "PreviewLock");
            if (_type != null)
            {
                Component _component = _previewLock.GetComponent(_type);
                if (_component == null)
                {
                    _component = _previewLock.AddComponent(_type);
                }
                if (_component != null)
                {
                    _component.SendMessage("Refresh");
                }
                else
                {
                    Debug.LogError("PreviewLock->Component 为空");
                }
            }
            else
            {
                Debug.LogError("PreviewLock->Type 为空");
            }
        }
        else
        {
            ObjPreviewEntrance.SetActive(false);
        }
    }

    /// <summary>
    /// 设置遮罩状态
    /// </summary>
    public void SetClickMaskState(bool isOpen)
    {
        // Opening disables EasyTouch gestures and shows the mask; closing reverses both.
        if (isOpen)
        {
            HedgehogTeam.EasyTouch.EasyTouch.instance.enable = false;
            ClickMask.SetActive(true);
        }
        else
        {
            HedgehogTeam.EasyTouch.EasyTouch.instance.enable = true;
            ClickMask.SetActive(false);
        }
    }

    /// <summary>
    /// 检查是否点击的是能穿透的UI
    /// </summary>
    public bool IsClickMainDialogUI()
    {
        // Raycasts the current pointer position against this dialog's own GraphicRaycaster, which
        // must be on the same object. Any hit graphic counts, so the result says whether the
        // pointer is over this dialog's UI.
        var pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = Input.mousePosition;

        List<RaycastResult> results = new List<RaycastResult>();                    //射线投射结果
        GetComponent<GraphicRaycaster>().Raycast(pointerEventData, results);
        return (results.Count > 0);
    }

    /// <summary>
    /// 延迟检查弹窗队列
    /// </summary>
    public void DelayCheckDialogQueue()
    {
        // Runs on Client.Ins, so the one-frame wait continues even if this dialog's object is
        // deactivated.
        Client.Ins.StartCoroutine(CheckDialogQueue());
    }

    IEnumerator CheckDialogQueue()
    {
        yield return 0;
        Client.Ins.DialogQueue.TryDequeue();
    }

    public void ShopRedTipState()
    {
        // Leaves the red tip unchanged while the shop node is hidden.
        if (!ShopNode.activeSelf)
        {
            return;
        }
        ShopRedTip.SetActive(IsShowRedTips());
    }

    /// <summary>
    /// 判断是否显示红点  
    /// </summary>
    private bool IsShowRedTips()
    {
        // Free items are those with Price 0 and CurrencyType 0. The tip shows if any of them is in
        // HadGoodsItems with BuyCounts at or below 0, and free items absent from HadGoodsItems do
        // not count. freeGoodsID is a reused field that is cleared on each call.
        shopDatas = Client.Ins.Shop.ShopDatas;
        freeGoodsID.Clear();
        for (int i = 0; i < shopDatas.Count; i++)
        {
            if (shopDatas[i].Price == 0 && shopDatas[i].CurrencyType == 0)
            {
                freeGoodsID.Add(shopDatas[i].ItemID);
            }
        }
        for (int i = 0; i < freeGoodsID.Count; i++)
        {
            if (Client.Ins.Book.HadGoodsItems.ContainsKey(freeGoodsID[i]))
            {
                Client.Ins.Book.HadGoodsItems.TryGetValue(freeGoodsID[i], out HadGoodsData tempHadData);
                if (tempHadData.BuyCounts <= 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 计算商店刷新时间
    /// </summary>
    public void CalcShopRefreshTime()
    {
        // Called every frame from Update. After expiry ShopUpdataTime is 0, so the first check
        // keeps turning the red tip on in later frames too.
        if (Client.Ins.Player.ShopUpdataTime == 0)
        {
            ShopRedTip.SetActive(true);
        }
        if ((SUtility.Stamp_StampToTime(Client.Ins.Player.ShopUpdataEndTime) - DateTime.Now).TotalSeconds <= 0)
        {
            Client.Ins.Player.ShopUpdataTime = 0;
            Client.Ins.Player.MainShop_BoxID = 0;
            Client.Ins.Player.MainShop_BoxID_Items.Clear();
            SUtility.Stamp_StampToTime(Client.Ins.Player.ShopUpdataEndTime);
            ShopRedTip.SetActive(true);
            IsShopTimeEnd = true;
        }
    }

    /// <summary>
    /// 通用碎片监听回调
    /// </summary>
    public void UniversalFragments()
    {
        ShopRedTip.SetActive(true);
    }

    /// <summary>
    /// 展示商店物品飞向背包
    /// </summary>
    public void SpawnShopGoods()
    {
        // Walks BubbleList from the end and removes each handled entry. It stops as soon as no
        // empty grid is left, leaving the remaining bubbles for a later call.
        for (var i = Client.Ins.MergeForest.BubbleList.Count - 1; i >= 0; i--)
        {
            if (Singleton<GameManager>.Ins.EmptyGrids.Count <= 0)
            {
                return;
            }
            int arg = Client.Ins.MergeForest.BubbleList[i];
            bool isMergeGift = false;
            MergeForestItemData dataForStr = Client.Ins.MergeForest.GetItemDataForStr(arg);
            // Items whose numeric type starts with '83' and whose id is above 830201, at max level
            // or one below it, are treated as gifts and created with their building state already
            // finished.
            if ((((int)dataForStr.itemType).ToString()).IndexOf("83") == 0 && arg > 830201)
            {
                if (dataForStr.level == dataForStr.maxLevel || dataForStr.level == dataForStr.maxLevel - 1)
                {
                    isMergeGift = true;
                }
            }
            // ChangeWorldSeed may replace the id before the item is created. The shop-buy task
            // event then reports the created item's ID.
            var goodsItem = Singleton<GameManager>.Ins.ReCreateItem(ChangeWorldSeed(arg));
            if (isMergeGift)
            {
                goodsItem.goods.goodsInfo.IsBuildFinish = true;
                goodsItem.goods.goodsInfo.IsBuilding = false;
                goodsItem.SetColor(goodsItem.goods.goodsInfo.IsFogAreaLock);
            }
            TaskEvent.EventOnShopBuy.Trigger(goodsItem.gameItemInfo.ID);
            Singleton<EffectManager>.Ins.DORewardMove(goodsItem, Reward.transform, () =>
            {
                // Sorting order is the grid count minus the grid index, so lower indices draw on
                // top; with 100 grids, index 37 gets 63. The HUD tips are given the same order.
                int sortIndex = Singleton<GameManager>.Ins.AllGridItems.Count - goodsItem.gameItemInfo.CurrentGridItem.gridInfo.Index;
                goodsItem._spriteRenderer.sortingOrder = sortIndex;

                if (isMergeGift)
                {
                    if (Client.Ins.TerrainBuilding.PutInWoodID.Contains(goodsItem.goods.goodsInfo.id))
                    {
                        goodsItem.mHUDDisplay.InitPutIntoBuildingTips(goodsItem.transform);
                    }
                }
                goodsItem.mHUDDisplay.RefreshAllTipSortingOrder(sortIndex);

                goodsItem.CheckNetStatus();
                Client.Ins.MergeForest.UpHadRoleTips(goodsItem.gameItemInfo.CurrentGridItem);
            }, 0.4f, 0.5f);
            Client.Ins.MergeForest.BubbleList.Remove(Client.Ins.MergeForest.BubbleList[i]);
        }
        RefreshSpawnShopUI();
        if (BlackTipMask.Ins)
        {
            BlackTipMask.Ins.CloseDialog();
        }
        if (Singleton<TipsManager>.Ins)
        {
            Singleton<TipsManager>.Ins.DespawnUITip();
        }
        // Guide step 2 is advanced here in the same way as in OnBtnShopClick.
        if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 2)
        {
            //直接下一步
            Client.Ins.Guide.Guide3.UpStep();
            //检查是否引导
            Client.Ins.Guide.Guide3.CheckGuide();
        }
    }

    // 等价过渡方案
    int ChangeWorldSeed(int id)
    {
        // Only when the world tree map item is present are ids 300101 to 300108 mapped one-to-one
        // to 100101 to 100108. Any other id, or a missing world tree, returns the id unchanged.
        if (!Client.Ins.MergeForest.IsHaveWorldTree)
        {
            return id;
        }

        switch (id)
        {
            case 300101:
                return 100101;
            case 300102:
                return 100102;
            case 300103:
                return 100103;
            case 300104:
                return 100104;
            case 300105:
                return 100105;
            case 300106:
                return 100106;
            case 300107:
                return 100107;
            case 300108:
                return 100108;
            default:
                return id;
        }
    }

    public void SpriteMapRedTipState()
    {
        // Keys 1 to 7 each hold one category's result, with 6 for currency and 5 for box. Clearing
        // first keeps Add from throwing on keys left from the previous call, and the tip shows if
        // any value is true.
        TipsState.Clear();
        TipsState.Add(1, IsHadRewardItems(SpriteMapTagType.PeopleMap));
        TipsState.Add(2, IsHadRewardItems(SpriteMapTagType.MaterialMap));
        TipsState.Add(3, IsHadRewardItems(SpriteMapTagType.BuildMap));
        TipsState.Add(4, IsHadRewardItems(SpriteMapTagType.ResourcesMap));
        TipsState.Add(6, IsHadRewardItems(SpriteMapTagType.CurrentyMap));
        TipsState.Add(5, IsHadRewardItems(SpriteMapTagType.BoxMap));
        TipsState.Add(7, IsHadRewardItems(SpriteMapTagType.Fish));
        SpriteMapRedTip.SetActive(TipsState.Count > 0);
        SpriteMapRedTip.SetActive(RedShowOrHide());
    }

    bool IsHadRewardItems(SpriteMapTagType type)
    {
        // Collects the entries with the given tag and returns false if there are none. PeopleMap
        // entries outside the two special categories must pass IsHadItemUnLock before their items
        // are checked. Every other tag reports a red point as soon as one item is unlocked with
        // its reward not yet taken.
        var spriteMapData = Client.Ins.SpriteMap.SpriteMapData;
        var list = new List<SpriteMapData>();
        for (int i = 0; i < spriteMapData.Count; i++)
        {
            if (spriteMapData[i].Tag == (int)type)
            {
                list.Add(spriteMapData[i]);
            }
        }
        if (list.Count <= 0)
        {
            return false;
        }

        if (type == SpriteMapTagType.PeopleMap)
        {
            for (int index = 0; index < list.Count; index++)
            {
                var items = list[index].ItemID;
                if (list[index].CategoryID == 899900 || list[index].CategoryID == 890000)    // 特殊阿里巴巴，安徒生
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        Client.Ins.SpriteMap.SpriteMapInfos.TryGetValue(items[i], out var spriteMapInfo);
                        if (spriteMapInfo.IsUnLock && !spriteMapInfo.IsGetReward)
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    if (IsHadItemUnLock(items, list[index]))
                    {
                        for (int i = 0; i < items.Count; i++)
                        {
                            Client.Ins.SpriteMap.SpriteMapInfos.TryGetValue(items[i], out var spriteMapInfo);
                            if (spriteMapInfo.IsUnLock && !spriteMapInfo.IsGetReward)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            for (int index = 0; index < list.Count; index++)
            {
                var items = list[index].ItemID;
                for (int i = 0; i < items.Count; i++)
                {
                    Client.Ins.SpriteMap.SpriteMapInfos.TryGetValue(items[i], out var spriteMapInfo);
                    if (spriteMapInfo.IsUnLock && !spriteMapInfo.IsGetReward)
                    {
                        return true;
                    }
                }
            }

        }
        return false;
    }

    public bool IsHadItemUnLock(List<int> items, SpriteMapData spriteMapData)
    {
        // Treats the entry as unlocked if any item after the first is owned. Otherwise, if the
        // first item is owned, it peeks for the token matching one of the four listed categories,
        // and any other category returns false. items needs at least one element. Example: items
        // [A, B, C] with only C owned returns true without looking at tokens.
        var itemsTwo = new List<int> { };
        for (int i = 1; i < items.Count; i++)
        {
            itemsTwo.Add(items[i]);
        }
        if (SpecialHumanToken(itemsTwo))//特殊处理白雪公主,灰姑娘
        {
            return true;
        }
        if (Client.Ins.Book.HadGoodsItems.ContainsKey(items[0]))
        {
            BaseGoods peekToken = null;
            switch (spriteMapData.CategoryID)
            {
                case 890100:
                    peekToken = Client.Ins.Book.GetFromMap(MergeForestItemType.PinocchioToken, 1, false, false);
                    break;
                case 890200:
                    peekToken = Client.Ins.Book.GetFromMap(MergeForestItemType.MermaidToken, 1, false, false);
                    break;
                case 890300:
                    peekToken = Client.Ins.Book.GetFromMap(MergeForestItemType.CinderellaToken, 1, false, false);
                    break;
                case 890400:
                    peekToken = Client.Ins.Book.GetFromMap(MergeForestItemType.FrogPrinceToken, 1, false, false);
                    break;
            }
            return peekToken != null;
        }
        return false;
    }

    private bool SpecialHumanToken(List<int> items)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (Client.Ins.Book.HadGoodsItems.ContainsKey(items[i]))
            {
                return true;
            }
        }
        return false;
    }

    bool RedShowOrHide()
    {
        foreach (var key in TipsState.Keys)
        {
            TipsState.TryGetValue(key, out var isShow);
            if (isShow)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 飞到主界面图鉴
    /// </summary>
    /// <param name="baseGoods"></param>
    public void FlyToSpriteMap(BaseGoods baseGoods, int id)
    {
        if (!SpriteMapNode.activeSelf)
        {
            return;
        }
        // Only flies when the entrance is visible. On arrival it marks the info unlocked and
        // raises RefreshSpriteMapEvent, which re-runs SpriteMapRedTipState through the listener
        // added in EventRegister.
        Singleton<EffectManager>.Ins.DOBackForwardMap(baseGoods.transform, SpriteMapNode.transform, id, () =>
        {
            Client.Ins.SpriteMap.SpriteMapInfos.TryGetValue(id, out var spriteMapInfo);
            spriteMapInfo.IsUnLock = true;
            SpriteMapModule.RefreshSpriteMapEvent?.Trigger();

        });
    }

    public void OnClickGuild()
    {
        // Acts only when the guild request succeeds. Without a guild it opens GuildDialog, first
        // closing other pages while Guide31 is waiting; with a guild it opens GuildJoinedDialog.
        Client.Ins.Guild.GetGuildInfo((success) =>
        {
            if (success)
            {
                if (Client.Ins.Player.Me.GuildInfo == null)
                {
                    if (Client.Ins.Guide.Guide31.IsStayGuide())
                    {
                        Client.Ins.Guide.Guide31.CloseOtherPage();
                    }
                    GuildDialog.Show();
                }
                else
                {
                    GuildJoinedDialog.Show();
                }
            }
        });
    }

    #region 点击事件方法
    public void OnBtnHomeUpgradeClick()
    {
        // Guide step 14 tips are closed before the upgrade dialog opens. The callback passed to
        // HomeUpgradeDialog.Show advances Guide15 through NextGuiding.
        HideGuideDialogs();

        HomeUpgradeDialog.Show(() =>
        {
            NextGuiding();
        });
    }

    public void OnClickDiscountGift()
    {
        StatEvent.Discount_Gift.Trigger();
        DiscountGiftDialog.Show();
    }
    public void OnClickCustomBundle()
    {
        StatEvent.Custom_Bundle.Trigger();
        CustomBundleDialog.Show();
    }
    public void OnBtnOrderClick()
    {
        OrderDialog.Show();
    }

    public void OnBtnShopClick()
    {
        if (Singleton<TipsManager>.Ins)
        {
            Singleton<TipsManager>.Ins.DespawnUITip();
        }
        if (BlackTipMask.Ins)
        {
            BlackTipMask.Ins.CloseDialog();
        }
        ShopDialog.Show(ShopNameType.MainShop);
        if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 2)
        {
            //直接下一步
            Client.Ins.Guide.Guide3.UpStep();
            //检查是否引导
            Client.Ins.Guide.Guide3.CheckGuide();
        }
    }

    public void OnBtnMonthCardClick()
    {
        MonthCardDialog.Show(true);
    }

    public void OnBtnMonthCardCombinationClick()
    {
        MonthCardCombinationDialog.Show();
    }

    public void OnBtnActivityClick()
    {
        if (!Utility.IsNetWorkReachable())
        {
            CommonTip.Show(LocalizedUtil.T("CHECK_NET"));
            return;
        }
        // Requires a network connection. During Guide25's first waiting step, the click advances
        // the guide instead of opening the panel.
        if (Client.Ins.Guide.Guide25.IsStayGuide(1))
        {
            Client.Ins.Guide.Guide25.UpStep();
            Client.Ins.Guide.Guide25.CheckGuide();
        }
        else
        {
            ActivityDialog.Show();
        }
    }

    public void OnBtnWorldTreeClick()
    {
        // Opens the activity panel with TreeOfWorld as the starting tab, passed as its second
        // argument.
        ActivityDialog.Show(false, ActivityType.TreeOfWorld);
    }

    void OpenCoinShop(ClientEvent clientEvent = null, object[] args = null)
    {
        CoinShopDialog.Show();
    }

    void OpenDimondShop(ClientEvent clientEvent = null, object[] args = null)
    {
        CoinShopDialog.Show();
    }

    public void OnBtnKeyIntroClick()
    {
    }

    public void OnBtnSettingClick()
    {
        SettingDialog.Show();
    }

    public void OnBtnMapClick()
    {
        SpriteMapDialog.Show(SpriteMapNameType.MainSpriteMap);
    }

    public void OnBtnFirstChargeClick()
    {
        StatEvent.First_Charge_Pack_Open.Trigger();
        HotUpdateUIManager.ShowUIDialog("FirstChargeDialog");
    }

    public void OnBtnStopBuyChargeClick()
    {
        StatEvent.Limited_Edition_Pack_Open.Trigger();
        StopBuyChargeDialog.Show();
    }

    public void OnBtnRemoveClick()
    {
        if (Client.Ins.Guide.IsGuiding)
        {
            return;
        }
        RemoveExplainDialog.Show();
    }

    public void OnBtnIceGiftClick()
    {
        IceGiftPackDialog.Show();
    }

    public void OnBtnDrawCardClick()
    {
        HotUpdateUIManager.ShowUIDialog("DrawCardDialog");
    }

    public void OnClickSevenDay()
    {
        ActivityDialog.Show(false, ActivityType.SevenDayGift);
    }
    public void OnBtnContinuousRecharge()
    {
        ContinuousRechargeDialog.Show();
    }

    public void OnClickBtnPreviewLock()
    {
        HotUpdateUIManager.ShowUIDialog("AnnounceDialog", 1, true);
    }

    private void HideGuideDialogs()
    {
        if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 14)
        {
            if (BlackTipMask.Ins)
            {
                BlackTipMask.Ins.CloseDialog();
            }
            if (Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
        }
    }

    private void NextGuiding()
    {
        if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 14)
        {
            Client.Ins.Guide.Guide15.UpStep();
            Client.Ins.Guide.Guide15.CheckGuide();
        }
    }
    #endregion

    #region 通行证

    public void DisplayBtnPassCard()
    {
        // Below level 5 both pass buttons are hidden. Otherwise the pass button shows, and
        // OpenPassCard's callback refetches the state through RenovatePassCardState.
        if (Client.Ins.Experience.NowLevel < 5)
        {
            PreOpen.gameObject.SetActive(false);
            PassCard.gameObject.SetActive(false);
            return;
        }
        PassCard.gameObject.SetActive(true);
        Client.Ins.PassCardModule.OpenPassCard(() =>
        {
            RenovatePassCardState();
        });
    }

    void PassCardActive()
    {
        // Called every frame, so on the next frame it overrides any SetActive calls made in the
        // pass info callbacks.
        PassCard.gameObject.SetActive(GetPassCardOpen() && !Client.Ins.Guide.IsGuiding);
    }

    bool GetPassCardOpen()
    {
        return PassCardState == EPassCardState.Playing;
    }

    void PrePassCardActive()
    {
        // The pre-open button also needs RemainTime above 0.
        PreOpen.gameObject.SetActive(GetPrePassCardOpenState() && !Client.Ins.Guide.IsGuiding && RemainTime > 0);
    }

    bool GetPrePassCardOpenState()
    {
        return PassCardState == EPassCardState.PreOpen;
    }


    /// <summary>
    /// 更新通行证红点
    /// </summary>
    public void RenewPassCardRedPoint(bool isReceive = false)
    {

        // Asynchronous. When there is no red point and isReceive is true at max level without the
        // golden ticket bought, the ticket dialog opens with the price of the first
        // CurrentGoldenTicketList entry, so that list must then be non-empty.
        Client.Ins.PassCardModule.CheckRedPoint((ret) =>
        {
            if (ret)
            {
                RedPoint.gameObject.SetActive(true);
            }
            else
            {
                RedPoint.gameObject.SetActive(false);

                if (isReceive && Client.Ins.PassCardModule.CurrentIsMaxLevel() && !Client.Ins.PassCardModule.IsBuyGoldenTiket)
                {
                    PassCardTicketDialog.Show(Client.Ins.PassCardModule.CurrentGoldenTicketList[0].TicketPrice, false);
                }


            }
        });
    }

    /// <summary>
    /// 刷新通行证信息
    /// </summary>
    public void RenovatePassCardState(bool isFirst = false)
    {
        // Same level-5 gate as DisplayBtnPassCard. PreOpen is hidden before the request, and
        // RenovateInfo decides the final state in its callback.
        if (Client.Ins.Experience.NowLevel < 5)
        {
            PreOpen.gameObject.SetActive(false);
            PassCard.gameObject.SetActive(false);
            return;
        }
        PreOpen.gameObject.SetActive(false);
        Client.Ins.PassCardModule.GetGamePassInfo((ret) =>
        {
            var jObj = ret.OptObject();
            RenovateInfo(jObj, isFirst);
        });
    }

    void RenovateInfo(JObject jObject, bool isFirst = false)
    {
        PassCardState = (EPassCardState)(int)jObject["state"];
        if (PassCardState != EPassCardState.Close)
        {
            // A pending last-season reward takes priority. Each reward {id, amount} is expanded
            // into amount copies of the id, so [{5,2},{7,1}] gives [5,5,7]. The module is then
            // reinitialised, the reward dialog is queued and the pass button is hidden.
            if (jObject["lastReward"]["isReward"].OptBool(false))
            {
                var PassID = jObject["lastReward"]["passId"].OptInt(1);
                var rewardList = new List<int>();
                JArray rewardJson = jObject["lastReward"]["rewards"].OptArray();
                bool IsHigh = jObject["lastReward"]["high"].OptBool(false);
                Client.Ins.PassCardModule.IsBuyGoldenTiket = IsHigh;
                Client.Ins.PassCardModule.InitialNowScore(jObject["exp"].OptInt(0));
                for (int i = 0; i < rewardJson.Count; i++)
                {
                    for (int j = 0; j < rewardJson[i]["amount"].OptInt(0); j++)
                    {
                        rewardList.Add(rewardJson[i]["id"].OptInt(140101));
                    }
                }
                // curReward is optional; when it is missing, the list stays empty.
                JArray curRewardJson = jObject["curReward"].OptArray();
                var curRewardList = new List<int>();
                if (curRewardJson != null)
                {
                    for (int i = 0; i < curRewardJson.Count; i++)
                    {
                        for (int j = 0; j < curRewardJson[i]["amount"].OptInt(0); j++)
                        {
                            curRewardList.Add(curRewardJson[i]["id"].OptInt(140101));
                        }
                    }
                }
                Debug.Log("type==="+ (int)jObject["type"]);
                Client.Ins.PassCardModule.InitialPassCardState((int)jObject["type"]);
                Client.Ins.PassCardModule.InitialCurrentGoldenTicketData();
                Client.Ins.PassCardModule.GetPassCardInfo();
                IsAutoShowOverView = true;
                Client.Ins.DialogQueue.Enqueue(() =>
                {
                    PassCardDialog.Show(true, rewardList, PassID, curRewardList);
                }, DialogType.Second, "PassCardDialog");
                PassCard.gameObject.SetActive(false);
            }
            else
            {
                if (PassCardState == EPassCardState.Close)
                {
                    PassCard.gameObject.SetActive(false);
                    PreOpen.gameObject.SetActive(false);
                }
                else if (PassCardState == EPassCardState.Playing)
                {
                    // Playing: shows the button, stores endTime as RemainTime, initialises the
                    // module and the bar, and queues PassCardDialog unless isFirst is set.
                    PassCard.gameObject.SetActive(true);
                    PreOpen.gameObject.SetActive(false);
                    PassType = jObject["type"].OptInt(0);
                    RenovateRemainTime((int)jObject["endTime"]);
                    Client.Ins.PassCardModule.InitialPassCardState(PassType);
                    Client.Ins.PassCardModule.InitialCurrentGoldenTicketData();
                    Client.Ins.PassCardModule.InitialNowScore(jObject["exp"].OptInt(0));
                    Client.Ins.PassCardModule.SetGoldenTicketAmount();
                    RenovatePassInfoInView();
                    Client.Ins.PassCardModule.GetPassCardInfo();
                    if (isFirst)
                    {
                        return;
                    }
                    Client.Ins.DialogQueue.Enqueue(() =>
                    {
                        PassCardDialog.Show(false);
                    }, DialogType.First, "PassCardDialog", true);

                }
                else
                {
                    // Any state other than Close and Playing is handled as a pre-open pass.
                    OpenPrePassCard(jObject);
                    
                }
            }

        }
        else
        {
            PassCard.gameObject.SetActive(false);
            PreOpen.gameObject.SetActive(false);
        }
    }

    void OpenPrePassCard(JObject jObject)
    {
        PassCardState = (EPassCardState)(int)jObject["state"];
        PreGoldenTicketType = (GoldenTicketType)jObject["type"].OptInt(1);
        // Timer is zeroed, so the next Update runs the one-second tick at once and draws
        // RemainTime without waiting. After 0.5 seconds, PrePassCardDialog is queued only the
        // first time, guarded by IsFirstOpenPassCard.
        Timer = 0;
        PassCard.gameObject.SetActive(false);
        RenovateRemainTime((int)jObject["endTime"]);

        Singleton<Utility>.Ins.Delay(() =>
         {
             if (!Client.Ins.MergeForest.IsFirstOpenPassCard)
             {
                 Client.Ins.MergeForest.IsFirstOpenPassCard = true;
                 Client.Ins.DialogQueue.Enqueue(() =>
                 {
                     PrePassCardDialog.Show(PreGoldenTicketType);
                 }, DialogType.Second, "通行证预热");
             }
         }, 0.5f);

    }

    public void OnBtnPassCardClick()
    {
        if (!Utility.IsNetWorkReachable())
        {
            CommonTip.Show(LocalizedUtil.T("UI_FRIENDITEM_CLICKGOFRIENDHOME"));
            return;
        }
        // 统计
        StatEvent.Pass_Open.Trigger("pass_open_type", Client.Ins.PassCardModule.GoldenTicketType.ToString());
        PassCardDialog.Show();
    }

    public void OnBtnPrePassCardClick()
    {
        PrePassCardDialog.Show(PreGoldenTicketType);
    }

    public void RenovatePassCardLevel()
    {
        Text_PassCardLevel.text = Client.Ins.PassCardModule.GetCurrentTicketLevel().ToString();
    }

    public void RenovateRemainTime(int time)
    {
        RemainTime = time;
    }

    void RemainTimeCountDown()
    {
        // Writes the same countdown to either the playing label or the pre-open label, depending
        // on the state.
        if (PassCardState == EPassCardState.Playing)
        {
            Text_PassCardLeftTime.text = SUtility.Kit_NumToHour(RemainTime);
        }
        else
        {
            Text_PreRemainTime.text = SUtility.Kit_NumToHour(RemainTime);
        }


    }

    void RenovatePassType()
    {
        // Only the icon matching the current golden ticket type stays visible.
        PassBox.gameObject.SetActive(Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Box);
        PassMerge.gameObject.SetActive(Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Merge);
        PassOrder.gameObject.SetActive(Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Order);
    }

    public void RenovatePassInfoInView()
    {
        RenovatePassCardLevel();
        RenovateScoreBar();
        RenovatePassType();
    }

    public void RenovateScoreBar()
    {
        // Bar fill is the score within the level over the score the level needs, clamped to 0..1
        // and forced to 1 at max level. For example, NowScore 250, with 200 before this level and
        // 100 needed, gives 0.5 of RemainTimeBG's width. The height is fixed at 31.
        float BarWidth = RemainTimeBG.GetComponent<RectTransform>().rect.width;
        var score = Client.Ins.PassCardModule.NowScore - Client.Ins.PassCardModule.GetCurrentLevelBeforeAllScore();
        if (score <= 0)
        {
            score = 0;
        }
        float length = (float)score / Client.Ins.PassCardModule.NowLevelNeedScore();
        if (Client.Ins.PassCardModule.CurrentIsMaxLevel())
        {
            length = 1;
        }
        if (length >= 1)
        {
            length = 1;
        }
        PassCardBar.sizeDelta = new Vector2(BarWidth * length, 31f);
        RenovateRemainBarText(score);
    }

    void RenovateRemainBarText(int currentScore)
    {
        Text_PassCardProgress.text = Client.Ins.PassCardModule.CurrentIsMaxLevel() ? LocalizedUtil.T("PassCard_FullLevel") :
            $"{currentScore}/{Client.Ins.PassCardModule.NowLevelNeedScore()}";
    }

    /// <summary>
    /// 活动结束不再show倒计时界面
    /// </summary>
    void PassCardOverAutoShowDialog()
    {
        // Outside the tile scene, it backs out of all UI and loads TileScene first, and handles
        // the pass end only if loading succeeds.
        if (Singleton<EffectManager>.Ins.sceneType != LoadingScene.TileScene)
        {
            UIMod<ModMenu>.Ins.BackTo();
            LoadingDialog.OnShow();
            LoadingDialog.Ins.StartLoad("TileScene", LoadingScene.TileScene, (isSuccess) =>
            {
                if (isSuccess)
                {
                    CommonPassCardEnd();
                }
            }, 1, true);

        }
        else
        {
            CommonPassCardEnd();
        }

    }

    void CommonPassCardEnd()
    {
        // Refetches the state: a pending reward queues the reward dialog, otherwise a tip says the
        // pass has ended. PassCard is hidden after RefrePassCardInfo, so it ends up hidden in this
        // callback even for Playing; PassCardActive reapplies it on the next frame.
        Client.Ins.PassCardModule.GetGamePassInfo((ret) =>
        {
            if (ret["lastReward"]["isReward"].OptBool(false))
            {
                Client.Ins.DialogQueue.Enqueue(() =>
                {
                    PassCardDialog.Show(true);
                }, DialogType.Second, "PassCardDialog", true);
            }
            else
            {
                CommonTip.Show(LocalizedUtil.T("CommonTip_PassCardEnd"));
            }
            RefrePassCardInfo(ret);
            PassCard.gameObject.SetActive(false);
        });
    }

    void RefrePassCardInfo(JObject jObject)
    {
        // Works like RenovateInfo without the reward branch or dialog queuing. A missing state
        // reads as 0.
        EPassCardState tPassCardState = (EPassCardState)jObject["state"].OptInt(0);
        if (tPassCardState == EPassCardState.Close)
        {
            PassCard.gameObject.SetActive(false);
            PreOpen.gameObject.SetActive(false);
        }
        else if (tPassCardState == EPassCardState.Playing)
        {
            PassCard.gameObject.SetActive(true);
            PreOpen.gameObject.SetActive(false);
            RenovateRemainTime((int)jObject["endTime"]);
            Client.Ins.PassCardModule.InitialPassCardState(jObject["type"].OptInt(0));
            Client.Ins.PassCardModule.InitialCurrentGoldenTicketData();
            Client.Ins.PassCardModule.InitialNowScore(jObject["exp"].OptInt(0));
            Client.Ins.PassCardModule.SetGoldenTicketAmount();
            RenovatePassInfoInView();
            Client.Ins.PassCardModule.GetPassCardInfo();
        }
        else
        {
            OpenPrePassCard(jObject);
        }
    }
    #endregion

    #region 定时器

    void Update()
    {
        // The shop check and the Refresh calls below run every frame. The Timer block runs about
        // once per second of scaled time, since Timer is reset to 1 after each tick.
        CalcShopRefreshTime();
        Timer -= Time.deltaTime;
        Timer2 -= Time.deltaTime;
        if (Timer <= 0)
        {
            // 世界树
            if (Client.Ins.WorldTree.IsUnlock())
            {
                // Each tick lowers TimeLeftToSettle while it is 0 or more, and the tick that
                // brings it to 0 or below settles once, guarded by IsSettled. For example, 1 to 0
                // triggers the settle, the next tick moves it to -1, and counting stops there.
                if (Client.Ins.WorldTree.TimeLeftToSettle >= 0)
                {
                    Client.Ins.WorldTree.TimeLeftToSettle--;
                    if (Client.Ins.WorldTree.TimeLeftToSettle <= 0 && !Client.Ins.WorldTree.IsSettled)
                    {
                        MergeForestGameModule.EventOnMergeWorldTree?.Trigger();
                        // 刷新红点
                        Client.Ins.WorldTree.SetWorldTreeRedPoint();
                        // 成熟状态等世界树商品生成才开始结算
                        Client.Ins.WorldTree.IsSettled = true;
                        if (Client.Ins.MergeForest.IsHaveWorldTree)
                        {
                            Client.Ins.WorldTree.Settle();
                        }
                    }
                }
                // The pre-heat countdown works the same way, and IsNextScheduleReadyConfirm makes
                // ResetSchedule run only once.
                if (Client.Ins.WorldTree.TimeLeftToPreHeatEnd >= 0)
                {
                    Client.Ins.WorldTree.TimeLeftToPreHeatEnd--;
                    // 不因为冲突占有地图和庄园位置
                    if (Client.Ins.WorldTree.TimeLeftToPreHeatEnd <= 0 && !Client.Ins.WorldTree.IsNextScheduleReadyConfirm)
                    {
                        Client.Ins.WorldTree.IsNextScheduleReadyConfirm = true;
                        Client.Ins.WorldTree.ResetSchedule();
                    }
                }
            }

            Timer = 1f;
            // When RemainTime reaches 0, the pass-end popup runs once, because PassEndAutoPopup is
            // set right after it. The popup is skipped when the reward overview was already
            // queued.
            RemainTime--;
            if (RemainTime <= 0)
            {
                RemainTime = 0;
                if (!Client.Ins.PassCardModule.PassEndAutoPopup && PassCardState == EPassCardState.Playing && !IsAutoShowOverView)
                {
                    PassCardOverAutoShowDialog();
                    Client.Ins.PassCardModule.SetAutoPopupProperty();
                }
            }
            RemainTimeCountDown();
        }

        if (Timer2 <= 0)
        {
            // CorrectStopBuy runs every 30 seconds of scaled time.
            Timer2 = 30;
            Client.Ins.Shop.CorrectStopBuy();
        }
        RefreshCharges();
        RefreshMonthCard();
        RefreshMonthCardCombination();
        RefreshDraWCard();
        RefreshIceGift();
        RefreshActivity();
        RefreshWorldTree();
        RefreshSevenDayGift();
        RefreshRecharge();
        PrePassCardActive();
        PassCardActive();
        JudgeSevenActIsEnd();

        dailyTaskRedHot.gameObject.SetActive(Client.Ins.Tasks.GetDailyTaskRedPoint());
        ShowMonthCardUsed();
        CheckCombinationCard();
        RefreshDiscountGift();
        RefreshCustomBundle();
        RefreshGuild();
        // Above level 7, Guide23 is forced to ended and the sub-island button always shows. At
        // lower levels the button follows Guide23.
        if (Client.Ins.Experience.NowLevel > 7)
        {
            if (!Client.Ins.Guide.Guide23.IsEnd)
            {
                Client.Ins.Guide.Guide23.IsEnd = true;
            }
            SubIsland.gameObject.SetActive(true);
        }
        else
        {
            SubIsland.gameObject.SetActive(Client.Ins.Guide.Guide23.IsEnd);
        }
    }
    #endregion

    #region 由情景1.7.1加入
    public void GetCircularTask()
    {
        Client.Ins.Tasks.GetOpenNewCirculayTask();
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
        // Removes every listener that EventRegister added in OnUIShow.
        EventRemove();
    }

    //老玩家开启副岛
    void JudgeOldPlayerOpenSub()
    {
    }

    private void OpenGuide25()
    {
        // Queues guide 24 while the sweet activity is open and Guide25 is neither waiting nor
        // done. It is checked on every show.
        if (Client.Ins.Game.SweetActivityIsOpen && !Client.Ins.Guide.Guide25.IsStayGuide() && !Client.Ins.Guide.Guide25.IsGuideEnd())
        {
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                Client.Ins.Guide.JudgeIsGuiding(24);
            }, DialogType.Guide, "甜心发明家引导");
        }
    }

    public void ShowDailyTaskBtn()
    {
        // The arrow keeps bouncing until the daily task dialog has been visited.
        DailyTask.SetActive(Client.Ins.Tasks.OpenDailyTask);
        DailyTaskArrow.SetActive(!Client.Ins.Tasks.IsGoneDailyTaskDialog);
        if (!Client.Ins.Tasks.IsGoneDailyTaskDialog)
        {
            StartArrowAction(DailyTaskArrow);
        }
        else
        {
            StopArrowAction();
        }
    }

    Sequence twe;
    public void StartArrowAction(GameObject arrow)
    {
        Vector3 backPos = arrow.transform.localPosition;
        // Moves the arrow 10 units left and down over 0.5 s, returns it over the next 0.5 s, and
        // loops forever (-1). twe keeps the latest sequence for StopArrowAction.
        twe = DOTween.Sequence().Insert(0, arrow.transform.DOLocalMove(new Vector3(backPos.x - 10f, backPos.y - 10f, backPos.z), 0.5f)).Insert(0.5f, arrow.transform.DOLocalMove(backPos, 0.5f)).SetLoops(-1);
    }
    public void StopArrowAction()
    {
        twe?.Kill();
    }

    public void DanceCoinIsOpen()
    {
        // Auto-opens the dance and coin dialogs only in the tile scene and only after the newbie
        // tasks, each one once through its IsAutoEje flag.
        if (Singleton<EffectManager>.Ins.sceneType != LoadingScene.TileScene)
        {
            return;
        }
        if (!Client.Ins.Tasks.IsNewbieTaskEnd())
        {
            return;
        }
        if (Client.Ins.Activity.StartDance)
        {
            if (!Client.Ins.Activity.IsAutoEjeDance)
            {
                Client.Ins.Activity.IsAutoEjeDance = true;
                AbunDanceDialog.Show(false);
            }
        }
        if (Client.Ins.Activity.StartCoin)
        {
            if (!Client.Ins.Activity.IsAutoEjeCoin)
            {
                Client.Ins.Activity.IsAutoEjeCoin = true;
                GoldCoinDialog.Show(false);
            }
        }
    }

    private void JudgeOldPlayerStartSeven()
    {
        // Starts the seven-day gift for players at level 7 or more who have not had it yet. The
        // window runs 8 days from now, so one opened on a Monday at 10:00 ends on the following
        // Tuesday at 10:00. OpenTimeZero holds today's midnight.
        if (Client.Ins.Experience.NowLevel < 7)
        {
            return;
        }
        if (!Client.Ins.Activity.IsStartedSeven)
        {
            if (Client.Ins.Activity.StartSevenDay)
            {
                return;
            }
            Client.Ins.Activity.IsStartedSeven = true;
            Client.Ins.Activity.StartSevenDay = true;

            Client.Ins.Activity.OpenTime = DateTime.Now.ToTimeStamp();
            Client.Ins.Activity.EndTime = Client.Ins.Activity.OpenTime.ToDateTime().AddDays(8).ToTimeStamp();
            Client.Ins.Activity.OpenTimeZero = DateTime.Now.Date.ToTimeStamp();

            ActivityModule.SetTimeLimitedActivity(ActivityType.SevenDayGift, Client.Ins.Activity.OpenTime.ToDateTime(), Client.Ins.Activity.OpenTime.ToDateTime().AddDays(8));
            ActivityModule.RegisterRedPoint(ActivityType.SevenDayGift, Client.Ins.Activity.IsNeedShowRedTip);
        }
    }

    private void JudgeSevenActIsEnd()
    {
        // Checked every frame from Update. Once the current timestamp is past EndTime,
        // Activity.IsStartSevDay is called.
        if (DateTime.Now.ToTimeStamp() > Client.Ins.Activity.EndTime)
        {
            Client.Ins.Activity.IsStartSevDay();
        }
    }
    #endregion

    private void JudgeHomeStarDesignIsOpen()
    {
        // When the feature is unlocked, fetches the season and, once the request returns,
        // registers its start and end as the HomeStarDesign activity window.
        if (Client.Ins.HomeStarDesign.IsUnlock)
        {
            Client.Ins.HomeStarDesign.GetContextQueToNet(() =>
            {
                var openTime = Client.Ins.HomeStarDesign.SeasonStartTime;
                var endTime = Client.Ins.HomeStarDesign.SeasonEndTime;
                ActivityModule.SetTimeLimitedActivity(ActivityType.HomeStarDesign, DateTimeExt.ToDateTime(openTime), DateTimeExt.ToDateTime(endTime));
            });
        }
    }

    public void OnClickVIP()
    {
        UserOwnerInfoDialog.Show();
    }

    public void RefreshAvatar()
    {
        // Reloads all avatars first when none is set, then loads the avatar and frame images. The
        // frame takes its sprite's native size.
        RefreshAvatarRed();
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
        // Shows when the avatar mark is set or the VIP daily exp is unclaimed, which is the same
        // condition as the VIP red point.
        ImgAvatarRed.SetActive(Client.Ins.Player.AvatarMainRedMark || !Client.Ins.VIP.hasGotDailyExp);
    }

    private void InitPreviewLock()
    {
        // Called from OnUIShow. RefreshPreviewLock then adds its component to this instance.
        _previewLock = Instantiate(PrefabPreviewLock, ObjPreviewEntrance.transform);
    }

    public void TestGoSubisLand()
    {
        // Saves and uploads before leaving, closes tips, flags touches as UI, and clears the UI
        // stack and the dialog queue before loading the sub island.
        Client.IsReload = true;
        Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Game);
        Client.Ins.CheckUploadData();
        if (Singleton<TipsManager>.Ins)
        {
            Singleton<TipsManager>.Ins.DespawnUITip();
        }
        if (BlackTipMask.Ins)
        {
            BlackTipMask.Ins.CloseDialog();
        }

        Singleton<InputManager>.Ins.IsTouchOnUI = true;
        Debug.Log("切换副岛");
        UIMod<ModMenu>.Ins.BackTo();
        Client.Ins.DialogQueue.Clear();

        LoadingDialog.OnShow();
        // The stage is the last entered one if its unlock level is at most the player level;
        // otherwise it is the passed stage with a minimum of 1. For example, a last stage
        // unlocking at 20, player level 15 and 0 passed stages load stage 1. MapDataDic must
        // contain LastEnterStage.
        var sceneParam = Client.Ins.SubIsland.MapDataDic[Client.Ins.SubPlayer.LastEnterStage].UnlockLevel <= Client.Ins.Player.Me.Level
            ? Client.Ins.SubPlayer.LastEnterStage
            : Mathf.Max(1, Client.Ins.SubPlayer.PassedStage);
        LoadingDialog.Ins.StartLoad("SubIslandScene", LoadingScene.SubislandScene, (isSuccess) =>
        {
        }, sceneParam, true);
    }

    #region private Field

    /// <summary>
    /// Per-category red point results, filled by SpriteMapRedTipState.
    /// </summary>
    Dictionary<int, bool> TipsState = new Dictionary<int, bool>();
    /// <summary>
    /// Scratch data reused by IsShowRedTips on each call.
    /// </summary>
    List<ShopData> shopDatas = new List<ShopData>();
    List<int> freeGoodsID = new List<int>();
    /// <summary>
    /// Keeps ShowMonthCardUsed72 from opening the limit dialog more than once per instance.
    /// </summary>
    bool isShowMonthCardUsed72;
    /// <summary>
    /// Countdown to the next one-second tick in Update. OpenPrePassCard sets it to 0 to force an
    /// immediate tick.
    /// </summary>
    float Timer = 1f;
    /// <summary>
    /// Countdown to the next CorrectStopBuy call.
    /// </summary>
    float Timer2 = 30f;
    #endregion
}
}
