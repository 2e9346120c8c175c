/*
 * Fills a profile block from a BaseUserInfo: avatar, frame, name, "VIP<n>" and "LV.<n>". A click
 * opens the info dialog for the last user set.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace UI
{
	public class GuildUserInfoItem : MonoBehaviour
	{
		public Image avatar;
		public Image avatarFrame;
		public Text userName;
		public Text vipLevel;
		public Text playerLevel;

		private BaseUserInfo userInfo;

		public void SetData(BaseUserInfo _info)
		{
			this.userInfo = _info;
			GameClient.Client.Ins.Player.LoadAvatar(this.avatar, this.userInfo.Avatar);
			GameClient.Client.Ins.Player.LoadAvatarFrame(this.avatarFrame, this.userInfo.AvatarFrame);
			this.vipLevel.text = "VIP" + this.userInfo.VIPLevel.ToString();
			this.userName.text = this.userInfo.Name;
			this.playerLevel.text = "LV." + this.userInfo.Level.ToString();
		}

		public void OnClick()
		{
			global::UI.UserInfoDialog.Show(this.userInfo, false);
		}
	}
}
