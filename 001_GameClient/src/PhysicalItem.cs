/*
 * Renders one energy shop entry whose layout, data and click action depend on the PhysicalType
 * passed to BindData: card, coin purchase, premium pack, ad reward, or one of two tutorial
 * variants. Init shows the matching panels, fills texts and amounts, and attaches one click
 * handler; the amounts it stores are read back by the click handlers. Update refreshes the card
 * and ad countdowns every frame. PhysicalModule events switch the card and ad buttons between gray
 * and normal materials. BindData must run before the entry has content or a click action.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using XUI;
using GameClient;
using UI;
using Game;

public class PhysicalItem : PhysicalBaseItem
{

    [Header("商品")]
    public GameObject Good;
    public Image Img_Good;
    public Text Text_GoodName;
    public Text Text_GoodNum;
    public Text Text_Price;
    public Sprite[] GoodSprites;

    [Header("额外奖励")]
    public GameObject ExtraGood;
    public Text Text_ExtraGoodNum;

    [Header("体力乐透卡")]
    public GameObject Card;
    public GameObject CardTime;
    public Image Img_hat;
    public Spine.Unity.SkeletonGraphic skeletonCard;
    public Text Text_CardTime;

    [Header("按钮")]
    public Button BtnClick;
    public Sprite Sprite_Grey;
    public GameObject Btn_Good;
    public GameObject Btn_Ads;
    public Text Text_BtnAds;
    public Image Img_AdsIcon;

    public GameObject Btn_Card;
    public Text Text_BtnCard;

    public GameObject Btn_Lock;

    /// <summary>
    /// Price, energy amount and bonus energy are set by the Init*Data methods and read later by the
    /// click handlers, so a handler uses whatever values the last Init*Data call stored.
    /// </summary>
    private int _price;
    private int _hpAmount;
    private int _hpExtraAmount;
    /// <summary>
    /// Set only by BindData; lets OnEnable tell a configured entry from one that was never bound.
    /// </summary>
    private bool _bound;

    void OnEnable()
    {
        PhysicalModule.ReceivePhysicalStrengthCard.Register(GetCard);
        // The refresh events were cleared in OnDisable, so a bound entry registers its own again.
        if (_bound && physicalType == PhysicalType.Card)
        {
            // Removing first keeps the handler to a single registration when the entry is enabled
            // several times.
            PhysicalModule.RefreshPhysicalCardItem.Remove(RefreshCardItem);
            PhysicalModule.RefreshPhysicalCardItem.Register(RefreshCardItem);
        }
        if (_bound && physicalType == PhysicalType.Ads)
        {
            PhysicalModule.RefreshPhysicalAdsItem.Remove(RefreshAdsItem);
            PhysicalModule.RefreshPhysicalAdsItem.Register(RefreshAdsItem);
        }
    }

    void OnDisable()
    {
        PhysicalModule.ReceivePhysicalStrengthCard.Remove(GetCard);
        // RemoveAll clears every handler on these shared static events, including those of other
        // entries, which is why OnEnable registers the refresh handler again.
        PhysicalModule.RefreshPhysicalCardItem.RemoveAll();
        PhysicalModule.RefreshPhysicalAdsItem.RemoveAll();
    }

    /// <summary>
    /// Stores the type before Init so the switch and later Update and GetCard checks see it.
    /// </summary>
    public void BindData(PhysicalType type)
    {
        physicalType = type;
        _bound = true;
        Init();
    }

    /// <summary>
    /// AddListener appends to the button's existing listeners, so each Init call adds one more
    /// handler. Types not listed leave the panels as the prefab has them and attach no handler.
    /// </summary>
    void Init()
    {
        switch (physicalType)
        {
            case PhysicalType.Card:
                InitCard();
                BtnClick.onClick.AddListener(OnClickCard);
                break;
            case PhysicalType.Normal:
                InitNormal();
                BtnClick.onClick.AddListener(OnClickBuy);
                break;
            case PhysicalType.Premium:
                InitPremium();
                BtnClick.onClick.AddListener(OnClickBuy);
                break;
            case PhysicalType.Ads:
                InitAds();
                BtnClick.onClick.AddListener(OnClickAds);
                break;
            case PhysicalType.GuideFree:
                InitGuide();
                BtnClick.onClick.AddListener(OnClickFree);
                break;
            case PhysicalType.GuideCard:
                InitGuideCard();
                BtnClick.onClick.AddListener(OnClickFreeCard);
                break;
            default:break;
        }
    }

    private void SetHPAmount(int hpNum)
    {
        _hpAmount = hpNum;
        Text_GoodNum.text = _hpAmount.ToString();
    }

    private void SetExtraAmount(int extra)
    {
        _hpExtraAmount = extra;
        Text_ExtraGoodNum.text = "+" + _hpExtraAmount.ToString();
    }

    private void SetPrice(int price)
    {
        _price = price;
        Text_Price.text = _price.ToString();
    }

    /// <summary>
    /// 引导免费物品
    /// </summary>
    private void InitGuide()
    {
        Good.SetActive(true);
        ExtraGood.SetActive(true);
        Card.SetActive(false);

        Btn_Good.SetActive(true);
        Btn_Ads.SetActive(false);
        Btn_Card.SetActive(false);

        InitGuideFreeData();
    }
    private void InitGuideFreeData()
    {
        Text_GoodName.text = LocalizedUtil.T("PHYSICALITEM_INITGUIDEFREEDATA");
        // Unlike the other entries, this one uses a fixed sprite slot and does not index by the
        // type value.
        Img_Good.sprite = GoodSprites[2];
        Img_Good.SetNativeSize();
        SetHPAmount(80);
        SetExtraAmount(10);
        // Written directly rather than through SetPrice, so the label shows localized text instead
        // of "0"; OnClickFree spends nothing anyway.
        _price = 0; 
        Text_Price.text = LocalizedUtil.T("UI_SPEEDBUILDWINDOW_REFRESHTIME");
    }

    /// <summary>
    /// 引导的体力乐透卡
    /// </summary>
    private void InitGuideCard()
    {
        Good.SetActive(false);
        Card.SetActive(true);
        Btn_Good.SetActive(false);
        Btn_Ads.SetActive(false);
        Btn_Card.SetActive(true);
        InitGuideCardData();
    }
    private void SetGuideCardTime()
    {
        // Shows the countdown for the open window when a card can be claimed now, otherwise the
        // countdown to the next window. Unlike SetCardTime, it never grays the button.
        if (Client.Ins.Physical.DetectCardTimeExpired() && Client.Ins.Physical.CanGetHpCard)
        {
            Text_CardTime.text = Client.Ins.Physical.GetCurrentCardCoutDown();
        }
        else
        {
            Text_CardTime.text = Client.Ins.Physical.GetNextCardCoutDown();
        }
    }
    private void InitGuideCardData()
    {
        Text_BtnCard.text = LocalizedUtil.T("PHYSICALITEM_INITGUIDECARDDATA");
        // The tutorial card button is enabled no matter what the claim window state is.
        BtnClick.enabled = true;
    }

    /// <summary>
    /// 体力乐透卡
    /// </summary>
    private void InitCard()
    {
        // Only card entries listen for the card refresh event, and this registration happens once
        // per Init.
        PhysicalModule.RefreshPhysicalCardItem.Register(RefreshCardItem);
        Good.SetActive(false);
        Card.SetActive(true);
        Btn_Good.SetActive(false);
        Btn_Ads.SetActive(false);
        Btn_Card.SetActive(true);
        InitCardData();
    }
   
    private void InitCardData()
    {
        Text_GoodName.text = LocalizedUtil.T("PHYSICALITEM_INITCARDDATA");

        // The card is claimable only when the claim window is open and a card is still available;
        // every other case grays the button.
        if (Client.Ins.Physical.DetectCardTimeExpired() && Client.Ins.Physical.CanGetHpCard)
        {
            Text_BtnCard.text = LocalizedUtil.T("PHYSICALITEM_INITGUIDECARDDATA");
            BtnClick.enabled = true;
        }
        else
        {
            SetCardGray();
        }
    }

    /// <summary>
    /// Disables clicks as well as graying, so a gray card cannot be pressed until RefreshCardItem
    /// runs.
    /// </summary>
    private void SetCardGray()
    {
        Text_BtnCard.text = LocalizedUtil.T("PHYSICALITEM_SETCARDGRAY");
        BtnClick.enabled = false;
        SetGrayMaterial(BtnClick.GetComponent<Image>());
        SetGrayMaterial(Img_hat);
        SetGrayMaterial(Text_BtnCard);
    }

    /// <summary>
    /// Reverses SetCardGray: restores the label, re-enables the button and puts back the original
    /// materials.
    /// </summary>
    private void RefreshCardItem(ClientEvent clientEvent, object[] args)
    {
        Text_BtnCard.text = LocalizedUtil.T("PHYSICALITEM_INITGUIDECARDDATA");
        BtnClick.enabled = true;
        RecallMaterial(BtnClick.GetComponent<Image>());
        RecallMaterial(Img_hat);
        RecallMaterial(Text_BtnCard);
    }

    /// <summary>
    /// Card entries record the claim time and gray out. Guide-card entries also drop all click
    /// handlers and advance the tutorial. Other types ignore the event.
    /// </summary>
    private void GetCard(ClientEvent clientEvent, object[] args)
    {
        if (physicalType == PhysicalType.Card)
        {
            Client.Ins.Physical.RecordGetCardTime();
            SetCardGray();
        }
        if (physicalType == PhysicalType.GuideCard)
        {
            BtnClick.onClick.RemoveAllListeners();
            Client.Ins.Physical.RecordGetCardTime();
            SetCardGray();
            // Advances tutorial 5 after the card is received, then runs JudgeIsGuiding(4).
            Client.Ins.Guide.Guide5.UpStep(1);
            Client.Ins.Guide.JudgeIsGuiding(4);
        }

    }

    private void SetCardTime()
    {
        // Called every frame. Reaching the else branch while CanGetHpCard is true means the window
        // is not open yet, so the button is grayed again on every frame until the window opens.
        if (Client.Ins.Physical.DetectCardTimeExpired() && Client.Ins.Physical.CanGetHpCard)
        {
            Text_CardTime.text = Client.Ins.Physical.GetCurrentCardCoutDown();
        }
        else
        {
            if (Client.Ins.Physical.CanGetHpCard)
                SetCardGray();

            Text_CardTime.text = Client.Ins.Physical.GetNextCardCoutDown();
        }
    }

    /// <summary>
    /// 广告
    /// </summary>
    private void InitAds()
    {
        PhysicalModule.RefreshPhysicalAdsItem.Register(RefreshAdsItem);
        Good.SetActive(true);
        ExtraGood.SetActive(false);
        Card.SetActive(false);

        Btn_Good.SetActive(false);
        Btn_Ads.SetActive(true);
        Btn_Card.SetActive(false);
        InitAdsData();
    }
    
    private void InitAdsData()
    {
        Text_GoodName.text = LocalizedUtil.T("PHYSICALITEM_INITADSDATA");
        // Indexes the sprite array by the enum's integer value, so GoodSprites needs an entry at
        // that position for each type that uses it.
        Img_Good.sprite = GoodSprites[(int)physicalType];
        Img_Good.SetNativeSize();
        // Ad rewards are a fixed 30 energy.
        SetHPAmount(30);
        Text_BtnAds.text = Client.Ins.Physical.GetNextAdsTime();

        // Only the look is grayed here; the button stays clickable, and OnClickAds shows a tip
        // instead.
        if (!Client.Ins.Physical.CanGetAds)
        {
            SetAdsGray();
        }
    }

    private void SetAdsGray()
    {
        SetGrayMaterial(BtnClick.GetComponent<Image>());
        SetGrayMaterial(Img_Good);
        SetGrayMaterial(Img_AdsIcon);
        SetGrayMaterial(Text_BtnAds);
    }

    /// <summary>
    /// Restores the materials that SetAdsGray replaced.
    /// </summary>
    private void RefreshAdsItem(ClientEvent clientEvent, object[] args)
    {
        RecallMaterial(BtnClick.GetComponent<Image>());
        RecallMaterial(Img_Good);
        RecallMaterial(Img_AdsIcon);
        RecallMaterial(Text_BtnAds);
    }

    /// <summary>
    /// The label updates only while ads are unavailable; once they become available it keeps the
    /// last text it was given.
    /// </summary>
    private void SetAdsTime()
    {
        if (!Client.Ins.Physical.CanGetAds)
        {
            Text_BtnAds.text = Client.Ins.Physical.GetNextAdsTime();
        }
    }

    /// <summary>
    /// 商店购买
    /// </summary>
    private void InitNormal()
    {
        Good.SetActive(true);
        ExtraGood.SetActive(false);
        Card.SetActive(false);

        Btn_Good.SetActive(true);
        Btn_Ads.SetActive(false);
        Btn_Card.SetActive(false);
        InitNormalData();
    }

    /// <summary>
    /// 商店进阶购买
    /// </summary>
    private void InitPremium()
    {
        Good.SetActive(true);
        ExtraGood.SetActive(true);
        Card.SetActive(false);

        Btn_Good.SetActive(true);
        Btn_Ads.SetActive(false);
        Btn_Card.SetActive(false);
        InitPremiumData();
    }

    
    private void InitNormalData()
    {
        Text_GoodName.text = LocalizedUtil.T("PHYSICALITEM_INITNORMALDATA");
        Img_Good.sprite = GoodSprites[(int)physicalType];
        Img_Good.SetNativeSize();
        int current=Client.Ins.Physical.GetPhysicalByCoin();
        SetHPAmount(current);
        // Price is energy units times the unit coin price, e.g. 20 units at 5 coins each gives a
        // price of 100.
        SetPrice(current * Client.Ins.Physical.GetPhysicalPriceByCoin());
    }

    private void InitPremiumData()
    {
        // Reuses the name key from the tutorial free entry.
        Text_GoodName.text = LocalizedUtil.T("PHYSICALITEM_INITGUIDEFREEDATA");
        Img_Good.sprite = GoodSprites[(int)physicalType];
        Img_Good.SetNativeSize();
        SetHPAmount(80);
        SetExtraAmount(10);
        // The premium price is cast to int, so any fractional part is dropped.
        SetPrice((int)Client.Ins.Physical.GetPremiumPackPrice());
    }

    private void OnClickBuy()
    {
        // If SpendCoin returns false, nothing happens: no energy is granted and nothing is saved.
        if (Client.Ins.Player.SpendCoin(_price))
        {
            int fly = 0;
            switch (physicalType)
            {
                case PhysicalType.Normal:
                    fly = _hpAmount;
                    // A normal purchase locks the entry, so it can be bought once per bind.
                    BtnClick.enabled = false;
                    Btn_Lock.SetActive(true);
                    Btn_Good.SetActive(false);
                    SetGrayMaterial(BtnClick.GetComponent<Image>());
                    break;
                case PhysicalType.Premium:
                    // Premium grants the base plus the bonus, e.g. 80 + 10 = 90.
                    fly = _hpAmount + _hpExtraAmount;
                    Client.Ins.Physical.BuyPremiumPackNum++;
                    Client.Ins.Physical.TodayBuyPremiumPackNum++;
                    // Reloads the premium data after the counters change, so the next click spends
                    // whatever price GetPremiumPackPrice now returns.
                    InitPremiumData();
                    break;
            }    
              
            Client.Ins.Player.AddEnergyFly(fly, transform != null, transform);
            Client.Ins.SaveLocalGameData();
        }
    }

    private void OnClickAds()
    {
        if (Client.Ins.Physical.CanGetAds)
        {
            // Energy is granted, the ad use recorded and the data saved only inside the callback
            // passed to Ads_ShowVideo.
            Utility.Ads_ShowVideo(() =>
            {
                Client.Ins.Player.AddEnergyFly(_hpAmount, transform != null, transform);
                Client.Ins.Physical.LookAdsHp();
                SetAdsGray();
                Client.Ins.SaveLocalGameData();
            },"");
        }
        else
        {
            CommonTip.Show(LocalizedUtil.T("PHYSICALITEM_ONCLICKADS"));
        }
    }

    private void OnClickCard()
    {
        // Outside the claim window the click only logs. Inside the window with no card available,
        // it disables the button. Only when both checks pass does it open the card dialog.
        if (!Client.Ins.Physical.DetectCardTimeExpired())
        {
            Debug.Log("不在领取时间范围");
            Debug.Log("CanGetHpCard:" + Client.Ins.Physical.CanGetHpCard);
            return;
        }
        if (!Client.Ins.Physical.CanGetHpCard)
        {
            BtnClick.enabled = false;
            return;
        }

        PhysicalCardDialog.Show();

    }
    private void OnClickFree()
    {
        // Grants base plus bonus without spending coins, e.g. 80 + 10 = 90 for the tutorial entry.
        int fly = _hpAmount + _hpExtraAmount;
        Client.Ins.Player.AddEnergyFly(fly, transform != null, transform);

        if (physicalType == PhysicalType.GuideFree)
        {
            BtnClick.enabled = false;
            Btn_Lock.SetActive(true);
            Btn_Good.SetActive(false);
            SetGrayMaterial(BtnClick.GetComponent<Image>());
        }

        // Moves tutorial 4 forward, closes the menu and the tip, starts the shop step, and then
        // saves.
        Client.Ins.Guide.Guide4.UpStep(1);
        Client.Ins.Guide.JudgeIsGuiding(3);
        ModMenu.Ins.Back(true);
        Singleton<TipsManager>.Ins.DespawnUITip();
        Client.Ins.Guide.Guide4.ShopGuide();
        Client.Ins.SaveLocalGameData();

    }

    private void OnClickFreeCard()
    {
        // Closes the tutorial mask only if one exists, then opens the card dialog; receiving the
        // card is handled later by GetCard.
        if (SingleUiBehaviour<BlackTipMask>.Ins) SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();

        Singleton<TipsManager>.Ins.DespawnUITip();
        BtnClick.enabled = false;
        Client.Ins.Guide.Guide5.UpStep(1);
        PhysicalCardDialog.Show();
    }

    /// <summary>
    /// Only card, ad and guide-card entries have a per-frame countdown; the other types do nothing
    /// here.
    /// </summary>
    private void Update()
    {
        if (physicalType == PhysicalType.Card)
        {
            SetCardTime();
        }
        if (physicalType == PhysicalType.Ads)
        {
            SetAdsTime();
        }
        if (physicalType == PhysicalType.GuideCard)
        {
            SetGuideCardTime();
        }
    }


}
