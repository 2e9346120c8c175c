/*
 * Shows the end-of-round screen for the world tree ranking: the player's rank, the top three
 * players, the activity dates and the rewards earned. Show passes a rank, a list of
 * WorldTreeUserRankData and a schedule start time as args 0 to 2. OnUIShow uses them to fill the
 * rank text, the rewards, the self row, the podium and the date range, in that order. The rewards
 * are collected in _reward and paid out from that dictionary by GetRewards once the close
 * animation ends.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;

namespace UI
{
    public class TheTreeOfWorldEndDialog : SingleUiBehaviour<TheTreeOfWorldEndDialog>
    {
        public Transform Main;
        public Image Black;
        [RenameAttr("奖励")] public GameObject RewardsItem;
        [RenameAttr("排行奖励")] public Transform RankRewards;
        [RenameAttr("结算奖励")] public Transform EndRewards;
        [RenameAttr("排行")] public Text Text_Rank;
        [RenameAttr("排行管理")] public Transform RankMgr;
        [RenameAttr("活动时间")] public Text ActivityTime;
        [RenameAttr("自己头像")] public Image AvatarMyself;
        [RenameAttr("自己排名")] public Text Text_Myself;
        public GameObject VIPMyself;
        public Text TxtVipMyself;
        public Image HeadRank1;
        public Image HeadRank2;
        public Image HeadRank3;
        public GameObject VIP1;
        public GameObject VIP2;
        public GameObject VIP3;
        public Text NameRank1;
        public Text NameRank2;
        public Text NameRank3;
        public Text TxtVip1;
        public Text TxtVip2;
        public Text TxtVip3;
        public Transform Content;
        /// <summary>
        /// Maps reward ID to amount. GetRewards pays keys 1 and 2 as the coin and diamond totals,
        /// and treats every other key as an item ID.
        /// </summary>
        private Dictionary<int, int> _reward = new Dictionary<int, int>();
        private bool closing;

        public static void Show(int ranking, List<WorldTreeUserRankData> teamData, long scheduleStartTime)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/TheTreeOfWorld/TheTreeOfWorldEndDialog" }, ranking, teamData,
                scheduleStartTime);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            closing = false;
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Black);
            RenewRewardsInfo();
            InitialRewardContent((int) args[0]);
            var data = (List<WorldTreeUserRankData>) args[1];
            // Without rank data the podium and the date range stay unset, but the rank text and
            // rewards have already been filled by this point.
            if (data == null)
            {
                Debug.LogError("结算排行榜数据出错");
                return;
            }

            // Only entries with Rank 1, 2 or 3 fill a podium slot and all others are skipped. A
            // rank missing from the list leaves its slot as it was.
            for (var i = 0; i < data.Count; i++)
            {
                if (data[i].Rank == 1)
                    RenovateRank1Info(data[i].Avatar, data[i].Name, data[i].VIPLevel.ToString());
                if (data[i].Rank == 2)
                    RenovateRank2Info(data[i].Avatar, data[i].Name, data[i].VIPLevel.ToString());

                if (data[i].Rank == 3)
                    RenovateRank3Info(data[i].Avatar, data[i].Name, data[i].VIPLevel.ToString());
            }

            var startTime = DateTimeExt.ToDateTime((long) args[2]);
            var activity = Client.Ins.WorldTree.GetRankDataByRank(Client.Ins.WorldTree.CurRank);
            // The end date is the start plus the Schedule days of the reward data for CurRank,
            // which is read before CheckRankChange is called.
            var endTime = startTime.AddDays(activity.Schedule);

            RenovateActivityEndDate(startTime, endTime);
            Client.Ins.WorldTree.CheckRankChange(() =>
            {
                if (Client.Ins.WorldTree.IsNextScheduleReady())
                {
                    Client.Ins.WorldTree.ResetSchedule();
                }
            });
        }

        private void InitialRewardContent(int rank)
        {
            RenewRankText(rank);
            GetRankRewards(rank);
            RenovateSelfInfo(rank);
        }

        private void CreateRewardsItem(Dictionary<int, int> dic)
        {
            foreach (var item in dic)
            {
                var itemObj = Instantiate(RewardsItem, Content).GetComponent<RankRewardsItem>();
                itemObj.RefreshRewardEndIcon(item.Key, item.Value);
            }
        }

        private void RenewRewardsInfo()
        {
            RankRewards.gameObject.SetActive(true);
            EndRewards.gameObject.SetActive(false);
        }

        /// <summary>
        /// The ranking is 1-based, so rank 1 reads element 0. It must lie within the reward list or
        /// be -1.
        /// </summary>
        private void GetRankRewards(int ranking)
        {
            if (Client.Ins.WorldTree.CurRankRewardDataList.Count == 0)
                Client.Ins.WorldTree.InitDataListByCurRankSchedule();

            // -1 (unranked, shown as 999+) reads the last entry, the lowest rank's rewards.
            var rewardList = Client.Ins.WorldTree.CurRankRewardDataList;
            var treeData = rewardList[ranking == -1 ? rewardList.Count - 1 : ranking - 1];
            // Each reward row contributes its two coin types and its first item. For example,
            // ranking 5 reads these from rewardList[4].
            _reward.Add(treeData.CoinType[0], treeData.CoinNum[0]);
            _reward.Add(treeData.CoinType[1], treeData.CoinNum[1]);
            _reward.Add(treeData.ItemID[0], treeData.NumMin[0]);

            Client.Ins.WorldTree.RefreshRewardsCollectState();
            // IDs from ClickBoxGetRewards are merged in as counts. An ID returned twice and not
            // yet present ends with a count of 2, and an ID already present gains 1 per return.
            foreach (var id in Client.Ins.WorldTree.ClickBoxGetRewards())
            {
                if (_reward.ContainsKey(id))
                    _reward[id]++;
                else
                    _reward.Add(id, 1);
            }

            CreateRewardsItem(_reward);
        }

        private void RenovateActivityEndDate(DateTime startTime, DateTime endTime)
        {
            // Shows the start's month.day, a dash, then the end's month.day, with no year and no
            // zero padding.
            ActivityTime.text = startTime.Date.Month + "." + startTime.Date.Day + "-" + endTime.Date.Month + "." +
                                endTime.Date.Day;
        }

        private void RenewRankText(int rank)
        {
            // Ranks of 1000 or more share the 999+ label with the unranked value -1. Other ranks
            // fill the localized template.
            if (rank >= 1000 || rank == -1)
            {
                Text_Rank.text = "999+";
                return;
            }

            Text_Rank.text = string.Format(LocalizedUtil.T("CurrentActivity_RankDescribe"), rank);
        }

        private void RenovateRank1Info(JToken Avatar, string name, string vipLevel)
        {
            Client.Ins.Player.LoadAvatar(HeadRank1, Avatar);
            NameRank1.text = name;
            TxtVip1.text = "VIP" + vipLevel;
            VIP1.SetActive(vipLevel != "0");
        }

        private void RenovateRank2Info(JToken Avatar, string name, string vipLevel)
        {
            Client.Ins.Player.LoadAvatar(HeadRank2, Avatar);
            NameRank2.text = name;
            TxtVip2.text = "VIP" + vipLevel;
            VIP2.SetActive(vipLevel != "0");
        }

        private void RenovateRank3Info(JToken Avatar, string name, string vipLevel)
        {
            Client.Ins.Player.LoadAvatar(HeadRank3, Avatar);
            NameRank3.text = name;
            TxtVip3.text = "VIP" + vipLevel;
            VIP3.SetActive(vipLevel != "0");
        }

        private void RenovateSelfInfo(int rank)
        {
            Client.Ins.Player.Me.LoadAvatar(AvatarMyself);
            // Ranks above 999 show 999+, and any other value is shown as its number.
            Text_Myself.text = rank > 999 ? "999+" : rank.ToString();

            // Ranks above 3 move RankMgr to x -369 and show the EndRewards panel. Ranks up to 3
            // use x -311 and hide it.
            if (rank > 3)
            {
                RankMgr.localPosition = new Vector3(-369, -92, 0);
                EndRewards.gameObject.SetActive(true);
            }
            else
            {
                RankMgr.localPosition = new Vector3(-311, -92, 0);
                EndRewards.gameObject.SetActive(false);
            }

            TxtVipMyself.text = string.Format("VIP{0}", Client.Ins.Player.Me.VipLevel.Data.Level);
            VIPMyself.SetActive(Client.Ins.Player.Me.VipLevel.Data.Level > 0);
        }

        public void GetRewards()
        {
            // Coins and diamonds fly from the first reward item under Content, then keys 1 and 2
            // are removed so only item IDs remain. For example, {1:500, 2:20, 3005:2} pays 500
            // coins and 20 diamonds and yields the list [3005, 3005].
            Client.Ins.Player.AddCoinFly(_reward[1], true, Content.GetChild(0).transform);
            Client.Ins.Player.AddDiamondFly(_reward[2], true, Content.GetChild(0).transform);
            _reward.Remove(1);
            _reward.Remove(2);
            var rewards = new List<int>();
            foreach (var item in _reward)
            {
                for (int i = 0; i < item.Value; i++)
                {
                    rewards.Add(item.Key);
                }
            }

            // The expanded list, with one entry per unit, goes both to the shop reward popup and
            // to the merge forest bubble list.
            Game.ShowGetRewardInShopDialog.Show(rewards);
            Client.Ins.MergeForest.AddBubbleItemList(rewards);
        }

        public void ClickTransferBtn()
        {
            TheTreeOfWorldTransferCoinNewDialog.Show();
        }

        public void ClicnOnClose()
        {
            if (closing) return;
            closing = true;
            // Rewards are paid inside the close callback, after Back and TryDequeue, so they are
            // granted only once the close effect finishes.
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                Client.Ins.DialogQueue.TryDequeue();
                GetRewards();
            });
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }
    }
}
