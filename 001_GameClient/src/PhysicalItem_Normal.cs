/*
 * Coin purchase entry for energy. Every enable resets the button to unlocked and recomputes the
 * quantity and price. A click spends the price, locks the entry, records the purchase and grants
 * the energy. The lock lasts only until the next enable.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XUI;
using UI;
using Game;
using GameClient;

public class PhysicalItem_Normal : PhysicalBaseItem
{
    [Header("按钮")]
    public Button Button_Click; 
    public GameObject Btn_Buy;
    public GameObject Btn_Lock;
    [Header("信息")]
    public Text Text_GoodName;
    public Text Text_GoodNum;
    public Text Text_Price;

    /// <summary>
    /// Quantity from the last InitData; it is passed to AddBuyNurmal when the player buys.
    /// </summary>
    private int currentNum;
    
    private void OnEnable()
    {
        Init();
    }

    public override void Init()
    {
        InitData();
    }

    public override void InitData()
    {
        Button_Click.enabled = true;
        Btn_Lock.SetActive(false);
        Btn_Buy.SetActive(true);
        // Clearing the material removes the gray look that an earlier purchase applied.
        Button_Click.GetComponent<Image>().material = null;
        Text_GoodName.text = LocalizedUtil.T("PHYSICALITEM_INITNORMALDATA");
        currentNum = Client.Ins.Physical.GetPhysicalByCoin();
        SetHPAmount(Text_GoodNum,currentNum);
        // Price is quantity times the unit coin price, e.g. 20 units at 5 coins is 100.
        SetPrice(Text_Price,currentNum * Client.Ins.Physical.GetPhysicalPriceByCoin());
    }

    public void OnClickBuy()
    {
        // Nothing happens if SpendCoin returns false.
        if (Client.Ins.Player.SpendCoin((int)Price))
        { 
            int fly = (int)HpAmount;
            Button_Click.enabled = false;
            Btn_Lock.SetActive(true);
            Btn_Buy.SetActive(false);
            SetGrayMaterial(Button_Click.GetComponent<Image>());
            Client.Ins.Physical.AddBuyNurmal(currentNum);
            Client.Ins.Player.AddEnergyFly(fly, transform != null, transform);
            // The event is triggered only when it has a value.
            ShopModule.EventOnCoinBuyEngery?.Trigger();
            Client.Ins.SaveLocalGameData();
        }
    }
   
}
