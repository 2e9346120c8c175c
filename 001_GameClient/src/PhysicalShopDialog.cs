/*
 * Energy shop popup. On show it plays the popup effect, sets up the coin and energy bars, builds
 * the goods list and starts the full-recovery countdown if stamina is below its maximum. Goods are
 * prefabs instantiated under CreatePos in a fixed order. Which goods appear depends on whether the
 * premium or card tutorial is active, and the tutorial rows are kept in public fields for the
 * guide code. DotPlayBuyPower is called by the item rows after a purchase; both Dot methods count
 * actions and report them per play day.
 */
using FX;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using Game;

public class PhysicalShopDialog : SingleUiBehaviour<PhysicalShopDialog>
{
    public Transform Main;
    public Image Mask;

    public GameObject ContentNode;
    public GameObject PhysicalItemPrefab;
    public Transform CreatePos;

    /// <summary>
    /// Countdown row shown only while stamina is below its maximum; Text_FullTime inside it shows
    /// the time until full.
    /// </summary>
    public GameObject FullRecoveryTime;
    public Text Text_FullTime;

    [Header("预制体")] public GameObject PhysicalItem_Normal;
    public GameObject PhysicalItem_Premium;
    public GameObject PhysicalItem_Ads;
    public GameObject PhysicalItem_Card;
    public GameObject LockItemPrefab;
    public GameObject PhysicalItem_PremiumGuide;
    public GameObject PhysicalItem_CardGuide;

    /// <summary>
    /// Set once DetectFullPhysical finds stamina below maximum; Update refreshes the countdown only
    /// while it is true.
    /// </summary>
    private bool lockUpdate;
    /// <summary>
    /// Filled by CreateItem for the guide rows and left unset when the plain layout is built.
    /// </summary>
    [HideInInspector]
    public PhysicalItem_PremiumGuide GuidePhysicalItemGoods;
    [HideInInspector]
    public PhysicalItem_CardGuide GuidePhysicalItemCard;

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay(new[] { "UI/MergeForest/PhysicalShopDialog" });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        EffectManager.Ins.PopupDialogShow(Main, Mask);
        MainObjectActive();
        InitGoods();
        DetectFullPhysical();
        // Camera following is frozen only in the tile scene, and OnUIClose restores it under the
        // same check.
        if (EffectManager.Ins.sceneType == LoadingScene.TileScene)
        {
            SmoothFollow.Ins.IsCanMove = false;
        }

        AudioManager.Ins.ShowDialogAudioClip();
        
