/*
 * One purchasable coin pack: shows amount, price and a pack image, and on BuyCoin spends diamonds
 * for coins, saves and reports the purchase. Amount and price are kept in AntiCheatValue.cint
 * fields filled from plain ints by BindData, which must run before BuyCoin.
 */
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Security;
using AntiCheatValue = XPlugin.Security.AntiCheatValue;

public class CoinShopItem : MonoBehaviour
{
    public Text Text_CoinAmount;
    public Text Text_Price;
    public Image Image_CoinDisplay;
    public Sprite[] CoinSprites;
    public Animation animation;
    public Button Button_Buy;
    AntiCheatValue.cint _amount;
    AntiCheatValue.cint _price;

    public void BindData(int id, int num, int price)
    {
        this._amount = num;
        this._price = price;
        Text_CoinAmount.text = _amount.ToString();
        Text_Price.text = _price.ToString();
        // id is one-based, so id 1 picks CoinSprites[0]; CoinSprites needs at least as many
        // entries as the highest id.
        Image_CoinDisplay.sprite = CoinSprites[id - 1];
        Image_CoinDisplay.SetNativeSize();
    }

    public void BuyCoin()
    {
        // Nothing happens unless SpendDiamond reports success. Then coins are added with a fly
        // effect from this item, the game is saved locally and the price is reported.
        if (Client.Ins.Player.SpendDiamond(this._price))
        {
            Client.Ins.Player.AddCoinFly(this._amount, transform != null, transform, false);
            Client.Ins.SaveLocalGameData();
            
            DotBuyCoins(this._price);
        }
    }
    
    public void PlayAppearAni()
    {
        animation.Play("FlipAppear");
    }

    public void PlayDisappearAni()
    {
        // The buy button is disabled first so the pack cannot be bought while it flips away.
        Button_Buy.enabled = false;
        animation.Play("FlipDisappear");
    }

    /// <summary>
    /// Maps the six listed prices to levels 1 to 6; for example, price 105 gives level 3, and any
    /// other price keeps the default level 1.
    /// </summary>
    private void DotBuyCoins(int price)
    {
        var level = 1;
        switch (price)
        {
            case 15:
                level = 1;
                break;
            case 35:
                level = 2;
                break;
            case 105:
                level = 3;
                break;
            case 225:
                level = 4;
                break;
            case 545:
                level = 5;
                break;
            case 1055:
                level = 6;
                break;
        }

        StatEvent.Coins_Shop_Buy?.Trigger("coin_level", level);
    }
}
