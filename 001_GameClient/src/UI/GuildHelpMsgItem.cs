/*
 * Renders one guild help request as a cell in a recycled grid list, using one of two layouts. The
 * requester's own row shows crop collection or speed-up progress. Another member's row offers a
 * crop donation or a speed-up help. UpdateCell stores the row's GuildHelpInfo, and every later
 * redraw and click handler reads that same object. After a successful server call the object is
 * changed in place, then either this cell is redrawn or, once the target is reached, the whole
 * help dialog is asked to refresh. While enabled, the cell also listens for a guild event that
 * updates the remaining daily help count.
 */
using System.Collections.Generic;
using FX;
using GameClient;
using GameClient.Guild;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using XTable;
using YUtil;
using YUtil.Util;
using TMPro;
using Google.Protobuf.Collections;

namespace UI
{
    public class GuildHelpMsgItem : OSA.SimpleCellView
    {
        /// <summary>
        /// Request shown by this cell. UpdateCell replaces it each time the cell is reused, and the
        /// donate and help callbacks increment its counters locally.
        /// </summary>
        private GuildHelpInfo helpInfo;

        [Header("自己")]
        public GameObject selfNode;

        public Image selfAvatar;

        public Image selfCropIcon;

        public Image selfSpeedIcon;

        public Image selfCharacterIcon;

        public Image selfAvatarFrame;

        public Text selfItemName;

        public Text selfUserName;

        public CommonRoundedCornerSlider selfSlider;

        public Button collectBtn;

        [Header("别人")]
        public GameObject otherNode;

        public Image otherAvatar;

        public Image otherCropIcon;

        public Image otherSpeedIcon;

        public Image otherCharacterIcon;

        public Image otherAvatarFrame;

        public Text otherItemName;

        public Text otherUserName;

        public Text otherRequestText;

        public Text otherYouHaveText;

        public Text OtherTimeText;
        
        public CommonRoundedCornerSlider otherSlider;

        public Button donateBtn;

        public Button helpSpeedBtn;

        public override void UpdateCell(Com.TheFallenGames.OSA.CustomAdapters.GridView.CellViewsHolder holder, object data)
        {
            // Both layouts are hidden first so a reused cell cannot keep the previous row's
            // layout; SetData then turns on exactly one of them.
            helpInfo = (GuildHelpInfo)data;
            selfNode.SetActive(false);
            otherNode.SetActive(false);
            SetData();
        }

        private void SetData()
        {
            if (helpInfo.isMe)
            {
                SetMeInfo();
            }
            else
            {
                SetOtherInfo();
            }
        }

        private void OnEnable()
        {
            // Subscribing on enable and unsubscribing on disable keeps pooled cells that are off
            // screen from handling the event, and stops registrations piling up across reuse.
            GuildModule.RefreshHelpItemHelpTime.Register(OnRefreshHelpTime);
        }

        private void OnDisable()
        {
            GuildModule.RefreshHelpItemHelpTime.Remove(OnRefreshHelpTime);
        }

        private void OnRefreshHelpTime(ClientEvent e, params object[] args)
        {
            // Only speed-type rows belonging to other members show the daily help count. Crop rows
            // use the same text for the bag amount, so they are left alone here.
            if (helpInfo.requestType != GuildHelpType.Crop && !helpInfo.isMe)
            {
                otherYouHaveText.text = string.Format(LocalizedUtil.T(TextData.Guild_YouCanUse), Client.Ins.Guild.todayRestHelpCount);
            }
        }

