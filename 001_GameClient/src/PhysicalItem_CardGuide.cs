/*
 * Tutorial version of the energy card entry. Its button is always enabled on load, whatever the
 * claim window state. A click closes the tutorial mask and tip, advances tutorial 5 and opens the
 * card dialog. When the card is received, it removes all click handlers, records the claim time,
 * grays the entry, and advances the tutorial again.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Game;
using XUI;
using GameClient;

public class PhysicalItem_CardGuide : PhysicalBaseItem
{
    [Header("按钮")]
    public Button Button_Click;
    public GameObject Btn_Buy;
    public GameObject Btn_Lock;
    [Header("信息")]
    public Text Text_GoodName;
    [Header("乐透卡")]
    public Image Img_hat;
    public Text Text_CardTime;
    public Text Text_BtnCard;
    Spine.Unity.SkeletonGraphic skeletonCard;

    private void OnEnable()
    {
        PhysicalModule.ReceivePhysicalStrengthCard.Register(GetCard);
        Init();
    }

    private void OnDisable()
    {
        PhysicalModule.ReceivePhysicalStrengthCard.Remove(GetCard);
        PhysicalModule.RefreshPhysicalCardItem.RemoveAll();
    }

    public override void Init()
    {
        PhysicalModule.RefreshPhysicalCardItem.Register(RefreshCardItem);
        InitData();
    }

    /// <summary>
    /// 数据初始化
    /// </summary>
    public override void InitData()
    {
        Text_GoodName.text = LocalizedUtil.T("PHYSICALITEM_INITCARDDATA");
        Text_BtnCard.text = LocalizedUtil.T("PHYSICALITEM_INITGUIDECARDDATA");
            // No claim-window check here, so the tutorial can always open the dialog.
            Button_Click.enabled = true;
    }

    /// <summary>
    /// 监听按钮
    /// </summary>
    public void OnClickBuy()
    {
        if (SingleUiBehaviour<BlackTipMask>.Ins)
            SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
        Singleton<TipsManager>.Ins.DespawnUITip();
        // Disabled before the dialog opens, so a second tap cannot advance the tutorial step
        // twice.
        Button_Click.enabled = false;
        Client.Ins.Guide.Guide5.UpStep(1);
        PhysicalCardDialog.Show();
    }

    private void RefreshCardItem(ClientEvent clientEvent, object[] args)
    {
        Text_BtnCard.text = LocalizedUtil.T("PHYSICALITEM_INITGUIDECARDDATA");
        Button_Click.enabled = true;
        RecallMaterial(Button_Click.GetComponent<Image>());
        RecallMaterial(Img_hat);
        RecallMaterial(Text_BtnCard);
    }

    private void GetCard(ClientEvent clientEvent, object[] args)
    {
        // Removing all listeners leaves the button permanently without an action, even if
        // RefreshCardItem enables it again later.
        Button_Click.onClick.RemoveAllListeners();
        Client.Ins.Physical.RecordGetCardTime();
        SetCardGray();
        // This is the second UpStep(1) in the flow; the first runs in OnClickBuy.
        Client.Ins.Guide.Guide5.UpStep(1);
        Client.Ins.Guide.JudgeIsGuiding(4);
    }

    private void SetCardGray()
    {
        Text_BtnCard.text = LocalizedUtil.T("PHYSICALITEM_Received");
        Button_Click.enabled = false;
        SetGrayMaterial(Button_Click.GetComponent<Image>());
        SetGrayMaterial(Img_hat);
        SetGrayMaterial(Text_BtnCard);
    }

    private void SetGuideCardTime()
    {
        // Only picks which countdown text to show; unlike the non-tutorial card, it never regrays
        // the entry.
        if (Client.Ins.Physical.DetectCardTimeExpired() && Client.Ins.Physical.CanGetHpCard)
        {
            Text_CardTime.text = Client.Ins.Physical.GetCurrentCardCoutDown();
        }
        else
        {
            Text_CardTime.text = Client.Ins.Physical.GetNextCardCoutDown();
        }
    }
    

    private void Update()
    {
        SetGuideCardTime();
    }
}
