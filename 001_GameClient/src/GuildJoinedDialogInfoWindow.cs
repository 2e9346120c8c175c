/*
 * Panel inside the joined-guild screen with three tabs: guild info, member list and join messages.
 * Init turns off every tab node, prepares each tab and opens the info tab. SelectDialog then hides
 * the previous tab and its label, shows the new ones and runs that tab's enter step. The info tab
 * switches between a show page and an edit page, and the member tab loads the member list once.
 * The message tab merges invitations sent to the player with, for a guild master, applications to
 * the guild, fetching again at most once per interval. Kick and cancel-edit events arrive through
 * GuildModule while the panel is enabled.
 */
using System.Linq;
using GameClient;
using System.Collections.Generic;
using UnityEngine;
using UI;
using GameClient.Guild;
using NaughtyAttributes;
using XUI;

public class GuildJoinedDialogInfoWindow : MonoBehaviour
{

    bool guildInfoIsChanged = false;
    [FoldoutAttribute("主界面")]
    [Header("界面节点")]
    public GameObject[] DialogNodes;
    [FoldoutAttribute("主界面")]
    [Header("标签选中状态")]
    public GameObject[] EnableLabels;

    [FoldoutAttribute("信息界面")]
    [Header("展示页面")]
    public GuildJoinedDialogInfoShow showPage;
    [Header("编辑页面")]
    [FoldoutAttribute("信息界面")]
    public GuildJoinedDialogInfoEdit editPage;
    [Header("花纹")]
    [FoldoutAttribute("信息界面")]
    public GameObject pattern;
    [Header("退公会按钮")]
    [FoldoutAttribute("信息界面")]
    public GameObject quitGuildBtn;
    [Header("编辑公会按钮")]
    [FoldoutAttribute("信息界面")]
    public GameObject editGuildBtn;
    [FoldoutAttribute("信息界面")]
    [Header("编辑图标按钮")]
    public GameObject editIconBtn;

    /// <summary>
    /// None means no tab is open yet, so the first SelectDialog has nothing to hide.
    /// </summary>
    DialogType currentDialogType = DialogType.None;

    /// <summary>
    /// Starts at its default value None, so the first EnterShowPage always applies the show layout.
    /// </summary>
    InfoWindowType infoWindowType;
    [Header("滚动视图")]
    [FoldoutAttribute("成员界面")]
    public OSA.SimpleScroller memberScroller;
    bool memberDialogRefreshed = false;

    [Header("滚动视图")]
    [FoldoutAttribute("消息界面")]
    public OSA.SimpleScroller msgScroller;
    [FoldoutAttribute("消息界面")]
    public GameObject goNoMsg;
    [Header("下层红点")]
    [FoldoutAttribute("消息界面")]
    public GameObject redPointDown;
    [Header("上层红点")]
    [FoldoutAttribute("消息界面")]
    public GameObject redPointUp;
    [Header("大页签红点")]
    [FoldoutAttribute("消息界面")]
    public GameObject redPointTip;
    /// <summary>
    /// Minimum gap between message fetches, compared against differences of UI.TimeUtil.Timestamp.
    /// </summary>
    private int refreshDataInterval = 60;
    private long lastRefreshMsgTime = 0;

    private List<GuildRequestData> joinedRequestDataList = new List<GuildRequestData>();


    public void Init()
    {
        InitAllDialogs();
        SelectDialog((int)DialogType.Info);
    }

    private void InitAllDialogs()
    {
        foreach (var obj in DialogNodes)
        {
            obj.SetActive(false);
        }
        InitInfoDialog();
        InitMsgDialog();
        InitMemberDialog();
    }

    private void OnEnter()
    {
        switch (currentDialogType)
        {
            case DialogType.Info:
                OnEnterInfoDialog();
                break;
            case DialogType.Member:
                OnEnterMemberDialog();
                break;
            case DialogType.Msg:
                OnEnterMsgDialog();
                break;
        }
    }

    public void OnClose()
    {

    }

    private void OnEnable()
    {
        GuildModule.OnCancelEditGuild.Register(OnClickCancelEdit);
        GuildModule.OnKickMember.Register(OnKickMember);
    }

    private void OnDisable()
    {
        GuildModule.OnCancelEditGuild.Remove(OnClickCancelEdit);
        GuildModule.OnKickMember.Remove(OnKickMember);
    }


    /// <summary>
    /// type is used directly as the index into DialogNodes and EnableLabels, so both arrays must
    /// follow DialogType order: 0 info, 1 member, 2 message.
    /// </summary>
    public void SelectDialog(int type)
    {
        if (currentDialogType != DialogType.None)
        {
            int currentTypeInt = Util.GALTAVIOUtil.ToInt(currentDialogType);
            DialogNodes[currentTypeInt].SetActive(false);
            EnableLabels[currentTypeInt].SetActive(false);
        }
        currentDialogType = Util.GALTAVIOUtil.ToEnum<DialogType>(type);

        DialogNodes[type].SetActive(true);
        EnableLabels[type].SetActive(true);
        OnEnter();
    }


    #region 信息界面
    void OnEnterInfoDialog()
    {
        EnterShowPage();
    }

    void InitInfoDialog()
    {
        editPage.Init();
        showPage.Init();
    }