        private void SetMeInfo()
        {
            selfNode.SetActive(true);

            Client.Ins.Player.LoadAvatar(selfAvatar, helpInfo.userInfo.Avatar);
            Client.Ins.Player.LoadAvatarFrame(selfAvatarFrame, helpInfo.userInfo.AvatarFrame);
            selfUserName.text = LocalizedUtil.T(TextData.Guild_YourRequestIs);
            
            
            if (helpInfo.requestType == GuildHelpType.Crop)
            {
                helpInfo.LoadIcon(selfCropIcon);
                selfCropIcon.gameObject.SetActive(true);
                selfSpeedIcon.gameObject.SetActive(false);
                // Progress counts only what is still uncollected. For example, with target 10,
                // collected 4 and helped 7, targetCollectCount is 6 and helpCollectCount is 3, so
                // the slider reads "3/6" at 0.5.
                var targetCollectCount = helpInfo.targetItemCount - helpInfo.collectCount;
                var helpCollectCount = helpInfo.helpCount - helpInfo.collectCount;
                // When everything has already been collected, the bar shows the full target, e.g.
                // "10/10" at 1, instead of dividing by zero.
                if (targetCollectCount == 0)
                {
                    selfSlider.SetText(helpInfo.targetItemCount + "/" + helpInfo.targetItemCount);
                    selfSlider.SetValue(1);
                }
                else
                {
                    selfSlider.SetText(helpCollectCount + "/" + targetCollectCount);
                    selfSlider.SetValue((float)helpCollectCount / targetCollectCount);
                }

                // The collect button's grey state follows whether uncollected donations exist and
                // the target is not yet fully collected.
                UGUIGrey.SetBtnDisableGrey(collectBtn, helpCollectCount > 0 && targetCollectCount != 0);

                var cropItemData = Client.Ins.Item[helpInfo.targetItemId];
                selfItemName.text = cropItemData.GetLocalizedName();
                selfItemName.gameObject.SetActive(true);
                
                collectBtn.gameObject.SetActive(true);
            }
            else
            {
                helpInfo.LoadIcon(selfSpeedIcon);
                
                selfCropIcon.gameObject.SetActive(false);
                selfSpeedIcon.gameObject.SetActive(true);
                // Progress text is helpCount times speedUpOnce divided by 60. For example, 3 helps
                // with speedUpOnce 300 give 900/60, shown as "15Min". The bar ratio is helpCount
                // over targetItemCount.
                selfSlider.SetText(helpInfo.helpCount* Client.Ins.Guild.speedUpOnce/60+ "Min");
                selfSlider.SetValue((float)helpInfo.helpCount / helpInfo.targetItemCount);
                selfItemName.text = LocalizedUtil.T(TextData.Guild_SpeedUpBuild);
                collectBtn.gameObject.SetActive(false);

                // The character icon is reset for each reuse and shown only for order speed-ups
                // that have an icon.
                selfCharacterIcon.gameObject.SetActive(false);
                if (helpInfo.requestType == GuildHelpType.OrderSpeed)
                {
                    var icon = Client.Ins.Order.GetCharacterIcon(helpInfo.itemUid);
                    if (icon != null)
                    {
                        selfCharacterIcon.gameObject.SetActive(true);
                        selfCharacterIcon.sprite = icon;
                    }
                }
            }

        }
        
        private void SetOtherInfo()
        {
            otherNode.SetActive(true);

            Client.Ins.Player.LoadAvatar(otherAvatar, helpInfo.userInfo.Avatar);
            Client.Ins.Player.LoadAvatarFrame(otherAvatarFrame, helpInfo.userInfo.AvatarFrame);
            otherUserName.text = helpInfo.userInfo.Name;
            // Counts down to requestTime plus 86400. A request made 3600 before now shows 82800
            // remaining, formatted by the kit helper.
            OtherTimeText.text = SUtility.Kit_Num_Total_Hours_Min_Sec_Auto((helpInfo.requestTime+86400)-TimeUtil.Timestamp, true);
            if (helpInfo.requestType == GuildHelpType.Crop)
            {
                helpInfo.LoadIcon(otherCropIcon);
                otherCropIcon.gameObject.SetActive(true);
                otherSpeedIcon.gameObject.SetActive(false);
                otherSlider.SetText(helpInfo.helpCount + "/" + helpInfo.targetItemCount);
                otherSlider.SetValue((float)helpInfo.helpCount / helpInfo.targetItemCount);
                var targetItemData = Client.Ins.Item[helpInfo.targetItemId];
                otherItemName.text = targetItemData.GetLocalizedName();
                otherItemName.gameObject.SetActive(true);

                // The bag amount of the requested crop is cast to int. It drives both the "you
                // have" text and the donate button state.
                var youHave =(int)Client.Ins.Bag.AcquireItemInfo(helpInfo.targetItemId).Amount;
                otherYouHaveText.text = string.Format(LocalizedUtil.T(TextData.Guild_YouCanUse), youHave);
                donateBtn.gameObject.SetActive(true);
                helpSpeedBtn.gameObject.SetActive(false);
                // Donating needs three things: this request still allows help from this client, at
                // least one crop is in the bag, and the request is not yet filled.
                UGUIGrey.SetBtnDisableGrey(donateBtn, helpInfo.canHelp &&youHave>0 && helpInfo.helpCount < helpInfo.targetItemCount, true);
                otherRequestText.text = LocalizedUtil.T(TextData.Guild_HelpMe);
            }
            else
            {
                otherCropIcon.gameObject.SetActive(false);
                otherSpeedIcon.gameObject.SetActive(true);
                helpInfo.LoadIcon(otherSpeedIcon);

                otherSlider.SetText(helpInfo.helpCount * Client.Ins.Guild.speedUpOnce/60 + "Min");
                otherSlider.SetValue((float)helpInfo.helpCount / helpInfo.targetItemCount);
                donateBtn.gameObject.SetActive(false);
                helpSpeedBtn.gameObject.SetActive(true);
                // A speed-up help needs the request to be unfilled and at least one daily help
                // left. The button stays interactable so a click can still reach OnClickHelpSpeed,
                // which shows a tip when no helps are left.
                UGUIGrey.SetBtnDisableGrey(helpSpeedBtn, helpInfo.helpCount < helpInfo.targetItemCount && Client.Ins.Guild.todayRestHelpCount > 0);
                helpSpeedBtn.interactable = true;
                
                otherItemName.text = LocalizedUtil.T(TextData.Guild_SpeedUpBuild);
                otherYouHaveText.text = string.Format(LocalizedUtil.T(TextData.Guild_YouCanHelpTimes),Client.Ins.Guild.todayRestHelpCount);
                otherRequestText.text = LocalizedUtil.T(TextData.Guild_HelpMe);

                otherCharacterIcon.gameObject.SetActive(false);
                if (helpInfo.requestType == GuildHelpType.OrderSpeed)
                {
                    var icon = Client.Ins.Order.GetCharacterIcon(helpInfo.itemUid);
                    if (icon != null)
                    {
                        otherCharacterIcon.gameObject.SetActive(true);
                        otherCharacterIcon.sprite = icon;
                    }
                }
            }
        }

