/*
 * Runs a three-page guild dialog: creating a guild, searching for guilds to join, and listing join
 * requests and invitations. Showing the dialog hides every page, resets the create form's data,
 * initializes all pages and opens the create page. SelectDialog hides the previous page and its
 * label, shows the chosen one and runs that page's enter step. The create page edits
 * targetGuildData and compares it with originGuildData to decide whether closing should ask for
 * confirmation. The message page subscribes to a red point notifier during init and unsubscribes
 * on close, and it fetches request data from the server at most once per refresh interval.
 */
using FX;
using NaughtyAttributes;
using GameClient;
using GameClient.Guild;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using OSA;
using Util;

public class GuildDialog : SingleUiBehaviour<GuildDialog>
{
    /// <summary>
    /// The values are used directly as indices into DialogNodes and EnableLabels, so both arrays
    /// must be ordered Create, Join, Msg. None means no page has been selected yet.
    /// </summary>
    private enum DialogType
    {
        None = -1,
        Create,
        Join,
        Msg,
    }

    public Image mask;
    public Transform main;

    [Header("界面节点")]
    public GameObject[] DialogNodes;
    [Header("标签选中状态")]
    public GameObject[] EnableLabels;

    [Foldout("创建页面")] [Header("工会名")] public InputField nameInputField;
    [Foldout("创建页面")] [Header("宣言输入框")] public InputField declarationInput;
    [Foldout("创建页面")] [Header("国籍")] public Image flagImage;
    [Foldout("创建页面")] [Header("徽章")] public Image background;
    [Foldout("创建页面")] public Image icon;
    [Foldout("创建页面")] [Header("工会类型")] public Text guildTypeText;
    [Foldout("创建页面")] public Image rightArrow;
    [Foldout("创建页面")] public Image leftArrow;
    [Foldout("创建页面")] public Button rightBtn;
    [Foldout("创建页面")] public Button leftBtn;
    [Foldout("创建页面")] [Header("箭头可用/禁用图片")] public Sprite[] arrowSprites;

    [Foldout("创建页面")] [Header("创建按钮")] public Button btnCreate;
    [Foldout("创建页面")] [Header("创建公会金钱")]public Text createBtnCostText;
    [Foldout("创建页面")] [Header("创建公会货币图片")] public Image createBtnCostImg;

    private List<GameClient.Guild.GuildType> selectAbleGuildTypes = new List<GameClient.Guild.GuildType>()
    {
        GameClient.Guild.GuildType.Open,
        GameClient.Guild.GuildType.Apply,
        GameClient.Guild.GuildType.Invite
    };

    private GameClient.Guild.GuildData targetGuildData;
    private GameClient.Guild.GuildData originGuildData;

    private bool contentChanged;

    [Foldout("加入页面")] [Header("滚动视图")] public SimpleScroller joinScroller;
    [Foldout("加入页面")] [Header("国旗")] public Image searchFlagImg;

    [Foldout("加入页面")] [Header("空列表节点")] public GameObject emptyListNode;

    private string searchStr;
    /// <summary>
    /// 10203 is the same value that CheckCanCreate rejects and that SearchGuild skips as a flag
    /// filter.
    /// </summary>
    private int searchFlag = 10203;

    [Foldout("消息页面")] [Header("滚动视图")] public SimpleScroller msgScroller;
    public GameObject goNoMsg;
    [Foldout("消息页面")] [Header("下层页签红点")] public GameObject msgRedPointDown;
    [Foldout("消息页面")] [Header("上层页签红点")] public GameObject msgRedPointUp;

    private NotifyMark msgNotify;
    private List<GameClient.Guild.GuildRequestData> joinRequestDataList = new List<GameClient.Guild.GuildRequestData>();
    /// <summary>
    /// Timestamp of the last server fetch of messages, compared against refreshDataInterval. The
    /// starting value of 0 makes the first reload fetch.
    /// </summary>
    private long lastRefreshMsgTime = 0;
    private int refreshDataInterval = 60; //数据刷新间隔(秒)

    private DialogType currentDialogType = DialogType.None;