        //2.24 精力商店打开打点
        StatEvent.Stamina_Shop_Open?.Trigger();
        
        
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
        if (EffectManager.Ins.sceneType == LoadingScene.TileScene)
        {
            SmoothFollow.Ins.IsCanMove = true;
        }
    }

    /// <summary>
    /// Switches the top bars for shopping: coin bar shown, energy bar hidden, and the collect
    /// display set to coin and energy.
    /// </summary>
    private void MainObjectActive(bool active = true)
    {
        EffectManager.Ins.ShowCoin(true, true);
        EffectManager.Ins.ShowPhysical(false, false);
        EffectManager.Ins.Show(CollectType.Coin, CollectType.Energy);
    }

    #region 商品栏

    /// <summary>
    /// The premium tutorial takes priority over the card tutorial; only when neither guide check
    /// passes is the normal list built.
    /// </summary>
    public void InitGoods()
    {
        if (Client.Ins.Guide.CheckOpenGuidePhysicalPremiumItem())
        {
            CreateGuidePremiumItem();
        }
        else if (Client.Ins.Guide.CheckOpenGuidePhysicalCardItem())
        {
            CreateGuideCardItem();
        }
        else
        {
            CreateAllItem();
        }
    }

    private void CreateGuidePremiumItem()
    {
        // The free guide row appears only at Guide4 step 1; later steps keep the rest of this
        // layout without it.
        if (Client.Ins.Guide.Guide4.Step == 1)
        {
            CreateItem(PhysicalType.GuideFree);
        }

        if (Client.Ins.Physical.DetectNormalItem())
        {
            CreateItem(PhysicalType.Normal);
        }

        // This layout has no paid premium row; the ads and lock rows always follow.
        CreateItem(PhysicalType.Ads);
        CreateItem(PhysicalType.Lock);
        // Forces the layout to recompute now, so the new rows have their positions before the
        // guide step is checked in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(CreatePos.GetComponent<RectTransform>());
        Client.Ins.Guide.JudgeIsGuiding(3);
    }

    private void CreateGuideCardItem()
    {
        // The flag is set whenever this layout is built, even when the guide card itself is not
        // created.
        Client.Ins.Physical.IsGuidingCard = true;
        if (Client.Ins.Guide.Guide5.Step == 1)
        {
            // Card time is refreshed before the guide card row is created; both run only at Guide5
            // step 1.
            Client.Ins.Physical.SetCurrentCardTimeInfo();
            Client.Ins.Physical.SetCanGetCardByNewTime();
            CreateItem(PhysicalType.GuideCard);
        }

        if (Client.Ins.Physical.DetectNormalItem())
        {
            CreateItem(PhysicalType.Normal);
        }

        CreateItem(PhysicalType.Premium);
        CreateItem(PhysicalType.Ads);
        CreateItem(PhysicalType.Lock);
        LayoutRebuilder.ForceRebuildLayoutImmediate(CreatePos.GetComponent<RectTransform>());
        Client.Ins.Guide.JudgeIsGuiding(4);
    }


    private void CreateAllItem()
    {
        //拉取新时间
        Client.Ins.Physical.SetCurrentCardTimeInfo();
        Client.Ins.Physical.SetCanGetCardByNewTime();
        // The card row needs GuideNoEnoughPhysical of 2 or more; at 1 no card is shown.
        if (Client.Ins.Physical.GuideNoEnoughPhysical >= 2)
        {
            CreateItem(PhysicalType.Card);
        }

        // Unlike the guide layouts, the normal row here also requires CanBuyNormalItem to return
        // false.
        if (Client.Ins.Physical.DetectNormalItem() && !Client.Ins.Physical.CanBuyNormalItem())
        {
            CreateItem(PhysicalType.Normal);
        }

        CreateItem(PhysicalType.Premium);
        CreateItem(PhysicalType.Ads);
        CreateItem(PhysicalType.Lock);
    }
    
    /// <summary>
    /// Instantiates the matching prefab as the last child of CreatePos, so call order sets row
    /// order. Guide rows also store their component for the guide code; a type with no case adds
    /// nothing.
    /// </summary>
    private void CreateItem(PhysicalType type)
    {
        switch (type)
        {
            case PhysicalType.Card:
                Instantiate(PhysicalItem_Card, CreatePos);
                break;
            case PhysicalType.Normal:
                Instantiate(PhysicalItem_Normal, CreatePos);
                break;
            case PhysicalType.Premium:
                Instantiate(PhysicalItem_Premium, CreatePos);
                break;
            case PhysicalType.Ads:
                Instantiate(PhysicalItem_Ads, CreatePos);
                break;
            case PhysicalType.GuideFree:
                var guidePhysicalItem_goods = Instantiate(PhysicalItem_PremiumGuide, CreatePos);
                GuidePhysicalItemGoods = guidePhysicalItem_goods.GetComponent<PhysicalItem_PremiumGuide>();
                break;
            case PhysicalType.GuideCard:
                var guidePhysicalItem_card = Instantiate(PhysicalItem_CardGuide, CreatePos);
                GuidePhysicalItemCard = guidePhysicalItem_card.GetComponent<PhysicalItem_CardGuide>();
                break; 
            case PhysicalType.Lock:
                Instantiate(LockItemPrefab, CreatePos);
                break;
        }
    }


    /// <summary>
    /// Compares current stamina with its maximum once per show; at or above the maximum the
    /// countdown row stays hidden.
    /// </summary>
    public void DetectFullPhysical()
    {
        if (Client.Ins.Player.GetStamina() < Client.Ins.Player.GetMaxStamina())
        {
            FullRecoveryTime.SetActive(true);
            lockUpdate = true;
        }
        else
        {
            FullRecoveryTime.SetActive(false);
        }
    }

    private void Update()
    {
        if (lockUpdate)
        {
            // Rewritten every frame from RestoreAllTime; when that reaches zero or below, the
            // countdown row is hidden.
            Text_FullTime.text = SUtility.Kit_NumToTimeFull(Client.Ins.Player._strength.RestoreAllTime);
            if (Client.Ins.Player._strength.RestoreAllTime <= 0)
            {
                FullRecoveryTime.SetActive(false);
            }
        }
    }

    #endregion

    public void OnClickBack()
    {
        // EffectManager.Back runs immediately, while menu navigation and the dialog queue wait for
        // the close animation's callback.
        EffectManager.Ins.Back();
        EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
        {
            UIMod<ModMenu>.Ins.Back(true);
            // Asks the dialog queue for its next entry only after this popup has been navigated
            // away.
            Client.Ins.DialogQueue.TryDequeue();
        });
        AudioManager.Ins.CloseDialogAudioClip();
    }
    
    /// <summary>
    /// 体力点位全埋点SA
    /// </summary>
    public void DotPlayBuyPower()
    {
        // The counter is incremented before the switch, so it grows even on play days outside 1 to
        // 7, which report nothing.
        Client.Ins.Shop.ShopBuyTimes += 1;
        // For example, on play day 3 when ShopBuyTimes becomes 5, Stamina_Shop_Coins_Day3 is
        // triggered with buy_stamina_coins_day3_times and 5.
        switch (Client.Ins.Game.playedDateReal)
        {
            case 1:
                StatEvent.Stamina_Shop_Coins_Day1?.Trigger("buy_stamina_coins_day1_times", Client.Ins.Shop.ShopBuyTimes);
                break;
            case 2:
                StatEvent.Stamina_Shop_Coins_Day2?.Trigger("buy_stamina_coins_day2_times", Client.Ins.Shop.ShopBuyTimes);
                break;
            case 3:
                StatEvent.Stamina_Shop_Coins_Day3?.Trigger("buy_stamina_coins_day3_times", Client.Ins.Shop.ShopBuyTimes);
                break;
            case 4:
                StatEvent.Stamina_Shop_Coins_Day4?.Trigger("buy_stamina_coins_day4_times", Client.Ins.Shop.ShopBuyTimes);
                break;
            case 5:
                StatEvent.Stamina_Shop_Coins_Day5?.Trigger("buy_stamina_coins_day5_times", Client.Ins.Shop.ShopBuyTimes);
                break;
            case 6:
                StatEvent.Stamina_Shop_Coins_Day6?.Trigger("buy_stamina_coins_day6_times", Client.Ins.Shop.ShopBuyTimes);
                break;
            case 7:
                StatEvent.Stamina_Shop_Coins_Day7?.Trigger("buy_stamina_coins_day7_times", Client.Ins.Shop.ShopBuyTimes);
                break;
        }
    }

    /// <summary>
    /// Ad counterpart of DotPlayBuyPower: it bumps ShopWatchTimes and reports it under the matching
    /// Stamina_Shop_Ad event for play days 1 to 7. On other days it only bumps the count.
    /// </summary>
    public void DotPlayWatchPower()
    {
        Client.Ins.Shop.ShopWatchTimes += 1;
        switch (Client.Ins.Game.playedDateReal)
        {
            case 1:
                StatEvent.Stamina_Shop_Ad_Day1?.Trigger("Ad_get_stamina_day1_times",Client.Ins.Shop.ShopWatchTimes);
                break;
            case 2:
                StatEvent.Stamina_Shop_Ad_Day2?.Trigger("Ad_get_stamina_day2_times", Client.Ins.Shop.ShopWatchTimes);
                break;
            case 3:
                StatEvent.Stamina_Shop_Ad_Day3?.Trigger("Ad_get_stamina_day3_times", Client.Ins.Shop.ShopWatchTimes);
                break;
            case 4:
                StatEvent.Stamina_Shop_Ad_Day4?.Trigger("Ad_get_stamina_day4_times", Client.Ins.Shop.ShopWatchTimes);
                break;
            case 5:
                StatEvent.Stamina_Shop_Ad_Day5?.Trigger("Ad_get_stamina_day5_times", Client.Ins.Shop.ShopWatchTimes);
                break;
            case 6:
                StatEvent.Stamina_Shop_Ad_Day6?.Trigger("Ad_get_stamina_day6_times", Client.Ins.Shop.ShopWatchTimes);
                break;
            case 7:
                StatEvent.Stamina_Shop_Ad_Day7?.Trigger("Ad_get_stamina_day7_times", Client.Ins.Shop.ShopWatchTimes);
                break;
            default:
                break;
        }
    }
}
