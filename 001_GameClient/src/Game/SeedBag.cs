/*
 * Makes a board item into a seed bag whose contents are rolled from its BoxRewardDatas rows and
 * saved in goodsInfo.RewardsArr. Unlike the IBox types, it implements ISeed. Its OnClick sends the
 * rolled ids to BoxRewardDialog without converting them through TokenChangeType, although the
 * displayed pool still converts Token_Normal entries. Init or LoadData_New must fill the rewards
 * field before clicks, and DropByClick replaces the bag with one board item per rolled id.
 */
using System;
using System.Collections.Generic;
using Auth;
using GameClient;
using UI;
namespace Game
{
    public class SeedBag : BaseGoods, ISeed
    {
        /// <summary>
        /// Rolled ids. This is the same array object as goodsInfo.RewardsArr after Init or
        /// LoadData_New.
        /// </summary>
        int[] rewards;
        public override void Init(Item item)
        {
            base.Init(item);
            // A non-empty saved roll is kept. Otherwise a roll is made and stored back on
            // goodsInfo.
            if (goodsInfo.RewardsArr != null && goodsInfo.RewardsArr.Length > 0)
            {
                rewards = goodsInfo.RewardsArr;
            }
            else
            {
                rewards = goodsInfo.RewardsArr = GetBoxRewards();
            }

        }
        public override void OnClick()
        {
            if (goodsInfo.IsLock || isAreaLock)
            {
                return;
            }
            base.OnClick();
            // A reroll made when the array is empty is held only in this field.
            if (rewards.Length <= 0)
            {
                rewards = GetBoxRewards();
            }
            BoxRewardDialog.Show(GetBoxView(), this, rewards);
        }

        /// <summary>
        /// Lists every item that GetRewards can produce for this item's rows, for display.
        /// Token_Normal ids are converted here even though the rolled ids are not.
        /// </summary>
        List<MergeForestItemData> GetBoxView()
        {
            List<MergeForestItemData> list = new List<MergeForestItemData>();
            var datas = Client.Ins.Box.BoxRewardDatas;
            for (int i = 0; i < datas.Count; i++)
            {
                if (datas[i].BoxID == item.gameItemInfo.ID)
                {
                    for (int j = 0; j < Client.Ins.Reward.GetRewards(datas[i].RewardID).Count; j++)
                    {
                        list.Add(Client.Ins.MergeForest.GetItemDataFromIdMap(Client.Ins.Reward.GetRewards(datas[i].RewardID)[j]));
                    }
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].itemType == MergeForestItemType.Token_Normal)
                {
                    list[i].id = Client.Ins.MergeForest.TokenChangeType(list[i].id);
                }
            }
            return list;
        }
        public override void DropByClick()
        {
            // The bag stays closed when no grid is empty.
            if (GameManager.Ins.EmptyGrids.Count <= 0)
            {
                return;
            }
            item.ClearGridData();
            item.ClearSelfData();
            item.DespawnItem();
            foreach (var itemId in rewards)
            {
                var itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(itemId);
                // The last argument is false, as in BoxRole, BoxTreasure and FreeBox. BoxMermaid,
                // HomeGroupBuild and WoodBox pass true.
                GameManager.Ins.CreateNewItem(itemData.itemType, itemData.level, GameManager.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, targetGrid),
                item.gameObject.transform.position, true, 0, false);
                TaskEvent.EventOnCreatPiece.Trigger(itemId);
            }
        }

        /// <summary>
        /// Joins the picks from each matching row into one array. It is empty if nothing matches
        /// this item's ID.
        /// </summary>
        int[] GetBoxRewards()
        {
            List<int> rewards = new List<int>();

            List<BoxData> datas = Client.Ins.Box.BoxRewardDatas;
            List<BoxData> list = new List<BoxData>();
            for (int i = 0; i < datas.Count; i++)
            {
                if (datas[i].BoxID == item.gameItemInfo.ID)
                {
                    list.Add(datas[i]);
                }
            }
            for (int i = 0; i < list.Count; i++)
            {
                // Integer Random.Range excludes its maximum, so the +1 lets NumMax be drawn. For
                // example, NumMin 1 and NumMax 1 always give one pick.
                var rewardList = Client.Ins.Reward.GetChopRewards(UnityEngine.Random.Range(list[i].NumMin, list[i].NumMax + 1), list[i].RewardID);

                for (int j = 0; j < rewardList.Count; j++)
                {
                    rewards.Add(rewardList[j]);
                }
            }
            int[] res = new int[rewards.Count];
            for (int i = 0; i < rewards.Count; i++)
            {
                res[i] = rewards[i];
            }
            return res;
        }
        public override void LoadData_New()
        {
            base.LoadData_New();
            // Even an empty array is taken here, which differs from Init.
            if (goodsInfo.RewardsArr != null)
            {
                rewards = goodsInfo.RewardsArr;
            }
        }
    }
}
