/*
 * List cell for one guild invitation or join application, showing its state and the matching
 * action buttons. Refresh picks which side to display. When the player sent an application or
 * received an invitation, the other party is a guild, so its emblem and name appear; otherwise the
 * user's info appears. Accept and refuse act only on invitations and cancel acts on applications.
 * Each sits behind a confirm dialog and a guild server call whose result updates the request state
 * or removes the cell through GuildDialog. Tapping the cell opens guild info or user info by the
 * same side rule.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using GameClient;
using GameClient.Guild;
using XUI;

public class GuildJoinMsgItem : OSA.SimpleCellView
{
    public GuildIcon guildIcon;
    public Text guildName;
    public Text stateText;
    public Text actionText;
    public GameObject btns;
    public GameObject cancelRequestBtn;

    GuildRequestData requestData;
    public GuildUserInfoItem userInfoIcon;



    public override void UpdateCell(CellViewsHolder holder, object data)
    {
        requestData = data as GuildRequestData;
        Refresh();
    }
    void Refresh()
    {
        requestData.SetStateString(stateText);
        requestData.SetActionString(actionText);
        // Accept and refuse appear only for waiting invitations and cancel only for waiting
        // applications, so an answered request shows neither.
        btns.SetActive(requestData.RequestType == GuildRequestType.Invite && requestData.CurrentState == GuildRequestState.Waiting);
        cancelRequestBtn.SetActive(requestData.RequestType == GuildRequestType.Request && requestData.CurrentState == GuildRequestState.Waiting);


        if ((requestData.RequestType == GuildRequestType.Request && requestData.SendByMe)
           || (requestData.RequestType == GuildRequestType.Invite && !requestData.SendByMe))
        {
            guildIcon.SetData(requestData.GuildInfo.background, requestData.GuildInfo.icon);
            guildName.text = requestData.GuildInfo.name;
            guildIcon.gameObject.SetActive(true);
            guildName.gameObject.SetActive(true);
            userInfoIcon.gameObject.SetActive(false);
        }
        else
        {
            userInfoIcon.SetData(requestData.UserInfo);
            guildIcon.gameObject.SetActive(false);
            guildName.gameObject.SetActive(false);
            userInfoIcon.gameObject.SetActive(true);
        }

    }

    public void OnClickAccept()
    {
        // Applications cannot be accepted from this cell, so the click is ignored.
        if (requestData.RequestType == GuildRequestType.Request)
        {
            return;
        }
        CommonConfirmDialog.Show(LocalizedUtil.T("UI_GUILDJOINEDREQUESTITEM_ONCLICKAGREE_1"), LocalizedUtil.T("GUILDJOINMSGITEM_ONCLICKACCEPT"), () =>
        {
                Client.Ins.Guild.AgreeInvite(requestData.GuildInfo.id, (success) =>
            {
                if (success)
                {
                    // On success the player's guild becomes the inviting guild and the join event
                    // is raised; on failure the cell is removed from the message list.
                    Client.Ins.Player.Me.GuildInfo = requestData.GuildInfo;
                    requestData.CurrentState = GuildRequestState.Accepted;
                    GuildModule.OnAgreeToJoinGuild.Trigger();
                }
                else
                {
                    GuildDialog.Ins.DeleteMsgItem(requestData);
                }
            });
        });
    }
    public void OnClickRefuse()
    {
        if (requestData.RequestType == GuildRequestType.Invite)
        {
            CommonConfirmDialog.Show(LocalizedUtil.T("UI_GUILDJOINEDREQUESTITEM_ONCLICKREFUSE"), LocalizedUtil.T("GUILDJOINMSGITEM_ONCLICKREFUSE"), () =>
            {
                    Client.Ins.Guild.RefuseInvite(requestData.GuildInfo.id, (success) =>
                {
                    if (success)
                    {
                        requestData.CurrentState = GuildRequestState.Refused;
                        // Redrawing after the state change hides the accept and refuse buttons,
                        // since the state is no longer Waiting.
                        Refresh();
                    }
                });
            });
        }
    }

    public void OnClickCancelRequest()
    {
        CommonConfirmDialog.Show(LocalizedUtil.T("GUILDJOINMSGITEM_ONCLICKCANCELREQUEST"), LocalizedUtil.T("GUILDJOINMSGITEM_ONCLICKCANCELREQUEST_1"), () =>
        {
            Client.Ins.Guild.CancelRequestJoin(requestData.GuildInfo.id, (success) =>
            {
                if (success)
                {
                    // Only a successful cancel removes the cell; a failed call leaves it
                    // unchanged.
                    GuildDialog.Ins.DeleteMsgItem(requestData);
                }
            });
        });
    }

    public void OnClickSelf()
    {
        // Uses the same side rule as Refresh, so the info opened matches the emblem or user shown
        // in the cell.
        if((requestData.RequestType == GuildRequestType.Request && requestData.SendByMe)
           || (requestData.RequestType == GuildRequestType.Invite && !requestData.SendByMe))
        {
            GuildInfoDialog.Show(requestData.GuildInfo);
        }
        else
        {
            UserInfoDialog.Show(requestData.UserInfo);
        }
    }
}
