/*
 * One purchasable cell in the home shop. BindData stores a DecorateShopData, and InitData shows
 * the icon, name, amount, price, currency and remaining purchase limit. OnClickBuy spends diamonds
 * or exchange points. SuccessBuy then blocks the dialog behind ClickMask, records the home
 * experience, asks the home module to add a decoration or a trim, and raises task events. When
 * that add finishes, BuyNetworkSessionFinish records the purchase with the shop, redraws the cell,
 * plays an experience effect if experience rose, and flies a copy of the icon to the decorate
 * button before releasing ClickMask.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameClient;

public class HomeShopGoodItem : MonoBehaviour
{
    public Image Image_Icon;
    public Text Text_Name;
    public Text Text_LimitAmount;
    public Text Text_Amount;
    public Text Text_Price;
    public Image Image_Currency;
    public Sprite Sprite_Diamond;
    public Sprite Sprite_DecoratePoint;
    /// <summary>
    /// Static, so changing it affects the icon size of every cell.
    /// </summary>
    public static Vector2 ImageMaxSize = new Vector2(250, 250);

    [Header("置灰")]
    public GameObject BtnBuy;
    public GameObject BtnBuyGray;

    DecorateShopData shopData;
    int LimitCount;

    int oriExp;//购买之前家园经验

    public void BindData(DecorateShopData decorateShopData)
    {
        shopData = decorateShopData;

        InitData();
    }

    private void InitData()
    {
        Image_Icon.sprite = shopData.GetResourceSprite("UI");
        Image_Icon.GetComponent<RectTransform>().sizeDelta = UI.ImageScaleHelper.GetImageSizeWithLimit(Image_Icon.sprite, ImageMaxSize);
        Text_Name.text = LocalizedUtil.T("DECORATE_" + shopData.ID);
        Text_Amount.text = "X" + shopData.ItemAmount;
        Text_Price.text = shopData.Price.ToString();

        // The remaining count is the data's limit minus the shop's DecrateShopState entry for this
        // ID, floored at zero: a limit of 5 with state 2 leaves 3, and state 7 gives 0.
        LimitCount = shopData.LimitCount;
        LimitCount -= Client.Ins.Shop.DecrateShopState[shopData.ID];
        LimitCount = Mathf.Max(LimitCount, 0);
        Text_LimitAmount.text = string.Format(LocalizedUtil.T("HOMESHOPGOODITEM_INITDATA"), LimitCount);

        if (shopData.Currency == ItemType.Diamond)
        {
            Image_Currency.sprite = Sprite_Diamond;
        }
        if (shopData.Currency == ItemType.DecoratePoint)
        {
            Image_Currency.sprite = Sprite_DecoratePoint;
        }
        if (LimitCount <= 0)
        {
            BtnBuy.SetActive(false);
            BtnBuyGray.SetActive(true);
        }
        else
        {
            BtnBuy.SetActive(true);
            BtnBuyGray.SetActive(false);
        }
    }

    public void OnClickBuy()
    {
        // LimitCount comes from the last InitData call, which runs again after each completed
        // purchase.
        if (LimitCount <= 0)
        {
            global::CommonTip.Show(LocalizedUtil.T("HOMESHOPGOODITEM_ONCLICKBUY"));
            return;
        }
        switch (shopData.Currency)
        {
            case ItemType.Diamond:
                // SuccessBuy runs only when the spend call returns true; a failed spend does
                // nothing here.
                if (Client.Ins.Player.SpendDiamond((int)shopData.Price))
                {
                    SuccessBuy();

                    //购买之后保存
                    Client.Ins.SaveLocalGameData(false);

                    //埋点
                    StatEvent.Decoration_Exchange_Finish.Trigger("decoration_exchange_item_id", shopData.ItemID);

                    // Updates the dialog's exchange point label; the HomeShopDialog instance must
                    // exist.
                    XUI.SingleUiBehaviour<HomeShopDialog>.Ins.RefreshDecoratePonit();
                }
                break;
            case ItemType.DecoratePoint:
                if (Client.Ins.Home.Vo.SpendExchangePoint((int)shopData.Price))
                {
                    SuccessBuy();

                    //埋点
                    StatEvent.Decoration_Exchange_Finish.Trigger("decoration_exchange_item_id", shopData.ItemID);

                    XUI.SingleUiBehaviour<HomeShopDialog>.Ins.RefreshDecoratePonit();
                }
                break;
        }
    }

    public void OnBtnBuyGrayClick()
    {
        global::CommonTip.Show(LocalizedUtil.T("HOMESHOPGOODITEM_ONCLICKBUY"));

    }

    void SpendDiamond()
    {
        if (shopData.Currency == ItemType.Diamond)
        {
            Client.Ins.Player.SpendDiamond((int)shopData.Price);
        }
        if (shopData.Currency == ItemType.DecoratePoint)
        {
            Client.Ins.Home.SpendExchangePoint((int)shopData.Price);
        }
    }
    //成功购买之后
    public void SuccessBuy()
    {
        // Blocks clicks on the dialog until the fly animation in BuyNetworkSessionFinish
        // completes.
        XUI.SingleUiBehaviour<HomeShopDialog>.Ins.ClickMask.SetActive(true);

        Debug.Log("购买成功");

        // Kept so BuyNetworkSessionFinish can work out the experience gained from this purchase.
        oriExp = Client.Ins.Home.Vo.Exp;

        // Fixed items are added as decorations; any other caption is added as a trim, with extra
        // floor and wall task events when the home module reports the ID as such.
        if (shopData.Caption == CaptionType.Fixed)
        {
            Client.Ins.Home.AddOneDecorate(shopData.ID, BuyNetworkSessionFinish);

            TaskEvent.EventGetRegularDecorations.Trigger(-1);
        }
        else
        {
            Client.Ins.Home.AddOneTrim(shopData.ID, BuyNetworkSessionFinish);

            TaskEvent.EventGetFreeDecorations.Trigger(-1);

            if (Client.Ins.Home.IsUnknownIDTrimFloor(shopData.ID))
            {
                TaskEvent.EventGetFloorDecorations.Trigger(-1);
            }

            if (Client.Ins.Home.IsUnknownIDTrimWall(shopData.ID))
            {
                TaskEvent.EventGetWallDecorations.Trigger(-1);
            }
        }

        TaskEvent.EventBuyFurniture.Trigger(-1);

        TaskEvent.EventBuyFurniture.Trigger(-2);

        Debug.LogError("购买一个装饰物");

        NextGuide(21);
    }

    #region WebApi数据同步
    public void BuyNetworkSessionFinish()
    {
        // Runs as the completion callback of AddOneDecorate or AddOneTrim; InitData runs after the
        // purchase is recorded, so it rereads the shop state.
        Client.Ins.Shop.BuyHomeShopGood(shopData);

        InitData();

        // For example, 120 experience before and 150 after gives 30, which plays the effect; zero
        // or less skips it.
        int deltaExp = Client.Ins.Home.Vo.Exp - oriExp;

        #region 特效部分
        if (deltaExp > 0)
        {
            // Raises the experience bar's canvas order and disables its raycaster while the effect
            // plays; the completion callback restores order 0 and raycasting.
            XUI.SingleUiBehaviour<UI.HomeMainBoard>.Ins.Experience.GetComponent<Canvas>().sortingOrder = 100;
            XUI.SingleUiBehaviour<UI.HomeMainBoard>.Ins.Experience.GetComponent<GraphicRaycaster>().enabled = false;
            Singleton<FX.EffectManager3D>.Ins.AddHomeExpEffect(
                new Vector3(0, -120f, 0),
                deltaExp,
                () =>
                {
                    XUI.SingleUiBehaviour<UI.HomeMainBoard>.Ins.Experience.GetComponent<Canvas>().sortingOrder = 0;
                    XUI.SingleUiBehaviour<UI.HomeMainBoard>.Ins.Experience.GetComponent<GraphicRaycaster>().enabled = true;
                },
                XUI.SingleUiBehaviour<UI.HomeMainBoard>.Ins.Experience.transform,
                true
            );
        }

        var FlyImage =GameObject.Instantiate(Image_Icon.gameObject, XUI.UIMod<UI.ModTip>.Ins.transform);

        var startPos = Image_Icon.transform.position;
        var endPos =UI.HomeMainBoard.Ins.btnDecorate.transform.position;

        FlyImage.transform.position = startPos;

        UI.HomeMainBoard.Ins.btnDecorate.GetComponent<Canvas>().sortingOrder = 100;
        UI.HomeMainBoard.Ins.btnDecorate.GetComponent<GraphicRaycaster>().enabled = false;

        // The control point is the midpoint raised by 5 units on y.
        Vector3 midPos = Vector3.Lerp(startPos, endPos, 0.5f);
        midPos.y += 5f;

        // Samples BezierMath2 at t = 1/30 through 30/30, so the first point lies just past the
        // start and the last is the end point; DOPath then moves linearly through them in 0.6
        // seconds.
        Vector3[] mPath = new Vector3[30];
        for (int i = 0; i < mPath.Length; i++)
        {
            float t = (float)(i + 1) / mPath.Length;
            mPath[i] = FX.EffectManager3D.BezierMath2(startPos, midPos, endPos, t);
        }

        Sequence seq = DOTween.Sequence();
        seq.Append(
            FlyImage.transform.DOPath(mPath, 0.6f, PathType.Linear, PathMode.Full3D)
        );
        // Inserted at time 0, so the shrink to half scale runs alongside the path instead of after
        // it.
        seq.Insert(
            0,
            FlyImage.transform.DOScale(0.5f, 0.6f)
        );
        // Restores the decorate button's canvas order and raycaster that were changed before the
        // tween, and re-enables clicks on the dialog.
        seq.OnComplete(() =>
        {
            GameObject.Destroy(FlyImage);

            XUI.SingleUiBehaviour<HomeShopDialog>.Ins.ClickMask.SetActive(false);

            UI.HomeMainBoard.Ins.btnDecorate.GetComponent<Canvas>().sortingOrder = 0;
            UI.HomeMainBoard.Ins.btnDecorate.GetComponent<GraphicRaycaster>().enabled = true;
            UI.HomeMainBoard.Ins.RefreshDecorateBtn();
        });
        #endregion
    }

    /// <summary>
    /// 关闭上层界面
    /// </summary>
    void HideGuideDialogs()
    {
        if (Client.Ins.Guide.IsGuiding)
        {
            if ((bool)BlackTipMask.Ins)
            {
                BlackTipMask.Ins.CloseDialog();
            }
            if ((bool)Singleton<TipsManager>.Ins)
            {
                Singleton<TipsManager>.Ins.DespawnUITip();
            }
        }
    }

    void NextGuide(int step)
    {
        // This checks NowGuidingSmallStep(8) and closes the guide mask and tip before advancing,
        // unlike HomeShopDialog.NextGuiding.
        if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8 && Client.Ins.Guide.NowGuidingSmallStep(8) == step)
        {
            HideGuideDialogs();

            Client.Ins.Guide.Guide9.UpStep(1);
            Client.Ins.Guide.Guide9.CheckGuide();
        }
    }
    #endregion
}
