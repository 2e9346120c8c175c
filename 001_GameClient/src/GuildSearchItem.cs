/*
 * Search result cell for one guild, showing its emblem, name, type, member count and flag
 * alongside a join button. UpdateCell works out canJoin and greys the button by it. OnClickJoin
 * checks the same conditions in turn, shows a tip for the first that fails, and otherwise sends
 * the join request. Tapping the cell opens GuildInfoDialog, passing OnClickJoin as the join
 * callback only when joining is possible.
 */
using UnityEngine;
using UnityEngine.UI;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using UI;
using Coffee.UIExtensions;
using GameClient.Guild;
using XUI;

public class GuildSearchItem : OSA.SimpleCellView
{
    public GuildIcon guildIcon;
    public Text guildName;
    public Text guildType;
    public Text memberCount;
    public Image flagImg;
    public Image joinBtnBg;
    public Text joinBtnText;
    public Button joinBtn;

    GuildData guildData;
    bool canJoin;
    public override void UpdateCell(CellViewsHolder holder, object data)
    {
        guildData = (GuildData)data;
        guildIcon.SetData(guildData.background, guildData.icon);
        guildName.text = guildData.name;
        guildType.text = guildData.GetGuildTypeDescription();
        memberCount.text = guildData.memberCount.ToString() + "/" + guildData.maxMemberCount.ToString();
        Client.Ins.Flag[guildData.flag].LoadIcon(flagImg);
        // Joinable only when the guild is not full, not invite-only and not already applied to by
        // the player; 30 of 30 members gives false whatever the type.
        canJoin = guildData.memberCount < guildData.maxMemberCount && guildData.guildType != GuildType.Invite && !guildData.meRequested;
        joinBtnText.text = guildData.guildType == GuildType.Apply ? LocalizedUtil.T("GUILDSEARCHITEM_UPDATECELL") : LocalizedUtil.T("GUILDINFODIALOG_ONCLICKJOIN");
        SetJoinBtnEnable(canJoin);
    }

    public void OnClickJoin()
    {
        // The checks run in a fixed order, so an invite-only guild shows its tip even when it is
        // also full.
        if (guildData.guildType == GuildType.Invite)
        {
            CommonTip.Show(LocalizedUtil.T("GUILDSEARCHITEM_ONCLICKJOIN"), false);
            return;
        }
        if (guildData.meRequested)
        {
            CommonTip.Show(LocalizedUtil.T("GUILDSEARCHITEM_ONCLICKJOIN_1"), false);
            return;
        }
        if (guildData.memberCount >= guildData.maxMemberCount)
        {
            CommonTip.Show(LocalizedUtil.T("GUILDSEARCHITEM_ONCLICKJOIN_2"), false);
            return;
        }
        Client.Ins.Guild.RequestJoinGuild(guildData, (success) =>
        {
            if (success)
            {
                SetJoinBtnEnable(false);
                canJoin = false;
                // Only for an open guild does success leave the search view and open the guild
                // screen through MainDialog; for other types the button just stays disabled.
                if (guildData.guildType == GuildType.Open)
                {
                    UIMod<ModMenu>.Ins.Back();
                    MainDialog.Ins.OnClickGuild();

                }
            }
        });
    }

    void SetJoinBtnEnable(bool enable)
    {
        UGUIGrey.SetBtnDisableGrey(joinBtn, enable);
    }

    public void OnClickSelf()
    {
        // With a null callback GuildInfoDialog hides its join button, so the dialog offers joining
        // only when this cell would.
        System.Action callback = canJoin ? new System.Action(OnClickJoin) : null;
        GuildInfoDialog.Show(guildData, callback);
    }
}
