/*
 * Shows one diamond pack in the shop and runs its in-app purchase. BindData picks the regular
 * product and a promotional first-purchase product for the slot. Refresh then decides which one
 * applies this month and shows the price, total diamonds, bonus and styling. OnClickBuy buys
 * whichever product applies; on success BuySuccess grants the returned goods, records the
 * promotion as used and refreshes. Slot 0 has an extra tier: until its first purchase ever, it
 * offers a different first product, after which the regular monthly first product takes over.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameClient;
using UI;
using XPlugin.Data.Json;
using XUI;
using cint = XPlugin.Security.AntiCheatValue.cint;
using cfloat = XPlugin.Security.AntiCheatValue.cfloat;

public class DiamondShopItem : MonoBehaviour
{
    [Header("钻石")]
    public Image Image_Goods;
    public Text Text_DiamondAmount;       // 钻石总数:金额设定基础数值+赠送数值
    public Text Text_Price;
    [Header("正常钻石")]
    public Text Text_NormalDiamondAmount; // 金额设定基础数值
    public GameObject GoNormalDiamond;    // 正常钻石金额父节点域
    public Text TxtDiscount;              // 半价
    public GameObject GoDiscount;         // 半价父节点域
    public Text TxtHot;
    public GameObject GoHot;
    public Text TxtVipExp;
    public Animation animation;// 动画
    public Button Button_Buy;             // 按钮
    public GameObject goBg2;
    public GameObject goParticle1;
    public GameObject goParticle2;

    /// <summary>
    /// Base amount and bonus are anti-cheat wrapped values; the bonus is the first product's
    /// diamonds minus the regular ones.
    /// </summary>
    cint _diamondAmount;                  // 金额基础数值
    cint _cExtraCoinsAmount;
    cfloat _price;                        // 真实价格

    IAPProduct _data;                     // iap金额信息
    IAPProduct _firstData;                // 首次iap

    Vector2Int yearMonth;
    int _index;
    bool _isPromotion;

    public void BindData(int index, ProductEnum product, ProductEnum firstProduct, Sprite sprite, string discount, bool isPromotion)
    {
        // The year and month are captured at bind time and written as the promotion month when a
        // bonus purchase succeeds.
        yearMonth = new Vector2Int(DateTime.Now.Year, DateTime.Now.Month);
        _data = Client.Ins.IAP.GetProduct(product);
        _index = index;

        _firstData = Client.Ins.IAP.GetProduct(firstProduct);
        TxtDiscount.text = discount;//半价
        _isPromotion = isPromotion;
        TxtVipExp.text = "+" + _data.VIPExp.ToString();//vip经验
        string hot = "";
        if (index == 0)
        {
            //超值
            if (!Client.Ins.Shop.IsBuy199)
            {
                // Before slot 0 has ever been bought, its promotion uses the initial first product
                // and is labelled x8.
                _firstData = Client.Ins.IAP.GetProduct(ProductEnum.forest_diamond_pack_initial_first_1);
                TxtDiscount.text = "x8";
            }
            hot = LocalizedUtil.T("DiamondShopItem_Value");

        }
        else if (index == 2)
        {
            hot = LocalizedUtil.T("DiamondShopItem_Hot");
        }
        else if (index == 4)
        {
            hot = LocalizedUtil.T("DiamondShopItem_Popular");
        }
        TxtHot.text = hot;
        // Only slots 0, 2 and 4 get a label; the badge is hidden when the text stays empty.
        GoHot.SetActive(hot != "");
        InitData(sprite);
    }

    /// <summary>
    /// True while the slot is a promotion and the shop reports no first buy for this slot in the
    /// current month.
    /// </summary>
    bool isFirst { get { return !Client.Ins.Shop.GetIsFirstBuyDiamondCurMonth(_index) && _isPromotion; } }

    public void InitData(Sprite sprite)
    {
        Image_Goods.sprite = sprite;
        Refresh();
    }

    /// <summary>
    /// 播放出现动画
    /// </summary>
    public void PlayAppearAni()
    {
        animation.Play("FlipAppear");
    }
    /// <summary>
    /// 刷新表现
    /// </summary>
    public void Refresh()
    {
        _diamondAmount = _data.GoodsItem[0].Amount;
        _price = _data.USPrice;
        if (_firstData != null && isFirst)
        {
            // Example: a regular pack of 300 and a first pack of 600 give a bonus of 300, showing
            // 600 total above a normal amount of 300.
            _cExtraCoinsAmount = _firstData.GoodsItem[0].Amount - _diamondAmount;
            _price = _firstData.USPrice;
        }
        Text_Price.text = "$" + _price;
        if (_cExtraCoinsAmount <= 0)
        {
            GoNormalDiamond.SetActive(false);
            GoDiscount.SetActive(false);
        }

        // Outside the promotion the bonus is reset and every bonus widget hidden, so goBg2's state
        // below tells whether the promotion layout is shown.
        if (!isFirst)
        {
            _cExtraCoinsAmount = 0;
            GoNormalDiamond.SetActive(false);
            GoDiscount.SetActive(false);
            goBg2.SetActive(false);
            GoHot.SetActive(false);
        }

        if (goBg2.activeSelf)
        {
            TxtVipExp.color = Color.white;
            goParticle1.SetActive(false);
            goParticle2.SetActive(true);
        }
        else
        {
            TxtVipExp.color = new Color(0.8f, 0.36f, 0.05f);
            goParticle1.SetActive(true);
            goParticle2.SetActive(false);
        }

        Text_DiamondAmount.text = (_diamondAmount + _cExtraCoinsAmount).ToString();
        Text_NormalDiamondAmount.text = _diamondAmount.ToString();
        // The price is chosen again after the layout so it matches the product BuyGoods will
        // charge for.
        _price = isFirst && _firstData != null ? _firstData.USPrice : _data.USPrice;
        Text_Price.text = "$" + _price;
    }

    /// <summary>
    /// 播放消失动画
    /// </summary>
    public void PlayDisappearAni()
    {
        Button_Buy.enabled = false;
        animation.Play("FlipDisappear");
    }

    /// <summary>
    /// 点击购买按钮,弹出代话框
    /// </summary>
    public void OnClickBuy()
    {
        WaitTip.Show();
        StatEvent.Diamond_Shop_Click?.Trigger("diamond_level", GetGearDiamond());
        BuyGoods();
    }

    /// <summary>
    /// 购买商品
    /// </summary>
    public void BuyGoods()
    {
        IAPProduct data = _data;
        if (_firstData != null && isFirst)
        {
            data = _firstData;
        }
        // Consumable reports the granted goods; null or an empty array counts as a failed
        // purchase.
        data.Consumable(goods =>
        {
            WaitTip.Hide();
            if (goods == null || goods.Count <= 0)
            {
                CommonTip.Show(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"));
                StatEvent.Diamond_Shop_Fail?.Trigger("diamond_level_Fail", GetGearDiamond());
            }
            else
            {
                BuySuccess(goods);
            }
        });
    }

    public void BuySuccess(JArray goods)
    {
        // For slot 0 the IsBuy199 flag is read before it is set, so the first purchase ever gives
        // false. In that case the month is not recorded and the slot switches to the regular first
        // product labelled x6, keeping the monthly promotion open.
        bool isSave = _index == 0 ? Client.Ins.Shop.IsBuy199 : true;//判断该档是否为首充金额
        if (_index == 0)
        {
            Client.Ins.Shop.IsBuy199 = true;
        }
        if (_cExtraCoinsAmount > 0)
        {
            if (isSave)
            {
                Client.Ins.Shop.FirstBuyDiamondYearMonth = yearMonth.x + ":" + yearMonth.y;
            }
        }
        // Each goods entry is an array of a goods id followed by an amount, granted with this item
        // as the animation origin.
        foreach (var goodsOne in goods)
        {
            Client.Ins.Shop.GetGoods(goodsOne[0].OptInt(), goodsOne[1].OptInt(), transform);
        }
        if (isSave)
        {
            Client.Ins.Shop.BuyDiamondCurMonth(_index);
        }
        else
        {
            _firstData = Client.Ins.IAP.GetProduct(ProductEnum.forest_diamond_pack_first_1);
            TxtDiscount.text = "x6";
        }

        Refresh();
        Client.Ins.SaveLocalGameData();
        ConnectDialog.Hide();
        StatEvent.Diamond_Shop_Success?.Trigger("diamond_level_success", GetGearDiamond());
    }

    int GetGearDiamond()
    {
        int diamond = 1;
        // Maps the base diamond amount to a tier from 1 to 6 for the stats events; amounts not
        // listed fall back to 1.
        switch ((int)_diamondAmount)
        {
            case 300:
                diamond = 1;
                break;
            case 500:
                diamond = 2;
                break;
            case 1025:
                diamond = 3;
                break;
            case 2100:
                diamond = 4;
                break;
            case 5400:
                diamond = 5;
                break;
            case 11000:
                diamond = 6;
                break;
        }
        return diamond;
    }
}
