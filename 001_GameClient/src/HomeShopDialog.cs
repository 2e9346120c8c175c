/*
 * Overlay dialog for the home decoration shop. On show it subscribes to the shop's refresh event,
 * builds one HomeShopGoodItem under CreatePos for each entry in the shop's goods list, shows the
 * currency columns and chooses between the video and diamond refresh buttons. A refresh destroys
 * the cells and rebuilds them from the regenerated list. Update keeps the timer text current and
 * advances the tutorial from small step 20 once the open animation has finished and the cells
 * exist.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UI;
using System.Collections.Generic;
using GameClient;

public class HomeShopDialog : XUI.SingleUiBehaviour<HomeShopDialog>
{
    public Image Mask;
    public Transform Main;
    public Transform CreatePos;
    public HomeShopGoodItem GoodItemPrefab;
    public Text Text_DecoratePoint;
    public GameObject closeBtn;

    private List<DecorateShopData> decorateShopDatas;
    #region 刷新按钮状态
    public GameObject diamondRefresh;
    public GameObject videoRefresh;
    int IntControlVideoTimes { get {return Client.Ins.Config.IntControlVideoTimes; } }
    #endregion

    public GameObject ClickMask;
    [Header("刷新")]
    public Text Text_Time;

    public GameObject itemLayout;

    /// <summary>
    /// isShowDialog is set when the open animation completes and isCreateItems when the last cell
    /// is built; Update waits for both, then clears both so the guide step fires once.
    /// </summary>
    bool isShowDialog = false;
    bool isCreateItems = false;

    public static void Show()
    {
        XUI.UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/HomeShopDialog" });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);

        // Paired with the Remove in OnUIClose.
        ShopModule.EventOnHomeShopRefreshGoods.Register(RefreshGoods);

        Singleton<FX.EffectManager>.Ins.PopupDialogShow(Main, Mask, () =>
         {
             isShowDialog = true;
         });
        InitData();
        ShowColum();
        Singleton<AudioManager>.Ins.ShowShopDialogAudioClip();
        RefreshBtnShowState();
    }

    public override void OnUIClose()
    {
        base.OnUIClose();

        ShopModule.EventOnHomeShopRefreshGoods.Remove(RefreshGoods);
    }

    public void OnClickBack()
    {
        HideGuide();

        // All of this runs after the close animation: leaving the menu, advancing the guide only
        // if it is at step 22, and letting the client show the next queued dialog.
        Singleton<FX.EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
        {
            Singleton<FX.EffectManager>.Ins.Back();
            XUI.UIMod<ModMenu>.Ins.Back();
            NextGuiding(22);
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
            Client.Ins.DialogQueue.TryDequeue();
        });
    }

    void Update()
    {
        Text_Time.text = Client.Ins.Shop.HomeShopRefreshTime;

        // This is called every frame while the dialog is enabled.
        Client.Ins.Shop.SetHomeShopRedDotHide();

        //新手引导
        if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8 && Client.Ins.Guide.NowGuidingSmallStep(8) == 20 && isCreateItems && isShowDialog)
        {
            NextGuiding(20);
            isCreateItems = isShowDialog = false;
        }
    }

    //新手引导
    private void NextGuiding(int step)
    {
        //新手引导
        if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8 && Client.Ins.Guide.Guide9.Step == step )
        {
            Client.Ins.Guide.Guide9.UpStep(1);
            Client.Ins.Guide.Guide9.CheckGuide();
        }
    }

    //刷新按钮状态
    private void RefreshBtnShowState()
    {
        // While the watch count is below the limit, the video button shows the uses left (a limit
        // of 3 with 1 watched gives "2/3"); otherwise only the diamond button shows.
        if (Client.Ins.Shop.HomeShopWatchTimes < IntControlVideoTimes)
        {
            videoRefresh.SetActive(true);
            // Relies on the video button's second child holding the Text for the counter.
            videoRefresh.transform.GetChild(1).GetComponent<Text>().text = (IntControlVideoTimes - Client.Ins.Shop.HomeShopWatchTimes).ToString() + "/" + IntControlVideoTimes;
            diamondRefresh.SetActive(false);
        }else
        {
            videoRefresh.SetActive(false);
            diamondRefresh.SetActive(true);
        }
    }

    //初始化数据
    public void InitData()
    {
        RefreshDecoratePonit();


        //生成装饰物
        Client.Ins.Shop.CreateLevelGoods();

        decorateShopDatas = Client.Ins.Shop.DecorateShopGoods;

        CreateGoods();
    }

    private void ShowColum()
    {
        Singleton<FX.EffectManager>.Ins.ShowCoin(true, true);
        Singleton<FX.EffectManager>.Ins.ShowDimond(true, true);
        Singleton<FX.EffectManager>.Ins.Show(CollectType.Diamond);
    }

    //刷新兑换点数
    public void RefreshDecoratePonit()
    {
        Text_DecoratePoint.text = Client.Ins.Home.Vo.ExchangePoint.ToString();
    }

    private List<HomeShopGoodItem> homeShopGoodItems = new List<HomeShopGoodItem>();

    private void CreateGoods()
    {
        for (int i = 0; i < decorateShopDatas.Count; i++)
        {
            GameObject go = GameObject.Instantiate(GoodItemPrefab.gameObject, CreatePos);
            HomeShopGoodItem item = go.GetComponent<HomeShopGoodItem>();
            item.BindData(decorateShopDatas[i]);
            homeShopGoodItems.Add(item);
            go.SetActive(true);

            // With an empty list the loop never runs, so isCreateItems stays false and the guide
            // step in Update keeps waiting.
            if (i == decorateShopDatas.Count - 1)
            {
                isCreateItems = true;
            }
        }
    }

    public void OnClickRefreshGoods()
    {
        if (Client.Ins.Shop.HomeShopWatchTimes < IntControlVideoTimes)
        {
            // The refresh, the counter increment and the save all happen inside the ad callback;
            // past the limit, the diamond refresh dialog opens instead.
            Utility.Ads_ShowVideo(() =>
            {
                Client.Ins.Shop.RefreshHomeShop();
                Client.Ins.Shop.HomeShopWatchTimes++;
                Client.Ins.SaveLocalGameData(false);
                RefreshBtnShowState();
            });
        }else
        {
            HomeShopRefreshDialog.Show();
        }
        
    }

    //刷新物品
    public void RefreshGoods(ClientEvent clientEvent, object[] args)
    {
        DestroyGoods();
        InitData();
    }

    public void DestroyGoods()
    {
        // Unity's Destroy is deferred to the end of the frame, so child indices stay valid while
        // this loop runs.
        for (int i = 0; i < CreatePos.childCount; i++)
        {
            GameObject.Destroy(CreatePos.GetChild(i).gameObject);
        }

        homeShopGoodItems.Clear();
    }

    public void UpdateShop()
    {
        Client.Ins.Shop.RefreshHomeShop();
    }

    /// <summary>
    /// 获得物品对应的脚本position
    /// </summary>
    /// <param name="Id"></param>
    /// <returns></returns>
    public int GetPointItem(string Id)
    {
        // Returns the index of the first entry whose ID equals the parsed Id, or 0 when none
        // matches; int.Parse throws on a non-numeric Id.
        int Item = 0;

        for (int i = 0; i < decorateShopDatas.Count; i++)
        {
            if (decorateShopDatas[i].ID == int.Parse(Id))
            {
                Item = i;

                break;
            }
        }

        return Item;
    }


    /// <summary>
    /// 隐藏引导
    /// </summary>
    public void HideGuide()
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
}