        public void OnClickCollect()
        {
            // The callback receives reward pairs of item type and count. The dialog needs item
            // IDs, so each type is mapped through FindItemByType, while the fly-in effect uses the
            // raw pairs.
            Client.Ins.Guild.CollectCropHelp(rewardList =>
            {
                UGUIGrey.SetBtnDisableGrey(collectBtn, true);
                List<Transform> targetList = new List<Transform>() { collectBtn.transform };
                List<(int, int)> reward = new List<(int, int)>();
                foreach (var pair in rewardList)
                {
                    var itemData = Client.Ins.Item.FindItemByType((ItemType)pair.Item1);
                    reward.Add((itemData.ItemID, pair.Item2));
                }
                GetItemDialog.Show(null, null, reward, false);
                EffectManager.Ins.GetReward(rewardList, targetList);
                // The whole dialog is refreshed so the collected counts are reloaded for every
                // row.
                GuildModule.RefreshHelpDialog.Trigger();
            });
        }

        public void OnClickDonate()
        {
            // The bag is re-read at click time because the amount may have changed since the cell
            // was drawn.
            var helpCount =(int)Client.Ins.Bag.AcquireItemInfo(helpInfo.targetItemId).Amount;
            
            var cropName  = Client.Ins.Item[helpInfo.targetItemId]?.GetLocalizedName();
            // With no crop in the bag, only a tip naming the crop is shown and no request is sent.
            if (helpCount < 1)
            {
                CommonTip.Show(string.Format(LocalizedUtil.T(TextData.Guild_NotHaveHelpItem), cropName));
                return;
            }
            CommonConfirmDialog.Show(LocalizedUtil.T(cropName), string.Format(LocalizedUtil.T(TextData.Guild_CrpAlmostRipe), helpCount,cropName), () =>
            {
                Client.Ins.Guild.Help(helpInfo.requestType, helpInfo.id, (success) =>
                {
                    if (success)
                    {
                        // The bag is reduced locally by one to mirror the donation. canHelp is
                        // then cleared, so the redrawn row disables further donating to this
                        // request.
                        Client.Ins.Bag.AcquireItemInfo(helpInfo.targetItemId).ChangeAmount(-1);
                        helpInfo.helpCount++;
                        helpInfo.canHelp = false;
                        // Reaching the target, e.g. helpCount going from 4 to 5 with target 5,
                        // rebuilds the whole dialog. Otherwise only this cell is redrawn with the
                        // new count.
                        if (helpInfo.helpCount == helpInfo.targetItemCount)
                        {
                            GuildModule.RefreshHelpDialog.Trigger();
                        }
                        else
                        {
                            SetData();
                        }
                        EffectManager.Ins.GetReward(new List<(int itemId, int itemCount)>() { Client.Ins.Guild.helpReward }, new List<Transform>() { donateBtn.transform });
                    }
                });
            }, null);
        }

        public void OnClickHelpSpeed()
        {
            // Checked before the confirm dialog so no request is sent once the daily helps are
            // used up.
            if (Client.Ins.Guild.todayRestHelpCount <= 0)
            {
                CommonTip.Show(LocalizedUtil.T(TextData.Guild_NotHaveDonateTime));
                return;
            }
            CommonConfirmDialog.Show(LocalizedUtil.T(TextData.Guild_SpeedUp), string.Format(LocalizedUtil.T(TextData.Guild_HelpOthers), Client.Ins.Guild.todayRestHelpCount), () =>
            {
                Client.Ins.Guild.Help(helpInfo.requestType, helpInfo.id, (success) =>
                {
                    if (success)
                    {
                        helpInfo.helpCount++;
                        // The daily count is decremented locally after success. Other cells learn
                        // the new value through the refresh event or the next redraw.
                        Client.Ins.Guild.todayRestHelpCount--;
                        if (helpInfo.helpCount == helpInfo.targetItemCount)
                        {
                            GuildModule.RefreshHelpDialog.Trigger();
                        }
                        else
                        {
                            SetData();
                        }
                        EffectManager.Ins.GetReward(new List<(int itemId, int itemCount)>() { Client.Ins.Guild.helpReward }, new List<Transform>() { donateBtn.transform });
                    }
                });
            }, null);
        }

    }
}
