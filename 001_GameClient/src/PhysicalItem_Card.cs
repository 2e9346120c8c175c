/*
 * Daily energy card entry. Each enable registers the receive and refresh handlers and then checks
 * whether the claim window is open and a card is still available. A click opens PhysicalCardDialog
 * only when both hold. The ReceivePhysicalStrengthCard event records the claim time and locks the
 * entry, and RefreshPhysicalCardItem unlocks it. Update redraws the countdown every frame.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI;
using Game;
using XUI;
using GameClient;

public class PhysicalItem_Card : PhysicalBaseItem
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
    public Text Text_BtnLock;
    Spine.Unity.SkeletonGraphic skeletonCard;

    private void OnEnable()
    {
        PhysicalModule.ReceivePhysicalStrengthCard.Register(GetCard);
        Init();
    }

    private void OnDisable()
    {
        PhysicalModule.ReceivePhysicalStrengthCard.Remove(GetCard);
        // Clears every handler on the shared refresh event; Init registers this entry's handler
        // again on the next enable.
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

        if (Client.Ins.Physical.DetectCardTimeExpired() && Client.Ins.Physical.CanGetHpCard)
        {
            Text_BtnCard.text = LocalizedUtil.T("PHYSICALITEM_INITGUIDECARDDATA");
            Button_Click.enabled = true;
        }
        else
        {
            SetCardGray();
        }
    }

    /// <summary>
    /// 监听按钮
    /// </summary>
    public void OnClickBuy()
    {
        if (!Client.Ins.Physical.DetectCardTimeExpired())
        {
            Debug.Log("不在领取时间范围");
            Debug.Log("CanGetHpCard:" + Client.Ins.Physical.CanGetHpCard);
            return;
        }
        // Inside the window but with no card available, the button is disabled so later clicks are
        // ignored.
        if (!Client.Ins.Physical.CanGetHpCard)
        {
            Button_Click.enabled = false;
            return;
        }

        PhysicalCardDialog.Show();

    }

    private void RefreshCardItem(ClientEvent clientEvent, object[] args)
    {
        Text_BtnCard.text = LocalizedUtil.T("PHYSICALITEM_INITGUIDECARDDATA");
        Button_Click.enabled = true;
        RecallMaterial(Img_hat);
        Btn_Buy.SetActive(true);
        Btn_Lock.SetActive(false);
    }

    private void GetCard(ClientEvent clientEvent, object[] args)
    {
        Client.Ins.Physical.RecordGetCardTime();
        SetCardGray();
    }

    private void SetCardGray()
    {
        // The lock label reads "received" after this period's card was taken, and "not open"
        // otherwise.
        if (Client.Ins.Physical.HasReceiveCard)
        {
            Text_BtnLock.text = LocalizedUtil.T("PHYSICALITEM_Received");
        }
        else
        {
            Text_BtnLock.text = LocalizedUtil.T("PHYSICALITEM_NotOpen");
        }
        Button_Click.enabled = false;
        SetGrayMaterial(Img_hat);
        Btn_Buy.SetActive(false);
        Btn_Lock.SetActive(true);
    }

    private void SetCardTime()
    {
        // Uses HasReceiveCard rather than CanGetHpCard to decide whether to show the current
        // window's countdown. In the else branch, CanGetHpCard being true means the window has not
        // opened, so the entry is locked again on every frame.
        if (Client.Ins.Physical.DetectCardTimeExpired() && Client.Ins.Physical.HasReceiveCard==false)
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

    private void Update()
    {
        SetCardTime();
    }
}
