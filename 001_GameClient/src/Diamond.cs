/*
 * Mirrors the coin counter for diamonds. On enable it gives EffectManager the diamond icon, fly-to
 * target and "+" object, registers itself on the player and refreshes the counts. The shop button
 * opens the diamond shop, leaving the coin shop or an activity dialog first.
 */
using FX;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class Diamond : Singleton<Diamond>
{
    public Transform Dimonds;
    public Text text_Diamond;
    public Transform DimondEndPos;
    public GameObject Dimond_add;

    public void OnEnable()
    {
        EffectManager.Ins.Dimond = Dimonds;
        EffectManager.Ins.DimondEndPos = DimondEndPos;
        EffectManager.Ins.Dimond_Add = Dimond_add;
        Client.Ins.Player.diamond = this;
        Client.Ins.Player.RefreshCoinDiamond();
    }

    public void OnBtnDimondShopClick()
    {
        // When the coin shop is open, its back handler closes it and then opens the diamond shop
        // in the callback.
        if (SingleUiBehaviour<CoinShopDialog>.Ins)
        {
            SingleUiBehaviour<CoinShopDialog>.Ins.OnClickBack(() =>
            {
                DiamondShopDialog.Show();
            });
        }
        else if (SingleUiBehaviour<ActivityDialog>.Ins)
        {
            // The activity dialog is popped off the menu stack first so the shop is not shown on
            // top of it.
            ModMenu.Ins.Back();
            DiamondShopDialog.Show();
        }
        else
        {
            DiamondShopDialog.Show();
        }
    }

    private void OnDestroy()
    {
        Client.Ins.Player.diamond = null;
    }
}
