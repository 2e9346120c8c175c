/*
 * Opens the diamond shop overlay with six fixed packs, each bound to a normal product and a
 * first-purchase product, and shows a countdown to the end of the current offer window. On show,
 * RefreshNewPlayerDiamondEndTime works out the window state and sets endTime, which InitGoods and
 * Update then read. Start time, round count and bought-pack list live on Client.Ins.Shop, so they
 * persist across openings. Once endTime passes, Update returns to whichever main board exists.
 * Closing by button runs the leaf close itself and clears isAutoClose so OnUIClose does not repeat
 * it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using UI;
using Game;
using GameClient;
using FX;

public class DiamondShopDialog : SingleUiBehaviour<DiamondShopDialog>
{
    public RectTransform Leaf_LeftUpper;
    public RectTransform Leaf_LeftDown;
    public RectTransform Leaf_RightDown;
    public RectTransform Leaf_RightUpper;
    public Image Mask;

    /// <summary>
    /// Stored on the shop module. A value of 1 starts an offer at the next opening, a larger value
    /// is the recorded start timestamp, and -1 is written when no window applies.
    /// </summary>
    private long NewPlayerDiamondStartTime
    {
        get => Client.Ins.Shop.NewPlayerDiamondStartTime;
        set => Client.Ins.Shop.NewPlayerDiamondStartTime = value;
    }

    /// <summary>
    /// Offer round counter on the shop module; the window logic below acts only on rounds 1 and 2.
    /// </summary>
    private int PromotionCount
    {
        get => Client.Ins.Shop.PromotionCount;
        set => Client.Ins.Shop.PromotionCount = value;
    }

    public GameObject DiamondsItemPrefab;
    public Transform CreatePos;
    public Button Button_Close;

    /// <summary>
    /// Stays true unless an OnClickBack overload has already started the close animations.
    /// </summary>
    private bool isAutoClose = true;

    /// <summary>
    /// Both product lists, GoodSprites and the labels in InitGoods are read by the same index 0 to
    /// 5. They must stay parallel and hold six entries each.
    /// </summary>
    List<GameClient.ProductEnum> _DiamondGoods = new List<GameClient.ProductEnum>()
    {
        GameClient.ProductEnum.forest_diamond_pack_1,
        GameClient.ProductEnum.forest_diamond_pack_2,
        GameClient.ProductEnum.forest_diamond_pack_3,
        GameClient.ProductEnum.forest_diamond_pack_4,
        GameClient.ProductEnum.forest_diamond_pack_5,
        GameClient.ProductEnum.forest_diamond_pack_6
    };

    List<GameClient.ProductEnum> _FirstDiamondGoods = new List<GameClient.ProductEnum>()
    {
        GameClient.ProductEnum.forest_diamond_pack_first_1,
        GameClient.ProductEnum.forest_diamond_pack_first_2,
        GameClient.ProductEnum.forest_diamond_pack_first_3,
        GameClient.ProductEnum.forest_diamond_pack_first_4,
        GameClient.ProductEnum.forest_diamond_pack_first_5,
        GameClient.ProductEnum.forest_diamond_pack_first_6
    };

    List<DiamondShopItem> shopItems = new List<DiamondShopItem>();
    public Sprite[] GoodSprites;

    public Text TxtTimer;

    private long endTime;

    /// <summary>
    /// Result of RefreshNewPlayerDiamondEndTime: 1 or 0 for the two alternating window kinds, -1
    /// when no offer runs. A value of 0 selects the start-timer text and gives each item a false
    /// last argument.
    /// </summary>
    private int state = -1;

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay("UI/MergeForest/DiamondShopDialog");
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);

        state = RefreshNewPlayerDiamondEndTime();

        if (state == -1)
        {
            // With no offer, the countdown runs to midnight on the first of next month. A day of
            // month of 17 steps back 16 days to the 1st, Date drops the time of day, and
            // AddMonths(1) moves to the following month.
            endTime = DateTime.Now.AddDays(1 - DateTime.Now.Day).Date.AddMonths(1).ToTimeStamp();
        }

        // Items are built only after state is known, because each one is told whether state is
        // non-zero.
        InitGoods();

        if (EffectManager.Ins.sceneType == LoadingScene.TileScene)
            SmoothFollow.Ins.IsCanMove = false;

        MainObjectActive();

        EffectManager.Ins.LeafDialogShow(Leaf_LeftUpper, Leaf_LeftDown, Leaf_RightDown, Leaf_RightUpper, Mask);

        AudioManager.Ins.ShowShopDialogAudioClip();
        // Cleared here; Update writes the countdown from the next frame on.
        TxtTimer.text = "";
    }

    public override void OnUIClose()
    {
        base.OnUIClose();

        if (EffectManager.Ins.sceneType == LoadingScene.TileScene)
            SmoothFollow.Ins.IsCanMove = true;

        if (isAutoClose)
        {
            EffectManager.Ins.Back();
            EffectManager.Ins.LeafDialogClose(null);
        }
    }

    private void Update()
    {
        // Runs every frame. Timestamps are handled as seconds, matching the TimeSpan built from
        // leftTime.
        var curentTimeStamp = DateTime.Now.ToTimeStamp();
        long leftTime = endTime - curentTimeStamp;
        // Once the window ends the shop leaves to the main board; this check repeats each frame
        // until the dialog is gone.
        if (leftTime <= 0)
        {
            BackToMainBoard();
            return;
        }

        string timeStr = "";
        TimeSpan tsSpan = new TimeSpan(0, 0, (int)leftTime);

        string timeText = state == 0 ? "DiamondShopDialog_TxtStartTimer".T() : "DiamondShopDialog_TxtTimer".T();

        // A remaining time of a day or more shows only whole days, so 90000 seconds shows 1 day.
        // Below a day, the full seconds go to SUtility.Kit_NumToHour.
        if (tsSpan.Days > 0)
        {
            timeStr = string.Format(timeText, tsSpan.Days.ToString() + "Day".T());
        }
        else
        {
            timeStr = string.Format(timeText, SUtility.Kit_NumToHour(leftTime));
        }

        TxtTimer.text = timeStr;
    }


    /// <summary>
    /// Checks MainDialog, then HomeMainBoard, then SubisLandMainDialog, and goes back to the group
    /// of the first one that exists; if none exists nothing happens.
    /// </summary>
    public void BackToMainBoard()
    {
        if (MainDialog.Ins)
        {
            UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup);
        }
        else if (HomeMainBoard.Ins)
        {
            UIMod<ModMenu>.Ins.BackTo(HomeMainBoard.uiGroup);
        }
        else if (SubisLandMainDialog.Ins)
        {
            UIMod<ModMenu>.Ins.BackTo(SubisLandMainDialog.SubMainDialogGroup);
        }
    }

    public void InitGoods()
    {
        var discountText = new string[] { "x6", "x4", "x5", "x5", "x6", "x7" };
        for (int i = 0; i < _DiamondGoods.Count; i++)
        {
            var obj = Instantiate(DiamondsItemPrefab, CreatePos);

            DiamondShopItem item = obj.GetComponent<DiamondShopItem>();
            // Passes state != 0 as the last argument, so items see false only during a state-0
            // window.
            item.BindData(i, _DiamondGoods[i], _FirstDiamondGoods[i], GoodSprites[i], discountText[i], state != 0);
            obj.SetActive(true);

            shopItems.Add(item);
        }

        for (int i = 0; i < shopItems.Count; i++)
        {
            shopItems[i].PlayAppearAni();
        }
    }

    void MainObjectActive()
    {
        EffectManager.Ins.ShowCoin(true, true);
        EffectManager.Ins.ShowDimond(false, false);
        EffectManager.Ins.Show(new CollectType[] { CollectType.Coin, CollectType.Diamond });
    }

    /// <summary>
    /// Close-button path. It starts the item and leaf close animations itself and disables
    /// Button_Close against repeat clicks. After the menu goes back, the dialog queue continues.
    /// </summary>
    public void OnClickBack()
    {
        EffectManager.Ins.Back();
        for (int i = 0; i < shopItems.Count; i++)
        {
            shopItems[i].PlayDisappearAni();
        }

        isAutoClose = false;
        Button_Close.enabled = false;

        EffectManager.Ins.LeafDialogClose(() =>
        {
            UIMod<ModMenu>.Ins.Back();
            Client.Ins.DialogQueue.TryDequeue();
        });

        AudioManager.Ins.CloseDialogAudioClip();
    }

    /// <summary>
    /// Programmatic close without button lock, sound or dequeue; the callback runs after the menu
    /// has gone back.
    /// </summary>
    public void OnClickBack(System.Action callback = null)
    {
        EffectManager.Ins.Back();
        for (int i = 0; i < shopItems.Count; i++)
        {
            shopItems[i].PlayDisappearAni();
        }

        isAutoClose = false;
        EffectManager.Ins.LeafDialogClose(() =>
        {
            UIMod<ModMenu>.Ins.Back();

            callback?.Invoke();
        });
    }

    /// <summary>
    /// Window ends, measured from the stored start S in seconds, are S+8h (28800), S+32h, S+56h and
    /// S+80h. The first and third windows return 1; the second and fourth return 0. With an empty
    /// bought list, time alone decides. With purchases, round 1 returns 1 before S+8h and 0 before
    /// S+32h, while round 2 returns 1 before S+56h and 0 before S+80h.
    /// </summary>
    int RefreshNewPlayerDiamondEndTime()
    {
        var timeStamp = DateTime.Now.ToTimeStamp();
        // A start value of 1 begins a new offer now: it records the start time, raises the round
        // count, ends the first window 8 hours later and clears the bought list.
        if (NewPlayerDiamondStartTime == 1)
        {
            NewPlayerDiamondStartTime = timeStamp;
            PromotionCount++;
            endTime = NewPlayerDiamondStartTime + 60 * 60 * 8;
            Client.Ins.Shop.HaveBuyIndex.Clear();
            return 1;
        }
        else if (NewPlayerDiamondStartTime > 1)
        {
            endTime = NewPlayerDiamondStartTime + 60 * 60 * 8;

            var discount1EndTime = endTime;

            var discount2EndTime = endTime + 60 * 60 * 24;

            var discount3EndTime = discount2EndTime + 60 * 60 * 24;

            var discount5EndTime = discount3EndTime + 60 * 60 * 24;
            if (Client.Ins.Shop.HaveBuyIndex.Count > 0)
            {
                if (PromotionCount == 1)
                {
                    if (timeStamp < discount1EndTime)
                    {
                        endTime = discount1EndTime;
                        return 1;
                    }
                    else if (timeStamp < discount2EndTime)
                    {
                        endTime = discount2EndTime;
                        return 0;
                    }
                }
                else if (PromotionCount == 2)
                {
                    if (timeStamp < discount3EndTime)
                    {
                        endTime = discount3EndTime;
                        return 1;
                    }
                    else if (timeStamp < discount5EndTime)
                    {
                        endTime = discount5EndTime;
                        return 0;
                    }
                }
            }
            else
            {
                if (timeStamp < discount1EndTime)
                {
                    endTime = discount1EndTime;
                    return 1;
                }
                else if (timeStamp < discount2EndTime)
                {
                    endTime = discount2EndTime;
                    return 0;
                }
                else if (timeStamp < discount3EndTime)
                {
                    // Only the first arrival in this window advances round 1 to 2 and clears the
                    // list; a later opening sees round 2 and leaves the list alone.
                    if (PromotionCount == 1)
                    {
                        PromotionCount += 1;
                        Client.Ins.Shop.HaveBuyIndex.Clear();
                    }

                    endTime = discount3EndTime;
                    return 1;
                }
                else if (timeStamp < discount5EndTime)
                {
                    endTime = discount5EndTime;
                    return 0;
                }
            }


            // Reached when no window matched, for example past S+80h, or in round 1 with purchases
            // after S+32h.
            Client.Ins.Shop.HaveBuyIndex.Clear();
        }

        NewPlayerDiamondStartTime = -1;
        return -1;
    }
}