    void EnterEditPage()
    {
        if (infoWindowType != InfoWindowType.Edit)
        {
            infoWindowType = InfoWindowType.Edit;
            RefreshEditPage();
            showPage.gameObject.SetActive(false);
            editPage.gameObject.SetActive(true);
            editGuildBtn.SetActive(false);
            quitGuildBtn.SetActive(false);
            editIconBtn.SetActive(true);
            // In edit mode the quit and edit buttons are both hidden, so the pattern is shown.
            pattern.SetActive(!(quitGuildBtn.activeSelf || editGuildBtn.activeSelf));
        }
    }
    public void EnterShowPage()
    {
        // The show page is refreshed on every call, but the buttons are reset only when switching
        // from another mode.
        RefreshShowPage();
        if (infoWindowType != InfoWindowType.Show)
        {
            infoWindowType = InfoWindowType.Show;
            showPage.gameObject.SetActive(true);
            editPage.gameObject.SetActive(false);
            // A master gets the edit button and no quit button; any other duty gets quit instead.
            bool isGuildMaster = Client.Ins.Player.Me.GuildInfo.duty == GuildDuty.Master;
            editGuildBtn.SetActive(isGuildMaster);
            quitGuildBtn.SetActive(!isGuildMaster);
            editIconBtn.SetActive(false);
            pattern.SetActive(!(quitGuildBtn.activeSelf || editGuildBtn.activeSelf));
        }
    }

    private void RefreshShowPage()
    {
        showPage.RefreshInfoDialog();
    }

    private void RefreshEditPage()
    {
        editPage.RefreshInfoDialog();
    }

    public void OnClickQuitGuild()
    {
        UI.CommonConfirmDialog.Show(LocalizedUtil.T("GUILDJOINEDDIALOGINFOWINDOW_ONCLICKQUITGUILD"), LocalizedUtil.T("GUILDJOINEDDIALOGINFOWINDOW_ONCLICKQUITGUILD_1"), () =>
        {
            Client.Ins.Guild.LeaveGuild((success) =>
            {
                if (success)
                {
                    GuildJoinedDialog.Ins.OnClickClose();
                }
            });
        });
    }
    public void OnClickEdit()
    {
        EnterEditPage();
    }
    public void OnClickCancelEdit(ClientEvent e, params object[] args)
    {
        EnterShowPage();
    }
    #endregion

    #region 成员界面
    void InitMemberDialog()
    {

    }
    void OnEnterMemberDialog()
    {
        // The member list is fetched from the server only on the first visit; later visits keep
        // the scroller data, which kick events update locally.
        if (!memberDialogRefreshed)
        {
            RefreshMemberDialog();
            memberDialogRefreshed = true;
        }
    }
    void OnKickMember(ClientEvent e, params object[] args)
    {
        int uid = (int)args[0];
        // A kick removes the member from the cached dictionary by uid and pushes a new list of the
        // remaining values to the scroller without fetching again.
        Client.Ins.Guild.memberList.Remove(uid);
        memberScroller.SetDatas(Client.Ins.Guild.memberList.Values.ToList());
    }
    void RefreshMemberDialog()
    {
        Client.Ins.Guild.GetMemberList(() =>
        {
            memberScroller.SetDatas(Client.Ins.Guild.memberList.Values.ToList());
        });
    }
    #endregion


    #region 消息界面
    void InitMsgDialog()
    {
        ReloadMsgData();
    }

    void OnEnterMsgDialog()
    {
        RefreshMsgDialog();
        Client.Ins.Guild.RenewRedPoint(GuildModule.GuildRedPointType.Request);
    }

    void RefreshMsgDialog()
    {
        ReloadMsgData(() =>
        {
            goNoMsg.SetActive(joinedRequestDataList.Count == 0);
            msgScroller.SetDatas(joinedRequestDataList);
        });
    }

    void ReloadMsgData(System.Action cb = null)
    {
        // Fetches only when more than refreshDataInterval has passed: a last fetch at 1000 and a
        // current time of 1050 gives 50, which is not above 60, so the cached list is reused and
        // cb runs at once. With the start value 0, any timestamp above 60 triggers a fetch.
        if (UI.TimeUtil.Timestamp - lastRefreshMsgTime > refreshDataInterval)
        {
            // The time is stamped before the request returns, so calls made while a fetch is still
            // pending take the else branch and see the old list.
            lastRefreshMsgTime = UI.TimeUtil.Timestamp;
            Client.Ins.Guild.GetGuildJoinedDialogMsg(() =>
            {
                // Rebuilt from scratch on each fetch, with invitations to the player first and
                // then applications when the player is master.
                joinedRequestDataList.Clear();

                joinedRequestDataList.AddRange(Client.Ins.Guild.OtherInviteMeList.Values);
                //如果是会长
                if (Client.Ins.Player.Me.isGuildMaster)
                {
                    joinedRequestDataList.AddRange(Client.Ins.Guild.OtherRequestMeList.Values);
                }
                cb?.Invoke();
            });
        }
        else
        {
            cb?.Invoke();
        }
    }

    /// <summary>
    /// 显示是否拥有新通知
    /// </summary>
    /// <param name="isShow"></param>
    public void IsRedPointShow(bool isShow)
    {
        // All three red points are driven by the same flag.
        redPointDown.gameObject.SetActive(isShow);
        redPointUp.gameObject.SetActive(isShow);
        redPointTip.SetActive(isShow);
    }


    #endregion

    private enum DialogType
    {
        None = -1,
        Info = 0,
        Member = 1,
        Msg = 2,
    }

    private enum InfoWindowType
    {
        None = 0,
        Show = 1,
        Edit = 2,
    }
}
