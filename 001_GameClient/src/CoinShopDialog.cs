/*
 * Opens the coin shop as an overlay, building one item per entry in the client's coin shop data so
 * the player can trade diamonds for coins. Showing plays the leaf open animation, fills and
 * animates the items, switches the top currency display, locks camera movement in the tile scene
 * and plays a sound. Closing unlocks the camera again. Either OnClickBack overload flips the items
 * away and waits for the leaf close animation before going back one menu level.
 */
using System.Collections.Generic;
using DG.Tweening;
using FX;
using Game;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class CoinShopDialog : SingleUiBehaviour<CoinShopDialog>
{
    public RectTransform Leaf_LeftUpper;
    public RectTransform Leaf_LeftDown;
    public RectTransform Leaf_RightDown;
    public RectTransform Leaf_RightUpper;
    public Image Mask;
    List<CoinShopItem> coins = new List<CoinShopItem>();

    public GameObject CoinItemPrefab; 
    public Transform CreatePos;
    public Button Button_Close;

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay("UI/MergeForest/CoinShopDialog");
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);

        ShowAni();

        InitGoods();

        MainObjectActive();

        if (EffectManager.Ins.sceneType == LoadingScene.TileScene)
            SmoothFollow.Ins.IsCanMove = false;
        
        AudioManager.Ins.ShowShopDialogAudioClip();
    }

    public override void OnUIClose()
    {
        base.OnUIClose();

        if (EffectManager.Ins.sceneType == LoadingScene.TileScene)
            SmoothFollow.Ins.IsCanMove = true;
    }
    
    /// <summary>
    /// Each data entry's ID, coin amount and price are cast to int and bound to a new prefab
    /// instance under CreatePos. Appear animations start only after every item exists and has been
    /// added to coins, which both close methods later iterate.
    /// </summary>
    public void InitGoods()
    {
        var goods = Client.Ins.Shop.CoinShopDatas;
        for (int i = 0; i < goods.Count; i++)
        {
            var obj = Instantiate(CoinItemPrefab, CreatePos); 
            obj.GetComponent<CoinShopItem>().BindData(goods[i].ID, (int)goods[i].CoinAmount, (int)goods[i].Price);
            obj.SetActive(true);
            
            coins.Add(obj.GetComponent<CoinShopItem>());
        }

        for (int i = 0; i < coins.Count; i++)
        {
            coins[i].PlayAppearAni();
        }
    }

    void ShowAni()
    {
        EffectManager.Ins.LeafDialogShow(Leaf_LeftUpper, Leaf_LeftDown, Leaf_RightDown, Leaf_RightUpper, Mask);
    }

    void MainObjectActive()
    {
        // The coin counter gets false, false and the diamond counter true, true, because purchases
        // here are paid in diamonds; DiamondShopDialog passes the opposite values.
        EffectManager.Ins.ShowCoin(false, false);
        EffectManager.Ins.ShowDimond(true, true);
        EffectManager.Ins.Show(new CollectType[] { CollectType.Coin, CollectType.Diamond });
    }

    /// <summary>
    /// Close-button path. Besides the shared close steps it plays the close sound and disables
    /// Button_Close so a second click cannot start another close. After the menu goes back, the
    /// dialog queue can show its next entry.
    /// </summary>
    public void OnClickBack()  
    {
        for (int i = 0; i < coins.Count; i++)
        {
            coins[i].PlayDisappearAni();
        }
        EffectManager.Ins.Back();

        AudioManager.Ins.CloseDialogAudioClip();
        Button_Close.enabled = false;

        EffectManager.Ins.LeafDialogClose(() =>
        {
            UIMod<ModMenu>.Ins.Back();
            Client.Ins.DialogQueue.TryDequeue();
        });
    }
    
    /// <summary>
    /// Programmatic close with the same item and leaf animations but no sound, no button lock and
    /// no dequeue. The callback, if given, runs after the menu has gone back.
    /// </summary>
    public void OnClickBack(System.Action callback = null)  
    {
        for (int i = 0; i < coins.Count; i++)
        {
            coins[i].PlayDisappearAni();
        }
        EffectManager.Ins.Back();

        EffectManager.Ins.LeafDialogClose(() =>
        {
            UIMod<ModMenu>.Ins.Back();

            callback?.Invoke();
        }); 
    }
}