    //需要打开界面
    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay(new string[]
        {
                "UI/Guild/GuildDialog"
        });
    }

    /// <summary>
    /// The guide mask's visibility follows guide 31's state, and the guide is then advanced before
    /// the pages are built.
    /// </summary>
    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);

        GuideMask.SetActive(Client.Ins.Guide.Guide31.IsStayGuide());
        Client.Ins.Guide.Guide31.NextGuide();

        SetData();
        Singleton<EffectManager>.Ins.PopupDialogShow(main, mask);
    }

    /// <summary>
    /// Removes the handler added in InitMsgDialog. msgNotify is assigned only there, so SetData
    /// must have run before the dialog closes.
    /// </summary>
    public override void OnUIClose()
    {
        base.OnUIClose();
        msgNotify.OnChange -= IsRedPointShow;
    }

    /// <summary>
    /// New GuildData objects for both target and origin make the two equal at the start, so the
    /// change check compares edits against the same defaults.
    /// </summary>
    private void SetData()
    {
        //先关闭所有部分
        for (int i = 0; i < DialogNodes.Length; i++)
        {
            DialogNodes[i].SetActive(false);
        }
        targetGuildData = new GameClient.Guild.GuildData();
        originGuildData = new GameClient.Guild.GuildData();
        InitAllDialog();
        SelectDialog((int)DialogType.Create);
    }

    public void OnClickClose()
    {
        // Asks for confirmation only when the create form differs from its starting values;
        // confirming runs CloseDialog.
        if (contentChanged)
        {
            UI.CommonConfirmDialog.Show(LocalizedUtil.T("GUILDDIALOG_ONCLICKCLOSE"), LocalizedUtil.T("GUILDDIALOG_ONCLICKCLOSE_1"), CloseDialog);
        }
        else
        {
            CloseDialog();
        }
    }

    public void CloseDialog()
    {
        // The UI stack is popped only after the close animation finishes.
        Singleton<EffectManager>.Ins.PopupDialogClose(main, mask, () =>
        {
            UIMod<ModMenu>.Ins.Back();
        });
    }


    private void InitAllDialog()
    {
        InitCreateDialog();
        InitJoinDialog();
        InitMsgDialog();
    }

    private void OnEnter()
    {
        switch (currentDialogType)
        {
            case DialogType.Create:
                OnEnterCreateDialog();
                break;
            case DialogType.Join:
                OnEnterJoinDialog();
                break;
            case DialogType.Msg:
                OnEnterMsgDialog();
                break;
        }
    }

    /// <summary>
    /// Registered only while the object is enabled, so accepting a guild invitation closes this
    /// dialog.
    /// </summary>
    private void OnEnable()
    {
        GuildModule.OnAgreeToJoinGuild.Register(OnAgreeJoin);
    }

    private void OnDisable()
    {
        GuildModule.OnAgreeToJoinGuild.Remove(OnAgreeJoin);
    }

    private void OnAgreeJoin(ClientEvent e, params object[] args)
    {
        //同意了工会的邀请申请后需要关闭界面
        CloseDialog();
    }

    //点击说明书按钮
    public void OnClickInfoBtn()
    {
        GuildGoodDialog.Show();
    }

    public void SelectDialog(int type)
    {

        // Skipped on the first selection, when no page is shown yet.
        if (currentDialogType != DialogType.None)
        {
            int mtype = (int)currentDialogType;
            DialogNodes[mtype].SetActive(false);
            EnableLabels[mtype].SetActive(false);
        }

        // type indexes both arrays without a range check, so it must be a DialogType value other
        // than None.
        currentDialogType = (DialogType)type;
        DialogNodes[type].SetActive(true);
        EnableLabels[type].SetActive(true);

        OnEnter();
    }

    private void InitCreateDialog()
    {
        RefreshFlag();
        RefreshIcon();
        RefreshGuildType();
        CheckCanCreate();
        // createGuildCost pairs an item key (Item1) with an amount (Item2). CheckCanCreate also
        // compares that amount with the player's diamonds.
        createBtnCostText.text = Client.Ins.Guild.createGuildCost.Item2.ToString();
        var itemData = Client.Ins.Item[Client.Ins.Guild.createGuildCost.Item1];
        // If the looked-up item has ItemID -1, the raw key is used as the sprite ID instead.
        var itemID = itemData.ItemID != -1 ? itemData.ItemID : Client.Ins.Guild.createGuildCost.Item1;
        createBtnCostImg.sprite = Singleton<Utility>.Ins.GetSpriteByID(itemID);
    }

    private void OnEnterCreateDialog()
    {

    }

    private void RefreshFlag()
    {
        // A null lookup leaves the flag image unchanged.
        var flagData = Client.Ins.Flag[targetGuildData.flag];
        if (flagData != null)
            flagData.LoadIcon(flagImage);
    }

    private void RefreshIcon()
    {
        icon.sprite = Singleton<Utility>.Ins.GetSpriteByID(targetGuildData.icon);
        background.sprite = Singleton<Utility>.Ins.GetSpriteByID(targetGuildData.background);
    }

    private void RefreshGuildType()
    {
        guildTypeText.text = targetGuildData.GetGuildTypeDescription();

        bool noRight;
        bool noLeft;
        // The arrows are disabled at the ends of selectAbleGuildTypes: with Open selected the left
        // arrow is off, and with Invite selected the right one is off. Sprites 0 and 2 are used
        // for disabled arrows, 1 and 3 for enabled ones.
        noRight = targetGuildData.guildType == selectAbleGuildTypes[selectAbleGuildTypes.Count - 1];
        noLeft = targetGuildData.guildType == selectAbleGuildTypes[0];
        rightArrow.sprite = noRight ? arrowSprites[0] : arrowSprites[1];
        leftArrow.sprite = noLeft ? arrowSprites[2] : arrowSprites[3];
        rightBtn.interactable = !noRight;
        leftBtn.interactable = !noLeft;
    }

    private void CheckCanCreate()
    {
        bool canCreate = true;

        // Creation needs all four: a name, a flag other than 10203, a declaration, and enough
        // diamonds to cover the cost amount.
        if (GALTAVIOUtil.IsNullOrEmpty(targetGuildData.name)) canCreate = false;
        if (targetGuildData.flag == 10203) canCreate = false;
        if (GALTAVIOUtil.IsNullOrEmpty(targetGuildData.declaration)) canCreate = false;
        if (Client.Ins.Guild.createGuildCost.Item2 > Client.Ins.Player.Diamond) canCreate = false;

        UGUIGrey.SetBtnDisableGrey(btnCreate, canCreate, true);
    }

    private void CheckContentChanged()
    {
        // Compares the six editable fields; any single difference marks the form as changed.
        contentChanged = !((targetGuildData.icon == originGuildData.icon) &&
            (targetGuildData.background == originGuildData.background) &&
            (targetGuildData.name == originGuildData.name) &&
            (targetGuildData.declaration == originGuildData.declaration) &&
            (targetGuildData.flag == originGuildData.flag) &&
            (targetGuildData.guildType == originGuildData.guildType));
    }

    public void OnDeclarationChanged(string s)
    {
        targetGuildData.declaration = s;
        CheckCanCreate();
        CheckContentChanged();
    }

    public void OnGuildNameChanged(string s)
    {
        // The filtered name is written back into the input field, so the field shows exactly what
        // will be stored.
        s = Client.Ins.Guild.GetGuildNameFiltered(s);
        nameInputField.text = s;
        targetGuildData.name = s;
        CheckCanCreate();
        CheckContentChanged();
    }

    public void OnClickChangeCountry()
    {
        UI.SelectFlagDialog.Show(flag =>
        {
            targetGuildData.flag = flag;
            RefreshFlag();
            CheckCanCreate();
            CheckContentChanged();
        }, targetGuildData.flag);
    }

    public void OnClickEditName()
    {
        nameInputField.ActivateInputField();
        CheckCanCreate();
    }

    public void OnClickRightArrow()
    {

        // If the current type is not in the list, IndexOf returns -1 and this arrow selects Open
        // (index 0). The left arrow does nothing in that case.
        int index = selectAbleGuildTypes.IndexOf(targetGuildData.guildType);
        if (index + 1 <= selectAbleGuildTypes.Count - 1)
        {
            targetGuildData.guildType = selectAbleGuildTypes[index + 1];
            RefreshGuildType();
            CheckContentChanged();
        }
    }

    public void OnClickLeftArrow()
    {
        int index = selectAbleGuildTypes.IndexOf(targetGuildData.guildType);
        if (index >= 1)
        {
            targetGuildData.guildType = selectAbleGuildTypes[index - 1];
            RefreshGuildType();
            CheckContentChanged();
        }
    }

    public void OnClickEditIcon()
    {
        SelectGuildIconDialog.Show((icon, bg) =>
        {
            targetGuildData.icon = icon;
            targetGuildData.background = bg;
            RefreshIcon();
            CheckContentChanged();
        }, targetGuildData);
    }

    /// <summary>
    /// The checks run in order. The third one calls SpendDiamondNotShowShop with the cost amount,
    /// and the create request is sent only if that returns true. The dialog closes in the creation
    /// callback.
    /// </summary>
    public void OnClickCreateGuild()
    {
        if (GALTAVIOUtil.IsNullOrEmpty(targetGuildData.name))
        {
            CommonTip.Show(LocalizedUtil.T("GUILDDIALOG_ONCLICKCREATEGUILD"), false);
            return;
        }
        else if (GALTAVIOUtil.IsNullOrEmpty(targetGuildData.declaration))
        {
            CommonTip.Show(LocalizedUtil.T("GUILDDIALOG_ONCLICKCREATEGUILD_1"), false);
            return;
        }
        else if (!Client.Ins.Player.SpendDiamondNotShowShop(Client.Ins.Guild.createGuildCost.Item2))
        {
            CommonTip.Show(LocalizedUtil.T("GUILDDIALOG_ONCLICKCREATEGUILD_2"), false);
            return; 
        }
        Client.Ins.Guild.CreateGuild(targetGuildData, CloseDialog);
    }



    private void InitJoinDialog()
    {
    }

    private void OnEnterJoinDialog()
    {
        RefreshSearchFlag();
        SearchGuild();
    }

    private void RefreshSearchFlag()
    {
        Client.Ins.Flag[searchFlag].LoadIcon(searchFlagImg);
    }

    /// <summary>
    /// Text starting with "#" followed by an integer searches by ID, so "#1234" gives id 1234. Any
    /// other text, including "#abc", searches by name. The flag filter applies only when the text
    /// is empty and the flag is not 10203. defaultSearch clears all three filters.
    /// </summary>
    private void SearchGuild(bool defaultSearch = false)
    {
        int? id = null;
        string name = null;
        int? flag = null;
        if (!GALTAVIOUtil.IsNullOrEmpty(searchStr))
        {
            bool isId = searchStr.StartsWith("#");
            if (isId && int.TryParse(searchStr.Remove(0, 1), out int tempId))
            {
                id = tempId;
            }
            else
            {
                name = searchStr;
            }
        }
        else if (searchFlag != 10203)
        {
            flag = searchFlag;
        }
        if (defaultSearch)
        {
            id = null;
            name = null;
            flag = null;
        }

        // The results are read from the guild module's GuildList when the callback runs, and the
        // empty-list node shows when there are zero results.
        Client.Ins.Guild.SearchGuild(id, name, flag, () =>
        {
            joinScroller.SetDatas(Client.Ins.Guild.GuildList);
            emptyListNode.SetActive(Client.Ins.Guild.GuildList.Count == 0);
        });
    }

    public void OnClickChangeSearchFlag()
    {
        UI.SelectFlagDialog.Show(selected =>
        {
            searchFlag = selected;
            RefreshSearchFlag();
        }, searchFlag);
    }

    /// <summary>
    /// Only stores the text; the search runs from OnClickSearchGuild or when the join page is
    /// entered.
    /// </summary>
    public void OnEndEditSearchStr(string s)
    {
        searchStr = s;
    }

    public void OnClickSearchGuild()
    {
        SearchGuild();
    }



    private void InitMsgDialog()
    {
        // Subscribed each time the dialog is shown; OnUIClose removes the handler again.
        msgNotify = Client.Ins.Guild.guildDialogMsgNotify;
        msgNotify.OnChange += IsRedPointShow;
        ReloadJoinMsgData();
    }

    private void OnEnterMsgDialog()
    {
        RefreshJoinMsgView();
        Client.Ins.Guild.RenewRedPoint(GuildModule.GuildRedPointType.Request);
    }

    private void RefreshJoinMsgView()
    {
        ReloadJoinMsgData(() =>
        {
            goNoMsg.SetActive(joinRequestDataList.Count == 0);
            msgScroller.SetDatas(joinRequestDataList);
        });
    }

    private void ReloadJoinMsgData(Action cb = null)
    {
        // Fetches from the server only when more than refreshDataInterval has passed. With the
        // default of 60, entering again 30 seconds later rebuilds from the cached lists. The
        // timestamp is updated before the request is sent. Both paths fill the list with the
        // player's own requests followed by invitations, then run cb.
        if (TimeUtil.Timestamp - lastRefreshMsgTime > refreshDataInterval)
        {
            lastRefreshMsgTime = TimeUtil.Timestamp;
            Client.Ins.Guild.GetGuildDialogMsg(() =>
            {
                joinRequestDataList.Clear();
                joinRequestDataList.AddRange(Client.Ins.Guild.MeRequestOtherList.Values);
                joinRequestDataList.AddRange(Client.Ins.Guild.OtherInviteMeList.Values);
                cb?.Invoke();
            });
        }
        else
        {
            joinRequestDataList.Clear();
            joinRequestDataList.AddRange(Client.Ins.Guild.MeRequestOtherList.Values);
            joinRequestDataList.AddRange(Client.Ins.Guild.OtherInviteMeList.Values);
            cb?.Invoke();
        }
    }

    /// <summary>
    /// Removes the entry from the displayed list only, then redraws the scroller.
    /// </summary>
    public void DeleteMsgItem(GameClient.Guild.GuildRequestData data)
    {
        joinRequestDataList.Remove(data);
        msgScroller.SetDatas(joinRequestDataList);
    }

    private void IsRedPointShow(bool isShow)
    {
        // Either red point object may be unassigned and is then skipped.
        if (msgRedPointDown != null)
        {
            msgRedPointDown.gameObject.SetActive(isShow);
        }

        if (msgRedPointUp != null)
        {
            msgRedPointUp.gameObject.SetActive(isShow);
        }
    }

    public GameObject GuideMask;
    /// <summary>
    /// Hides the guide mask and advances guide 31 one more step.
    /// </summary>
    public void OnClickGuildeMaskClose()
    {
        GuideMask.SetActive(false);
        Client.Ins.Guide.Guide31.NextGuide();
    }
}
