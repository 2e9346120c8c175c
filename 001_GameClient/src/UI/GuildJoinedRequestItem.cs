/*
 * List cell for a guild request or invite. UpdateCell stores the GuildRequestData, and Refresh
 * shows either the applicant's user block (Request) or the inviting guild's block (Invite), then
 * the action and state texts. The agree button is visible only while the state is Waiting. Agree
 * and refuse ask for confirmation, call the guild module, and on success set the new state on
 * requestData and redraw. Tapping the cell opens the user or guild info dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace UI
{
	public class GuildJoinedRequestItem : OSA.SimpleCellView
	{
		private GameClient.Guild.GuildRequestData requestData;

		[Header("玩家信息")]
		public GameObject userInfoNode;
		public Image avatar;
		public Image avatarFrame;
		public Text userName;

		[Header("公会信息")]
		public GameObject guildInfoNode;
		public GuildIcon guildIcon;
		public Text guildName;

		[Header("总信息")]
		public GameObject agreeBtnNode;
		public Text stateText;
		public Text actionText;

		public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
		{
			base.UpdateCell(holder, data);
			// The cast throws if the adapter passes anything other than a GuildRequestData.
			this.requestData = (GameClient.Guild.GuildRequestData)data;
			this.Refresh();
		}

		private void Refresh()
		{
			// Both info blocks are hidden first because cells are reused; a request type outside
			// the two cases leaves both hidden.
			this.userInfoNode.SetActive(false);
			this.guildInfoNode.SetActive(false);
			switch (this.requestData.RequestType)
			{
			case GameClient.Guild.GuildRequestType.Request:
				this.userInfoNode.SetActive(true);
				this.userName.text = this.requestData.UserInfo.Name;
				GameClient.Client.Ins.Player.LoadAvatar(this.avatar, this.requestData.UserInfo.Avatar);
				GameClient.Client.Ins.Player.LoadAvatarFrame(this.avatarFrame, this.requestData.UserInfo.AvatarFrame);
				break;
			case GameClient.Guild.GuildRequestType.Invite:
				this.guildInfoNode.SetActive(true);
				this.guildIcon.SetData(this.requestData.GuildInfo.background, this.requestData.GuildInfo.icon);
				this.guildName.text = this.requestData.GuildInfo.name;
				break;
			}

			this.requestData.SetActionString(this.actionText);
			this.requestData.SetStateString(this.stateText);
			this.agreeBtnNode.SetActive(this.requestData.CurrentState == GameClient.Guild.GuildRequestState.Waiting);
		}

		public void OnClickAgree()
		{
			switch (this.requestData.RequestType)
			{
			case GameClient.Guild.GuildRequestType.Request:
				CommonConfirmDialog.Show(LocalizedUtil.T("UI_GUILDJOINEDREQUESTITEM_ONCLICKAGREE_1"), LocalizedUtil.T("UI_GUILDJOINEDREQUESTITEM_ONCLICKAGREE_2"), () =>
				{
					// Runs only after the player confirms. The state becomes Accepted only when
					// the callback reports success; otherwise the cell is left unchanged.
					GameClient.Client.Ins.Guild.AgreeJoinRequest(this.requestData.UserInfo.ID, (success) =>
					{
						if (success)
						{
							this.requestData.CurrentState = GameClient.Guild.GuildRequestState.Accepted;
							this.Refresh();
						}
					});
				});
				break;
			case GameClient.Guild.GuildRequestType.Invite:
				// Accepting an invite is not done from this cell; it only shows a tip.
				CommonTip.Show(LocalizedUtil.T("UI_GUILDJOINEDREQUESTITEM_ONCLICKAGREE"), false);
				break;
			}
		}

		public void OnClickRefuse()
		{
			switch (this.requestData.RequestType)
			{
			case GameClient.Guild.GuildRequestType.Request:
				CommonConfirmDialog.Show(LocalizedUtil.T("UI_GUILDJOINEDREQUESTITEM_ONCLICKREFUSE"), LocalizedUtil.T("UI_GUILDJOINEDREQUESTITEM_ONCLICKREFUSE_2"), () =>
				{
					GameClient.Client.Ins.Guild.RefuseJoinRequest(this.requestData.UserInfo.ID, (success) =>
					{
						if (success)
						{
							this.requestData.CurrentState = GameClient.Guild.GuildRequestState.Refused;
							this.Refresh();
						}
					});
				});
				break;
			case GameClient.Guild.GuildRequestType.Invite:
				CommonConfirmDialog.Show(LocalizedUtil.T("UI_GUILDJOINEDREQUESTITEM_ONCLICKREFUSE"), LocalizedUtil.T("UI_GUILDJOINEDREQUESTITEM_ONCLICKREFUSE_1"), () =>
				{
					// Refusing an invite is keyed by the guild's id, while refusing a join request
					// is keyed by the applicant's user ID.
					GameClient.Client.Ins.Guild.RefuseInvite(this.requestData.GuildInfo.id, (success) =>
					{
						if (success)
						{
							this.requestData.CurrentState = GameClient.Guild.GuildRequestState.Refused;
							this.Refresh();
						}
					});
				});
				break;
			}
		}

		public void OnClickSelf()
		{
			switch (this.requestData.RequestType)
			{
			case GameClient.Guild.GuildRequestType.Request:
				global::UI.UserInfoDialog.Show(this.requestData.UserInfo, false);
				break;
			case GameClient.Guild.GuildRequestType.Invite:
				global::GuildInfoDialog.Show(this.requestData.GuildInfo);
				break;
			}
		}
	}
}
