/*
 * Holds one mail built from a list entry, then fills in body, expiry and rewards from a detail
 * response. Rewards arrive as arrays of an item ID and a count and become MailRewardInfo objects.
 * IsReward drives the red-dot flag, and the helpers report whether any reward is a merge item or
 * an ID found in neither table.
 */
using Auth;
using Google.Protobuf;
using System.Collections.Generic;
using XPlugin.Data.Json;

namespace GameClient
{
    public class MailInfo 
    {
        /// <summary>
        /// 邮件ID
        /// </summary>
        public int ID;
        /// <summary>
        /// 邮件标题
        /// </summary>
        public string Title;
        /// <summary>
        /// 邮件内容
        /// </summary>
        public string Content = "";
        /// <summary>
        /// 发出邮件的名称
        /// </summary>
        public string Name;
        /// <summary>
        /// 发送时间
        /// </summary>
        public string SendTime;
        /// <summary>
        /// 有效时间
        /// </summary>
        public string ValidTime = "";
        /// <summary>
        /// 是否有附件
        /// </summary>
        public bool HaveGift { get; private set; }

        public EMailState State;

        public bool IsReward;

        /// <summary>
        /// 奖励
        /// </summary>
        public JArray Rewards = new JArray();

        public List<MailRewardInfo> RewardInfos = new List<MailRewardInfo>();


        public MailInfo(JObject json)
        {
            ID = json["id"].AsInt();
            Name = json["sender"].AsString();
            Title = json["title"].AsString();
            // The sendTime stamp is converted with SUtility and formatted as yyyy/MM/dd HH:mm.
            SendTime = SUtility.Stamp_StampToTime(json["sendTime"].OptLong()).ToString("yyyy/MM/dd HH:mm");
            State = json["state"].OptEnum<EMailState>(EMailState.Unread);
            // In the list entry, items is a true/false flag for attachments; in the detail it is
            // the reward array.
            this.HaveGift = json["items"].OptBool();
            // With a gift, IsReward copies the reward flag; without one, it is true only for mail
            // already read.
            this.IsReward = HaveGift ? json["reward"].OptBool() : State == EMailState.Readed;
            if (HaveGift)
            {
                this.Rewards = json["rewards"].OptArray();
                foreach (var rw in Rewards)
                {
                    var reward = rw.OptArray();
                    // Entries with fewer than two elements are skipped.
                    if(reward.Count > 1)
                    {
                        RewardInfos.Add(new MailRewardInfo(reward));
                    }
                }
            }
        }

        public bool IsRed
        {
            get
            {
                return !IsReward;
            }
        }

        public void SetData(JObject json)
        {
            Content = json["content"].AsString();
            // ValidTime keeps its previous text when the detail has no positive expiry.
            var validTime = json["validTime"].OptLong();
            if (validTime > 0)
            {
                ValidTime = SUtility.Stamp_StampToTime(validTime).ToString("yyyy/MM/dd HH:mm"); 
            }
            // Rewards are rebuilt from the detail, replacing those read from the list.
            RewardInfos.Clear();
            if (HaveGift)
            {
                this.Rewards = json["items"].OptArray();
                foreach (var rw in json["items"].OptArray())
                {
                    var reward = rw.OptArray();
                    if (reward.Count > 1)
                    {
                        RewardInfos.Add(new MailRewardInfo(reward));
                    }
                }
            }
            State = EMailState.Readed;
            if (HaveGift)
            {
                // IsReward becomes the negation of the detail's reward flag. Mail without a gift
                // counts as rewarded, so it is no longer red.
                IsReward = !json["reward"].OptBool();
            }
            else
            {
                IsReward = true;
            }
        }

        public bool IsMergeItem()
        {
            foreach (var reward in RewardInfos)
            {
                if(reward.IsMergeItem())
                { 
                    return true;
                }
            }
            return false;
        }

        public bool IsUnknownItem()
        {
            // True if any reward ID is in neither table; no rewards gives false.
            foreach (var reward in RewardInfos)
            {
                if (!reward.ExitItem())
                {
                    return true;
                }
            }
            return false;
        }

    }
}
