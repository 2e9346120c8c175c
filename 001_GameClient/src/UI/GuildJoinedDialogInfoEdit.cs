/*
 * Edits the player's guild profile on a copy. RefreshInfoDialog clones the live guild info into
 * targetGuildData and fills the form; each edit handler then writes one field of the copy, redraws
 * it and re-runs CheckContentChanged. Submitting checks for a change, a name and a declaration,
 * spends the update cost, and sends the copy with UpdateGuild. It then refreshes the open
 * GuildJoinedDialog's left panel and triggers OnCancelEditGuild, the same event the cancel button
 * raises. RefreshInfoDialog must run before any handler, because targetGuildData is unset until
 * then.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;
using GameClient.Guild;
using Util;


namespace UI
{
    public class GuildJoinedDialogInfoEdit : MonoBehaviour
    {
        #region 编辑界面

        [Header("工会名")]
        public InputField nameInputField;
        [Header("宣言输入框")]
        public InputField declarationInput;
        [Header("国籍")]
        public Image flagImage;   //OpenFlagDialog
        [Header("徽章")]
        public GuildIcon icon;
        [Header("工会类型")]
        public Text guildTypeText;
        [Header("人数文本")]
        public Text memberCountText;

        [Header("箭头图片")]
        public Image rightArrow;
        [Header("箭头图片")]
        public Image leftArrow;
        [Header("箭头按钮")]
        public Button rightBtn;
        [Header("箭头按钮")]
        public Button leftBtn;
        [Header("箭头可用/禁用图片")]
        public Sprite[] arrowSprites;
        [Header("花费数量")]
        public Text updateGuildCostText;
        [Header("花费货币图片")]
        public Image updateGuildCostImg;
        #endregion

        /// <summary>
        /// The working copy stays null until RefreshInfoDialog runs, and each call replaces it with
        /// a fresh copy, dropping unsaved edits.
        /// </summary>
        GuildData targetGuildData;
        /// <summary>
        /// A property, not a field: every comparison reads the player's current guild info.
        /// </summary>
        GuildData originGuildData => Client.Ins.Player.Me.GuildInfo;
        bool guildInfoIsChanged = false;

        /// <summary>
        /// This order drives the arrow navigation: left moves toward Open, right toward Invite,
        /// with no wrap-around.
        /// </summary>
        readonly List<GuildType> selectAbleGuildTypes = new List<GuildType>() { GuildType.Open, GuildType.Apply, GuildType.Invite };

        public void Init()
        {
        }

        public void RefreshInfoDialog()
        {
            targetGuildData = new GuildData(originGuildData);
            nameInputField.text = targetGuildData.name;
            RefreshFlag();
            RefreshIcon();
            RefreshGuildType();
            declarationInput.text = targetGuildData.declaration;
            CheckContentChanged();
            // The cap shown here is the literal 25, while the show page uses maxMemberCount.
            memberCountText.text = targetGuildData.memberCount.ToString() + "/25";

            // updateGuildCost holds an item id (Item1) and an amount (Item2). The icon uses the
            // item's ItemID when it is not -1 and falls back to Item1 otherwise.
            updateGuildCostText.text = Client.Ins.Guild.updateGuildCost.Item2.ToString();
            var item = Client.Ins.Item[Client.Ins.Guild.updateGuildCost.Item1];
            int itemId = item.ItemID != -1 ? item.ItemID : Client.Ins.Guild.updateGuildCost.Item1;
            updateGuildCostImg.sprite = Singleton<Utility>.Ins.GetSpriteByID(itemId);
        }

        /// <summary>
        /// 点击编辑flag
        /// </summary>
        public void OnClickEditCountry()
        {
            // The current flag is passed as the preselection, and the copy changes only inside the
            // callback.
            SelectFlagDialog.Show(flag => {
                targetGuildData.flag = flag;
                RefreshFlag();
                CheckContentChanged();
            }, targetGuildData.flag);
        }

        /// <summary>
        /// 刷新flag
        /// </summary>
        void RefreshFlag()
        {
            Client.Ins.Flag[targetGuildData.flag].LoadIcon(flagImage);
        }

        /// <summary>
        /// 公会名改变
        /// </summary>
        /// <param name="s"></param>
        public void OnGuildNameChanged(string s)
        {
            // The filtered name is written back into the field so the visible text matches what is
            // stored.
            s = Client.Ins.Guild.GetGuildNameFiltered(s);
            nameInputField.text = s;
            targetGuildData.name = s;
            CheckContentChanged();
        }
        /// <summary>
        /// 点击输入工会名
        /// </summary>
        public void OnClickEditName()
        {
            nameInputField.ActivateInputField();
        }

        /// <summary>
        /// 点击改变类型
        /// </summary>
        public void OnClickRightArrow()
        {
            // IndexOf gives -1 for a type outside the list, and a right click then selects index 0
            // (Open). From Apply (1) a click gives Invite (2); from Invite, 3 <= 2 fails and
            // nothing changes.
            int index = selectAbleGuildTypes.IndexOf(targetGuildData.guildType);
            if (index + 1 <= selectAbleGuildTypes.Count - 1)
            {
                targetGuildData.guildType = selectAbleGuildTypes[index + 1];
                RefreshGuildType();
            }
            CheckContentChanged();
        }

        /// <summary>
        /// 点击改变类型
        /// </summary>
        public void OnClickLeftArrow()
        {
            int index = selectAbleGuildTypes.IndexOf(targetGuildData.guildType);
            // From Open (0) or an unlisted type (-1) nothing changes; from Invite (2) the type
            // becomes Apply (1).
            if (index >= 1)
            {
                targetGuildData.guildType = selectAbleGuildTypes[index - 1];
                RefreshGuildType();
            }
            CheckContentChanged();
        }

        void RefreshGuildType()
        {
            guildTypeText.text = targetGuildData.GetGuildTypeDescription();
            // Each arrow is judged by position in the list: right is off on the last entry and
            // left on the first. arrowSprites needs four entries: 0 and 1 for right disabled and
            // enabled, 2 and 3 for left disabled and enabled.
            bool rightArrowEnabled = targetGuildData.guildType != selectAbleGuildTypes[selectAbleGuildTypes.Count - 1];
            bool leftArrowEnabled = targetGuildData.guildType != selectAbleGuildTypes[0];

            rightArrow.sprite = rightArrowEnabled ? arrowSprites[1] : arrowSprites[0];
            leftArrow.sprite = leftArrowEnabled ? arrowSprites[3] : arrowSprites[2];

            rightBtn.interactable = rightArrowEnabled;
            leftBtn.interactable = leftArrowEnabled;
        }

        public void OnDeclarationChanged(string s)
        {
            targetGuildData.declaration = s;
            CheckContentChanged();
        }

        public void OnClickEditIcon()
        {
            // Icon and background are set together from one pick, then redrawn with RefreshIcon.
            SelectGuildIconDialog.Show((icon,bg) => {
                targetGuildData.icon = icon;
                targetGuildData.background = bg;
                RefreshIcon();
                CheckContentChanged();
            }, targetGuildData);
        }

        void RefreshIcon()
        {
            icon.SetData(targetGuildData.background, targetGuildData.icon);
        }

        /// <summary>
        /// 点击修改工会
        /// </summary>
        public void OnClickChangeGuild()
        {
            // The checks run in order and stop at the first one that fails, so the cost is spent
            // only when something changed and both name and declaration are non-empty.
            if (!guildInfoIsChanged)
            {
                CommonTip.Show(LocalizedUtil.T("UI_GUILDJOINEDDIALOGINFOEDIT_ONCLICKCHANGEGUILD"), false);
            }
            //工会名为空
            else if (targetGuildData.name.IsNullOrEmpty())
            {
                CommonTip.Show(LocalizedUtil.T("GUILDDIALOG_ONCLICKCREATEGUILD"), false);
            }
            //工会声明为空
            else if (targetGuildData.declaration.IsNullOrEmpty())
            {
                CommonTip.Show(LocalizedUtil.T("GUILDDIALOG_ONCLICKCREATEGUILD_1"), false);
            }
            else if (Client.Ins.Player.SpendItem(Client.Ins.Guild.updateGuildCost))
            {
                Client.Ins.Guild.UpdateGuild(targetGuildData, () => 
                {
                    // GuildJoinedDialog.Ins is checked before use, so the left panel is refreshed
                    // only if the dialog instance still exists when the update returns.
                    if (GuildJoinedDialog.Ins)
                    {
                        GuildJoinedDialog.Ins.RefreshGuildInfo();
                    }
                    OnClickCancel();
                });
            }
        }

        void CheckContentChanged()
        {
            // The flag is set if any of these six fields differs; other fields such as memberCount
            // and id are not compared.
            guildInfoIsChanged = targetGuildData.icon != originGuildData.icon
                || targetGuildData.background != originGuildData.background
                || targetGuildData.name != originGuildData.name
                || targetGuildData.declaration != originGuildData.declaration
                || targetGuildData.flag != originGuildData.flag
                || targetGuildData.guildType != originGuildData.guildType;
        }

        /// <summary>
        /// 编辑信息界面点击取消按钮
        /// </summary>
        public void OnClickCancel()
        {
            GuildModule.OnCancelEditGuild.Trigger();
        }
    }
}
