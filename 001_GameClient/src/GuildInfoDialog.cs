/*
 * Popup showing one guild's id, name, emblem, type, flag, member count and declaration, with an
 * optional join button. Show passes the guild and a callback as overlay arguments, and OnUIShow
 * reads them back by position. A null callback hides the join button and shows the decorative
 * pattern in its place. Pressing join plays the close animation, goes back in the menu and then
 * runs the callback.
 */
using Coffee.UIExtensions;
using FX;
using GameClient;
using GameClient.Guild;
using System;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class GuildInfoDialog : SingleUiBehaviour<GuildInfoDialog>
{
    public Image mask;
    public Transform main;

    [Header("信息")]
    public Text TxtName;
    public Text TxtID;
    public Text TxtType;
    public Image ImgFlag;
    public Text TxtGuildNum;
    public Text TxtMainfesto;

    [Header("公会头像")]
    public GuildIcon guildIcon;

    [Header("加入按钮")]
    public Button joinBtn;
    public GameObject pattern;
    [Header("加入按钮文字")]
    public Text joinBtnText;
    GuildData data;
    System.Action joinCallBack;

    public static void Show(GuildData _data, System.Action cb = null)
    {
        UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/Guild/GuildInfoDialog" }, new object[] {
            _data,
            cb
        });
    }
    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        data = args[0] as GuildData;
        joinCallBack = args[1] as System.Action;
        EffectManager.Ins.PopupDialogShow(main, mask);
        InitUI();
    }
    void InitUI()
    {
        TxtID.text = "#" + data.id.ToString();
        TxtName.text = data.name;
        guildIcon.SetData(data.background, data.icon);
        TxtType.text = data.GetGuildTypeDescription();
        Client.Ins.Flag[data.flag].LoadIcon(ImgFlag);
        // Member count reads current/max, so 12 members of 30 shows "12/30".
        TxtGuildNum.text = data.memberCount.ToString() + "/" + data.maxMemberCount.ToString();
        TxtMainfesto.text = data.declaration;

        joinBtn.gameObject.SetActive(joinCallBack != null);
        // Open guilds show the join text; every other type shows the same text key the search list
        // uses for apply guilds.
        joinBtnText.text = data.guildType == GuildType.Open ? LocalizedUtil.T("GUILDINFODIALOG_ONCLICKJOIN") : LocalizedUtil.T("GUILDSEARCHITEM_UPDATECELL");
        // The pattern is shown exactly when the join button is hidden.
        pattern.SetActive(!joinBtn.gameObject.activeSelf);
    }

    public override void OnUIClose()
    {
        base.OnUIClose();


    }
    public void OnClickJoin()
    {
        EffectManager.Ins.PopupDialogClose(main, mask, () =>
        {
            UIMod<ModMenu>.Ins.Back();
            // The callback runs only after Back, once the close animation has finished.
            joinCallBack();
        });
    }
    public void Close()
    {
        EffectManager.Ins.PopupDialogClose(main, mask, () =>
        {
            UIMod<ModMenu>.Ins.Back();
        });
    }
}
