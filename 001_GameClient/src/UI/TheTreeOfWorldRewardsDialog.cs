/*
 * Shows a list of won world tree items and grants them when closed. Show passes a list of item
 * IDs, which OnUIShow keeps in rewardList and turns into one RankRewardsItem each. The close
 * callback hands the same list to the reward popup and the merge forest.
 */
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
    public class TheTreeOfWorldRewardsDialog : SingleUiBehaviour<TheTreeOfWorldRewardsDialog>
    {
        public Transform Root;
        public Image Black;
        [RenameAttr("奖励")] public GameObject RewardsItem;
        public Transform Content;
        private List<int> rewardList;
        private bool closing;


        public static void Show(List<int> rewards)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/TheTreeOfWorld/TheTreeOfWorldRewardsDialog" }, rewards);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            closing = false;
            Singleton<EffectManager>.Ins.PopupDialogShow(Root, Black);
            rewardList = (List<int>) args[0];
            CreateRewardsItem(rewardList);
        }


        /// <summary>
        /// Amount defaults to 0 and OnUIShow passes none, so every item is refreshed with 0.
        /// Repeated IDs appear as separate items.
        /// </summary>
        private void CreateRewardsItem(List<int> rewards, int Amount = 0)
        {
            for (int i = 0; i < rewards.Count; i++)
            {
                var itemObj = Instantiate(RewardsItem, Content).GetComponent<RankRewardsItem>();
                itemObj.RefreshRewardIcon(rewards[i],Amount);
            }
        }

        public void GetRewards()
        {
            Game.ShowGetRewardInShopDialog.Show(rewardList);
            Client.Ins.MergeForest.AddBubbleItemList(rewardList);
        }

        public void ClickOnClose()
        {
            if (closing) return;
            closing = true;
            // The closing flag turns later taps into no-ops. Rewards are granted after Back and
            // before TryDequeue.
            Singleton<EffectManager>.Ins.PopupDialogClose(Root, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                GetRewards();
                Client.Ins.DialogQueue.TryDequeue();
            });
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }
    }
}
