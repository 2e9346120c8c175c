/*
 * Tutorial version of the premium energy row, shown during a guide step. It displays a fixed 80
 * energy with a label in place of a coin price, and greys its button when the physical module says
 * no pack can be bought. Clicking it spends no coins. Instead it locks the row, grants the energy,
 * advances the guide and dismisses the guide's overlay and tip before saving.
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


public class PhysicalItem_PremiumGuide : PhysicalBaseItem
{
    public GameObject extraGoodObj;
    [Header("按钮")]
    public Button Button_Click;
    public GameObject Btn_Buy;
    public GameObject Btn_Lock;

    [Header("信息")]
    public Text Text_GoodName;
    public Text Text_GoodNum;
    public Text Text_Price;
    public Text Text_ExtraGoodNum;
    
    
    private cint getExtraEnergyAmount => Client.Ins.Player.Me.VipLevel.Data.AdditionalStaminaBought;

    private void OnEnable()
    {
        Init();
    }


    public override void Init()
    {
        InitData();
        if (!Client.Ins.Physical.CanBuyPhysicsPack())
        {
            SetGrayMaterial(Button_Click.transform.GetComponent<Image>());
        }
        else
        {
            RecallMaterial(Button_Click.transform.GetComponent<Image>());
        }
    }

    public override void InitData()
    {
        Text_GoodName.text = LocalizedUtil.T("PHYSICALITEM_INITGUIDEFREEDATA");
        SetHPAmount(Text_GoodNum, 80);
        if (getExtraEnergyAmount == 0)
        {
            extraGoodObj.SetActive(false);
        }
        else
        {
            SetExtraAmount(Text_ExtraGoodNum, getExtraEnergyAmount);
        }
        
        
        SetPrice(Text_Price, 0);
        SetPrice(Text_Price, LocalizedUtil.T("GAME_MINERALSPEEDCAMPDIALOG_UPDATE"));
    }


     public void OnClickBuy()
     {
         int sumAmount = 0;
         sumAmount = HpAmount + HpExtraAmount;
         // The button is disabled and swapped to its locked look first, so this row takes no
         // further clicks after the free grant.
         Button_Click.enabled = false;
         Btn_Lock.SetActive(true);
         Btn_Buy.SetActive(false);
         SetGrayMaterial(Button_Click.GetComponent<Image>());
         Client.Ins.Player.AddEnergyFly(sumAmount,transform != null,transform);
         // Guide4 is advanced before the guiding check and the ShopGuide call that follow.
         Client.Ins.Guide.Guide4.UpStep();
         Client.Ins.Guide.JudgeIsGuiding(3);
         if (BlackTipMask.Ins)
         {
             BlackTipMask.Ins.CloseDialog();
         }
         Singleton<TipsManager>.Ins.DespawnUITip();
         Client.Ins.Guide.Guide4.ShopGuide();

         Client.Ins.SaveLocalGameData();
         PhysicalShopDialog.Ins.DotPlayBuyPower();
     }
}
