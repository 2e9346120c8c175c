/*
 * Premium energy pack row in the energy shop, bought with coins. InitData builds its view from the
 * physical module: a grey button and price when no pack can be bought, the base energy amount, a
 * VIP extra amount shown only when above zero, and the pack price. The row refreshes on enable and
 * on VIP level changes, through an event registered in OnEnable and removed in OnDisable. Update
 * also refreshes it once buying becomes possible again.
 */
using DG.Tweening;
using FX;
using GameClient;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Security;
using XPlugin.Security.AntiCheatValue;
using XUI;
using Object = System.Object;

public class PhysicalItem_Premium : PhysicalBaseItem
{
    [Header("按钮")] public Image ImgButton_Click;
    public GameObject Btn_Buy;
    public GameObject Btn_Lock;

    [Header("信息")] public Text Text_GoodName;
    public Text Text_GoodNum;
    public Text Text_Price;
    public Text Text_ExtraGoodNum;
    public GameObject extraGoodObj;

    private cint getExtraEnergyAmount => Client.Ins.Player.Me.VipLevel.Data.AdditionalStaminaBought;

    private bool canBuy => Client.Ins.Physical.CanBuyPhysicsPack();

    private bool _isBtnCanClick = true;

    private void OnEnable()
    { 
        Init();
        VIPModule.EventOnVIPLevelChange.Register(OnVipLvUp);
    }

    private void OnDisable()
    {
        VIPModule.EventOnVIPLevelChange.Remove(OnVipLvUp);
    }

    private void OnVipLvUp(ClientEvent e,params Object[] args)
    {
        InitData();
    }


    public override void Init()
    {
        InitData();
    }


    public override void InitData()
    {
        // Remembers whether buying was allowed at this refresh; Update compares it with the live
        // canBuy to detect the moment the row unlocks.
        _isBtnCanClick = canBuy;

        UGUIGrey.SetGreyMaterail(ImgButton_Click, !canBuy);
        UGUIGrey.SetGreyMaterail(Text_Price, !canBuy);
        Text_GoodName.text = LocalizedUtil.T("PHYSICALITEM_INITGUIDEFREEDATA");
        SetHPAmount(Text_GoodNum, Client.Ins.Physical.GetEnergyAmount);
        bool hasExtra = getExtraEnergyAmount > 0;
        if (hasExtra)
        {
            SetExtraAmount(Text_ExtraGoodNum, getExtraEnergyAmount);
        }

        extraGoodObj.SetActive(hasExtra);
        SetPrice(Text_Price, Client.Ins.Physical.GetPremiumPackPrice());
    }


    public void OnClickBuy()
    {
        if (!canBuy)
        {
            CommonTip.Show(LocalizedUtil.T("HOMESHOPGOODITEM_ONCLICKBUY"));
            return;
        }

        // Nothing changes unless SpendCoin accepts Price; the grant, counters, event, save and
        // stat call all sit inside this branch.
        if (Client.Ins.Player.SpendCoin(Price))
        {
            int sumAmount = HpAmount + HpExtraAmount;
            Client.Ins.Physical.BuyPremiumPackNum++;
            Client.Ins.Physical.TodayBuyPremiumPackNum++;
            ShopModule.EventOnCoinBuyEngery?.Trigger();
            //刷新折扣
            InitData();
            Client.Ins.Player.AddEnergyFly(sumAmount, transform != null, transform);
            Client.Ins.SaveLocalGameData();
            PhysicalShopDialog.Ins.DotPlayBuyPower();
        }
    }

    private void Update()
    {
        if (!_isBtnCanClick && canBuy)
        {
            InitData();
        }
    }
}
