/*
 * Fills the read-only guild info page from the player's live guild info each time
 * RefreshInfoDialog runs, and copies the shown guild id to the clipboard. The member count prefers
 * the loaded member list over the stored count.
 */
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;
using GameClient.Guild;


namespace UI
{
    public class GuildJoinedDialogInfoShow : MonoBehaviour
    {
        #region 展示界面

        [Header("工会名")]
        public Text nameInputField;
        [Header("宣言")]
        public Text declarationInput;
        [Header("国籍")]
        public Image flagImage;   //OpenFlagDialog
        [Header("徽章")]
        public GuildIcon icon;
        [Header("工会类型")]
        public Text guildTypeText;
        [Header("人数文本")]
        public Text memberCountText;

        [Header("公会Id")]
        public Text GuildIdText;
        #endregion

        GuildData data => Client.Ins.Player.Me.GuildInfo;
        public void Init()
        {
        }

        public void RefreshInfoDialog()
        {
            nameInputField.text = data.name;
            Client.Ins.Flag[data.flag].LoadIcon(flagImage);
            icon.SetData(data.background, data.icon);
            guildTypeText.text = data.GetGuildTypeDescription();
            declarationInput.text = data.declaration;
            // A non-empty member list gives the count; when it is empty the stored memberCount is
            // used instead, so 0 loaded members and memberCount 12 shows 12 over maxMemberCount.
            var nowMemberCount = Client.Ins.Guild.memberList.Count > 0 ? Client.Ins.Guild.memberList.Count : data.memberCount;
            Client.Ins.Guild.GetGuildInfo((bool res) => { if (res){nowMemberCount =data.memberCount;}});
            memberCountText.text = $"{nowMemberCount}/{data.maxMemberCount}";
            GuildIdText.text = "#" + data.id;
        }

        public void OnClickCopy()
        {
            // Copies the displayed text, so the clipboard gets the id with its leading '#'.
            GUIUtility.systemCopyBuffer = GuildIdText.text;
            CommonTip.Show(LocalizedUtil.T("IDCopyTips"), false);
        }
    }
}
