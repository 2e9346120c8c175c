/*
 * Stamina shop for the sub island, offering three sources: a single pack that spends as many whole
 * stamina prices as the player's diamonds cover, a group pack limited per week, and a rewarded ad
 * on a cooldown. OnUIShow must run Init first, because MainObjectActive and InitGoods both read
 * the showSinglePack flag that Init sets. It then fills the goods and timers. Update keeps the
 * full-recovery and ad countdowns ticking only while their objects are active. Purchases spend
 * diamonds and add energy with a fly effect that starts at the bought item's position. While the
 * dialog is enabled, VIP level changes refresh the group pack's grey state.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;
using FX;
using UI;

public class SubPhysicalShopDialog : SingleUiBehaviour<SubPhysicalShopDialog>
{
    public Transform Main;
    public Image Mask;

    public GameObject obj_RecoverTime;
    public Text txt_RecoverTime;

    //独立商品
    public GameObject Single_Obj;
    public Text Single_TxtNum;
    public Text Single_TxtPrice;
    public GameObject Single_BtnBuy;
    public GameObject Single_BtnGray;
    public Transform Single_EffFlyPos;
    int single_Num;
    int single_Price;

    public Text Group_TxtPrice;
    public Transform Group_EffFlyPos;
    int group_Price;
    public Image Group_Btn_Bg;

    public Transform Ads_EffFlyPos;
    public GameObject Ads_Btn;
    public GameObject Ads_BtnGray;
    public Text Ads_NextTime;

    /// <summary>
    /// Written only by Init, and read afterwards by MainObjectActive and InitGoods.
    /// </summary>
    private bool showSinglePack = false;            //单独商品按钮

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/SubisLand/SubPhysicalShopDialog" });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        //动画
        Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask);
        //设置
        Init();
        MainObjectActive();

        InitGoods();
        RefreshRecoverTime();
        RefreshADSTime();
        Singleton<AudioManager>.Ins.ShowDialogAudioClip();
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
        Singleton<EffectManager>.Ins.Back();

        if (SingleUiBehaviour<SubFishingDialog>.Ins)
        {
            Destroy(SingleUiBehaviour<SubFishingDialog>.Ins.energySub.GetComponent<GraphicRaycaster>());
            Destroy(SingleUiBehaviour<SubFishingDialog>.Ins.energySub.GetComponent<Canvas>());
        }

    }

    /// <summary>
    /// 背景上半显示的
    /// </summary>
    private void MainObjectActive()
    {
        Singleton<EffectManager>.Ins.ShowDimond(true, showAddImg: true);
        Singleton<EffectManager>.Ins.ShowSubStamina(false, false);

        // The coin bar is added to the top display only when the single pack is offered.
        if (showSinglePack)
        {
            Singleton<EffectManager>.Ins.ShowCoin(true, true);
            Singleton<EffectManager>.Ins.Show(CollectType.Coin, CollectType.Diamond, CollectType.SubStamina);
        }
        else
        {
            Singleton<EffectManager>.Ins.Show(CollectType.Diamond, CollectType.SubStamina);
        }
    }

    private void Init()
    {
        int gemPrice = Client.Ins.SubStamina.GetStaminaPrice();

        //独立商品
        showSinglePack = gemPrice <= Client.Ins.Player.Diamond && Client.Ins.Player.Diamond < Client.Ins.SubStamina.StaminaPrice_GROUP && Client.Ins.SubStamina.CanBuySingleStamina();
    }

    /// <summary>
    /// 体力商品列表
    /// </summary>
    public void InitGoods()
    {
        InitGroupStamina();
        int gemPrice = Client.Ins.SubStamina.GetStaminaPrice();

        //独立商品
        if (showSinglePack)
        {
            Single_Obj.SetActive(true);
            // Integer division buys whole units only: 35 diamonds at a price of 10 gives 3 units
            // for 30, and the other 5 diamonds are left.
            single_Num = Client.Ins.Player.Diamond / gemPrice;
            single_Price = single_Num * gemPrice;
            Single_TxtNum.text = single_Num.ToString();
            Single_TxtPrice.text = single_Price.ToString();
            Single_BtnBuy.SetActive(true);
            Single_BtnGray.SetActive(false);
        }
        else
        {
            Single_Obj.SetActive(false);
        }
    }

    public void InitGroupStamina()
    {
        group_Price = Client.Ins.SubStamina.GetStaminaGroupPrice();
        Group_TxtPrice.text = group_Price.ToString();

        // The grey look is only visual; the button still reaches OnBtnGroupBuyClick, which shows a
        // tip when the weekly limit is reached.
        bool isGray = !Client.Ins.SubStamina.CanBuyGroupThisWeek;
        UGUIGrey.SetGreyMaterail(Group_TxtPrice, isGray);
        UGUIGrey.SetGreyMaterail(Group_Btn_Bg, isGray);
    }

    private void Update()
    {
        // Once either object is hidden, Update stops refreshing it, so only another
        // RefreshRecoverTime or RefreshADSTime call can show it again.
        if (obj_RecoverTime.activeSelf)
        {
            RefreshRecoverTime();
        }

        if (Ads_BtnGray.activeSelf)
        {
            RefreshADSTime();
        }
    }

    /// <summary>
    /// 恢复时间刷新
    /// </summary>
    public void RefreshRecoverTime()
    {
        if (Client.Ins.SubPlayer.GetStamina() < Client.Ins.SubPlayer.GetMaxStamina())
        {
            int t = Client.Ins.SubPlayer.Me.Stamina.RestoreAllTime;
            // RestoreAllTime is the time left to fill the bar; the text is still updated while the
            // object is hidden because restoring is paused.
            obj_RecoverTime.SetActive(t > 0 && Client.Ins.SubPlayer.Me.Stamina.IsRestoring);
            if (t > 0)
            {
                txt_RecoverTime.text = SUtility.Kit_NumToTimeFull(t);
            }
        }
        else
        {
            obj_RecoverTime.SetActive(false);
        }
    }

    /// <summary>
    /// 广告恢复时间刷新
    /// </summary>
    public void RefreshADSTime()
    {
        // Seconds until the next ad, measured against local time; the cast truncates, so 90.7
        // seconds shows as 90.
        var adsLeft = (int)(Client.Ins.SubStamina.NextAdsTime - System.DateTime.Now).TotalSeconds;
        if (adsLeft > 0)
        {
            Ads_Btn.SetActive(false);
            Ads_BtnGray.SetActive(true);

            Ads_NextTime.text = SUtility.Kit_NumToTimeFull(adsLeft);
        }
        else
        {
            Ads_Btn.SetActive(true);
            Ads_BtnGray.SetActive(false);
        }
    }

    public void OnBtnCloseClick()
    {
        Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, () => UIMod<ModMenu>.Ins.Back(true));
        Singleton<AudioManager>.Ins.CloseDialogAudioClip();
    }

    /// <summary>
    /// 独立购买体力
    /// </summary>
    public void OnBtnSingleBuyClick()
    {
        if (Client.Ins.Player.SpendDiamond(single_Price))
        {
            // The buy button greys out only after a successful spend, and the unit count and price
            // are not recalculated until InitGoods runs again.
            Single_BtnBuy.SetActive(false);
            Single_BtnGray.SetActive(true);

            Client.Ins.SubPlayer.AddEnergy(single_Num, Single_EffFlyPos.transform);
            Client.Ins.SubStamina.AddSingleStamina(single_Num);
        }
    }

    /// <summary>
    /// 购买一组体力
    /// </summary>
    public void OnBtnGroupBuyClick()
    {
        // This stat event fires on every click, before the weekly limit or the diamond spend is
        // checked.
        StatEvent.SubIsland_Stamina_Shop_Diamonds.Trigger("subisland_stamina_diamonds_day", Client.Ins.Game.playedDateReal);

        if (Client.Ins.SubStamina.CanBuyGroupThisWeek)
        {
            if (Client.Ins.Player.SpendDiamond(group_Price))
            {
                // Both the daily and the weekly counters go up before InitGroupStamina re-reads
                // the price and the grey state.
                Client.Ins.SubStamina.TodayBuyGroupTime++;
                Client.Ins.SubStamina.ThisWeekBuyGroupTime++;
                InitGroupStamina();

                Client.Ins.SubPlayer.AddEnergy(Client.Ins.SubStamina.StaminaNum_GROUP, Group_EffFlyPos.transform);
            }
        }
        else
        {
            CommonTip.Show(LocalizedUtil.T("HOMESHOPGOODITEM_ONCLICKBUY"));
        }
    }


    /// <summary>
    /// 广告
    /// </summary>
    public void OnBtnAdsClick()
    {
        StatEvent.SubIsland_Stamina_Shop_Advertise.Trigger("subisland_stamina_Ad_day", Client.Ins.Game.playedDateReal);

        // The reward runs only inside the video callback; setting the next ad time and then
        // refreshing shows the grey button again, which also resumes polling in Update.
        Utility.Ads_ShowVideo(() =>
        {
            Client.Ins.SubStamina.SetNextADSTime();

            RefreshADSTime();

            Client.Ins.SubPlayer.AddEnergy(Client.Ins.SubStamina.StaminaNum_ADS, Ads_EffFlyPos.transform);
        });
    }

    /// <summary>
    /// 广告灰色
    /// </summary>
    public void OnBtnAdsGrayClick()
    {
        CommonTip.Show(LocalizedUtil.T("DailyADEnergy"));
    }

    /// <summary>
    /// 大陆
    /// </summary>
    public void OnBtnFoodClick()
    {
        Singleton<EffectManager>.Ins.Back();
        // The follow-up coroutine runs on Client.Ins rather than on this dialog, so it keeps
        // running if this dialog is closed. It waits one frame and then opens the order dialog.
        SubIslandOutDialog.Show(() => { Client.Ins.StartCoroutine(DelayShow()); });
    }

    private IEnumerator DelayShow()
    {
        yield return 0;
        OrderDialog.Show(null);
    }



    #region 事件
    void OnEnable()
    {
        // Paired with the Remove in OnDisable, so the handler is registered only while the dialog
        // is enabled.
        VIPModule.EventOnVIPLevelChange.Register(OnVipLvUP);
    }
    void OnDisable()
    {
        VIPModule.EventOnVIPLevelChange.Remove(OnVipLvUP);
    }
    void OnVipLvUP(ClientEvent e, params object[] args)
    {
        //组选择状态刷新
        InitGroupStamina();
    }
    #endregion
}
