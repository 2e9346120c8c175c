/*
 * Overlay dialog for picking a guild badge icon and background. Show passes a callback and the
 * guild's current data. OnUIShow copies the current icon and background IDs, draws the preview and
 * opens the icon tab. Picks arrive as OnSelectIcon and OnSelectBackground events, subscribed while
 * the object is enabled, and each one updates one ID and the preview. Save hands both IDs to the
 * callback before closing, while Close discards them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using GameClient;
using GameClient.Guild;

// 选择徽章图标和背景对话框
public class SelectGuildIconDialog : XUI.SingleUiBehaviour<SelectGuildIconDialog>
{
    public Image mask;
    public Transform main;
    [Header("滚动视图")]
    public OSA.SimpleScroller iconScroller;
    public OSA.SimpleScroller backgroundScroller;
    [Header("节点")]
    public GameObject iconNode;
    [Header("节点")]
    public GameObject backgroundNode;
    public GameObject selectedIconTip;
    public GameObject selectedBgTip;
    [Header("徽章图片")]
    public Image iconImg;
    [Header("徽章图片")]
    public Image backgroundImg;


    private GuildData initialData;//公会数据
    private int CurrentSelectIcon;//当前选中的图标
    private int CurrentSelectBackground;//当前选中背景
    private System.Action<int, int> Callback;
    public static void Show(System.Action<int,int> onDone,GuildData _initialData)
    {
        XUI.UIMod<UI.ModMenu>.Ins.Overlay(new string[] { "UI/Guild/SelectGuildIconDialog" }, onDone, _initialData);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        Singleton<FX.EffectManager>.Ins.PopupDialogShow(main, mask);

        // The order of args must match Show: callback first, guild data second.
        Callback = (System.Action<int, int>)args[0];
        initialData =(GuildData)args[1];
        SetData();
    }

    void OnEnable()
    {
        GuildModule.OnSelectIcon.Register(OnSelectIcon);
        GuildModule.OnSelectBackground.Register(OnSelectBackground);
    }
    void OnDisable()
    {
        GuildModule.OnSelectIcon.Remove(OnSelectIcon);
        GuildModule.OnSelectBackground.Remove(OnSelectBackground);
    }

    //选择初始化数据
    void  SetData()
    {
        CurrentSelectBackground =initialData.background;
        CurrentSelectIcon =initialData.icon;
        RefreshIcon();
        SelectIconTip();
    }
    //根据ID刷新图标
    void RefreshIcon()
    {
        // Both images are reloaded even when only one ID has changed.
        iconImg.sprite = Singleton<Utility>.Ins.GetSpriteByID(CurrentSelectIcon);
        backgroundImg.sprite = Singleton<Utility>.Ins.GetSpriteByID(CurrentSelectBackground);
    }
    //选择图标
    public void OnSelectIcon(ClientEvent e, params object[] args)
    {
        // args[0] must be the chosen ID boxed as an int, or the unboxing cast throws.
        CurrentSelectIcon =(int)args[0];
        RefreshIcon();
    }
    //选择背景
    public void OnSelectBackground(ClientEvent e, params object[] args)
    {
        CurrentSelectBackground =(int)args[0];
        RefreshIcon();
    }
    //图标选择
    public void SelectIconTip()
    {
        iconNode.SetActive(true);
        selectedIconTip.SetActive(true);
        // The icon list is pushed to the scroller each time this tab opens, and the background tab
        // does the same with its own list.
        iconScroller.SetDatas(Client.Ins.Guild.IconAtlasIds);

        backgroundNode.SetActive(false);
        selectedBgTip.SetActive(false);
    }
    //背景选择
    public void SelectBackgroundTip()
    {
        iconNode.SetActive(false);
        selectedIconTip.SetActive(false);

        backgroundNode.SetActive(true);
        backgroundScroller.SetDatas(Client.Ins.Guild.BackGroundAtlasIds);
        selectedBgTip.SetActive(true);
    }

    public int GetCurrentIcon()
    {
        return CurrentSelectIcon;
    }

    public int GetCurrentBackground()
    {
        return CurrentSelectBackground;
    }

    /// <summary>
    /// 点击关闭
    /// </summary>
    public void OnClickClose()
    {
        CloseDialog();
    }

    private void CloseDialog()
    {
        Singleton<FX.EffectManager>.Ins.PopupDialogClose(main, mask,
        () =>
        {
            XUI.UIMod<UI.ModMenu>.Ins.Back();
        });
    }
    /// <summary>
    /// 保存设置
    /// </summary>
    public void OnClickSave()
    {
        // Callback must be non-null; it receives the icon first, then the background, and only on
        // save.
        Callback(CurrentSelectIcon, CurrentSelectBackground);
        CloseDialog();
    }
}
