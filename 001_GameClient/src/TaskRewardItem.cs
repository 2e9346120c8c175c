/*
 * One reward slot of a task reward panel. BindData sets the icon, type and count, and
 * ChangeSameAmount adds to that count when another reward of the same type is merged in. Two paths
 * act on the player. InitAddReward passes only the not-yet-granted part of amount, using granted
 * as a watermark, and only for the four types it handles. EffectCollect works from the full amount
 * and this slot's transform. It plays the fly effects and calls the Player or Home methods for the
 * other types it lists.
 */
using DG.Tweening;
using FX;
using GameClient;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TaskRewardItem : MonoBehaviour
{
    public Image Reward;
    public Text Amount;
    public ItemType ItemType;

    public int amount;
    // The part of amount that InitAddReward has granted so far.
    private int granted;

    public void BindData(Sprite sprite, ItemType itemType, int num)
    {
        Reward.sprite = sprite;
        ItemType = itemType;
        amount = num;
        Amount.text = amount.ToString();
    }

    public void ChangeSameAmount(int num)
    {
        // Adds to the current count instead of replacing it, so 50 followed by +30 shows 80.
        amount += num;
        Amount.text = amount.ToString();
    }

    /// <summary>
    /// Only Gold, Diamond, Stamina and Exp are handled here; every other ItemType does nothing in
    /// this method. Grants only what ChangeSameAmount added since the last call.
    /// </summary>
    public void InitAddReward()
    {
        // For example, amount 80 with granted 50 passes 30 and sets granted to 80, so a second
        // call with no merge in between passes 0.
        int num = amount - granted;
        granted = amount;
        switch(ItemType)
        {
            case ItemType.Gold:
                // Each of these calls gets only the delta num, not the whole amount.
                Client.Ins.Player.AddCoinFly(num);
                break;
            case ItemType.Diamond:
                Client.Ins.Player.AddDiamondFly(num);
                break;
            case ItemType.Stamina:
                Client.Ins.Player.AddEnergyFly(num);
                break;
            case ItemType.Exp:
                // Held as pending: the collect effect (EffectCollect -> ExpFly) credits it when it lands.
                Client.Ins.Experience.AddExpFly(num, true);
                break;
        }
    }

    public void EffectCollect()
    {
        // Unlike InitAddReward, every case here uses the full amount. Types without a case do
        // nothing.
        switch (ItemType)
        {
            case ItemType.Gold://金币
                Client.Ins.Player.CoinFly(amount, transform);
                break;
            case ItemType.Diamond://钻石
                Client.Ins.Player.DiamondFly(amount, transform);
                break;
            case ItemType.CurrencyKey://钥匙
                Client.Ins.Player.AddRelic(amount,transform);
                break;
            case ItemType.Stamina://体力
                Client.Ins.Player.EnergyFly(amount,transform);
                break;
            case ItemType.Exp://经验
                Client.Ins.Experience.ExpFly(amount,transform);
                break;
            case ItemType.Candy:
                GameClient.Client.Ins.Player.AddCandy(amount, this.gameObject.transform);
                break;
            case ItemType.Wheat:
                GameClient.Client.Ins.Player.AddWheat(amount, this.gameObject.transform);
                break;
            case ItemType.Strawberry:
                GameClient.Client.Ins.Player.AddStrawberry(amount, this.gameObject.transform);
                break;
            case ItemType.Corn:
                GameClient.Client.Ins.Player.AddCorn(amount, this.gameObject.transform);
                break;
            case ItemType.Tomato:
                GameClient.Client.Ins.Player.AddTomato(amount, this.gameObject.transform);
                break;

            case ItemType.DecoratePoint:
                // Decoration points are added on Home, and then the point effect is shown from
                // this slot.
                GameClient.Client.Ins.Home.AddExchangePoint(this.amount);
                Singleton<EffectManager>.Ins.ShowExPointEffect(this.gameObject.transform, amount);
                break;
        }
    }
}
