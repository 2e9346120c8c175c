/*
 * Links the coin counter in the HUD to the rest of the game. On enable it hands its coin icon,
 * fly-to target and "+" object to EffectManager. It also registers itself on the player so
 * RefreshCoinDiamond can fill in the counts. Clicking the counter opens the coin shop, first
 * backing out of any conflicting dialog.
 */
using DG.Tweening;
using FX;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class Coin : MonoBehaviour
{
    public Transform coins;
    public Text text_Coin;
    public Transform CoinEndPos;
    public GameObject Coin_add;
    
    public void OnEnable()
    {
        // These three references are overwritten each time any Coin instance is enabled.
        EffectManager.Ins.Coin = coins;
        EffectManager.Ins.CoinEndPos = CoinEndPos;
        EffectManager.Ins.Coin_Add = Coin_add;
        Client.Ins.Player.coin = this;
        Client.Ins.Player.RefreshCoinDiamond();
    }

    public void OnBtnCoinShopClick()
    {
        // When the diamond shop is open, its own back handler closes it and then opens the coin
        // shop from the callback.
        if (SingleUiBehaviour<DiamondShopDialog>.Ins)
        {
            SingleUiBehaviour<DiamondShopDialog>.Ins.OnClickBack(() =>
            {
                CoinShopDialog.Show();
            });
        }
        else if(SingleUiBehaviour<ActivityDialog>.Ins)
        {
            ModMenu.Ins.Back();
            CoinShopDialog.Show();
        }
        else
        {
            CoinShopDialog.Show();
        }
    }

    private void OnDestroy()
    {
        // Clears the registration so the player no longer points at a destroyed component.
        Client.Ins.Player.coin = null;
    }
}
