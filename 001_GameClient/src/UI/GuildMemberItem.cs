/*
 * List cell for one guild member. UpdateCell shows the profile through GuildUserInfoItem and
 * either a kick button or the duty label. OnClickKickOut asks the guild module to remove the
 * member; on success it shows a tip and raises OnKickMember with that ID.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace UI
{
	public class GuildMemberItem : OSA.SimpleCellView
	{
		private GuildMemberInfo memberInfo;

		public GuildUserInfoItem userItem;
		public Text duty;
		public Button kickBtn;

		public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
		{
			base.UpdateCell(holder, data);
			this.memberInfo = (GuildMemberInfo)data;
			// Kick is offered only when the local player is Master and the row isn't their own. A
			// Master looking at their own row sees the duty text instead.
			bool isCanKick = GameClient.Client.Ins.Player.Me.GuildInfo.duty == GameClient.Guild.GuildDuty.Master && this.memberInfo.userInfo.ID != GameClient.Client.Ins.Player.Me.ID;
			this.kickBtn.gameObject.SetActive(isCanKick);
			this.duty.gameObject.SetActive(!isCanKick);
			this.duty.text = this.memberInfo.GetDutyString();
			this.userItem.SetData(this.memberInfo.userInfo);
		}

		public void OnClickKickOut()
		{
			GameClient.Client.Ins.Guild.KickOutMember(this.memberInfo.userInfo.ID, (success) =>
			{
				if (success)
				{
					CommonTip.Show(string.Format(LocalizedUtil.T("UI_GUILDMEMBERITEM_ONCLICKKICKOUT"), this.memberInfo.userInfo.Name), true);
					GameClient.Guild.GuildModule.OnKickMember.Trigger(this.memberInfo.userInfo.ID);
				}
			});
		}

		public void OnClickSelf()
		{
			global::UI.UserInfoDialog.Show(this.memberInfo.userInfo, true);
		}
	}
}
