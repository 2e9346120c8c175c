/*
 * Implements a box item whose contents are rolled from box reward data the first time it is
 * initialised and stored on goodsInfo.RewardsArr, so a saved box reopens with the same contents.
 * Init and LoadData_New fill the rewards field. OnClick converts the ids with TokenChangeType and
 * opens BoxRewardDialog with a preview list from GetBoxView. DropByClick removes the box and
 * spawns one item per reward id.
 */
using GameClient;
using UnityEngine;
using UI;
using XUI;

namespace Game
{
    public class BoxCinderella : BaseGoods, IBox
    {
        /// <summary>
        /// Reward item ids for this box, taken from goodsInfo.RewardsArr when it holds any,
        /// otherwise rolled once and written back there.
        /// </summary>
        int[] rewards;

        public override void Init(Item item)
        {
            base.Init(item);
            // A null saved array and an empty one both count as not yet rolled. Writing the new
            // roll into goodsInfo keeps later loads from rolling again.
            if (goodsInfo.RewardsArr != null && goodsInfo.RewardsArr.Length != 0)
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
            if (goodsInfo.IsLock || isAreaLock) return;
            base.OnClick();
            // Falls back to a fresh roll when the array is empty, for example when no box data row
            // matched this box at Init.
            if (rewards.Length == 0)
            {
                rewards = GetBoxRewards();
            }

            // Each id is replaced in place with the TokenChangeType result before the dialog sees
            // it. DropByClick later spawns from this same converted array.
            for (int i = 0; i < rewards.Length; i++)
            {
                rewards[i] = Client.Ins.MergeForest.TokenChangeType(rewards[i]);
            }

            BoxRewardDialog.Show(GetBoxView(), this, rewards);
        }

        /// <summary>
        /// Builds the preview list for the dialog. For every box data row whose BoxID equals this
        /// item's ID, all ids in that row's reward pool are mapped to item data, so it lists what
        /// the box can give rather than what was rolled. Normal tokens are then converted with the
        /// same TokenChangeType used on the rolled rewards.
        /// </summary>
        private System.Collections.Generic.List<GameClient.MergeForestItemData> GetBoxView()
        {
            System.Collections.Generic.List<MergeForestItemData> rewards =
                new System.Collections.Generic.List<MergeForestItemData>();
            var boxDatas = GameClient.Client.Ins.Box.BoxRewardDatas;
            for (int i = 0; i < boxDatas.Count; i++)
            {
                if (boxDatas[i].BoxID == item.gameItemInfo.ID)
                {
                    for (int j = 0; j < GameClient.Client.Ins.Reward.GetRewards(boxDatas[i].RewardID).Count; j++)
                    {
                        rewards.Add(GameClient.Client.Ins.MergeForest.GetItemDataFromIdMap(GameClient.Client.Ins.Reward
                            .GetRewards(boxDatas[i].RewardID)[j]));
                    }
                }
            }

            for (int i = 0; i < rewards.Count; i++)
            {
                if (rewards[i].itemType == MergeForestItemType.Token_Normal)
                {
                    rewards[i].id = Client.Ins.MergeForest.TokenChangeType(rewards[i].id);
                }
            }

            return rewards;
        }

        public override void DropByClick()
        {
            // When the empty-grid set is empty, the box stays in place and nothing is spawned.
            if (Singleton<GameManager>.Ins.EmptyGrids.Count <= 0) return;
            // The box is removed first, and each reward is then spawned from the box's last
            // position.
            item.ClearGridData();
            item.ClearSelfData();
            item.DespawnItem();
            foreach (var i in rewards)
            {
                var itemData = GameClient.Client.Ins.MergeForest.GetItemDataFromIdMap(i);
                // The target grid comes from GetGridInSameTypeAndLevel, using the reward's type
                // and level and targetGrid. eatFoodTime is zero, so no delay is passed.
                Singleton<GameManager>.Ins.CreateNewItem(itemData.itemType, itemData.level,
                    Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, targetGrid),
                    item.gameObject.transform.position, true, eatFoodTime: 0f, true);
                GameClient.TaskEvent.EventOnCreatPiece.Trigger(i);
            }
        }

        /// <summary>
        /// Rolls concrete rewards. Each box data row for this box ID draws a count between NumMin
        /// and NumMax inclusive; Random.Range on ints excludes the upper bound, hence the +1, so
        /// NumMin 1 and NumMax 3 gives 1, 2 or 3. GetChopRewards then returns that many ids from
        /// the row's RewardID pool. All results are joined into one array, which is empty if no row
        /// matches.
        /// </summary>
        private int[] GetBoxRewards()
        {
            System.Collections.Generic.List<int> list;
            var numberRewards = new System.Collections.Generic.List<int>();
            var boxDatas = GameClient.Client.Ins.Box.BoxRewardDatas;
            var chopRewardBoxDatas = new System.Collections.Generic.List<GameClient.BoxData>();
            for (int i = 0; i < boxDatas.Count; i++)
            {
                if (boxDatas[i].BoxID == item.gameItemInfo.ID)
                {
                    chopRewardBoxDatas.Add(boxDatas[i]);
                }
            }

            for (int i = 0; i < chopRewardBoxDatas.Count; i++)
            {
                list = GameClient.Client.Ins.Reward.GetChopRewards(
                    UnityEngine.Random.Range(chopRewardBoxDatas[i].NumMin, chopRewardBoxDatas[i].NumMax + 1),
                    chopRewardBoxDatas[i].RewardID);
                for (int j = 0; j < list.Count; j++)
                {
                    numberRewards.Add(list[j]);
                }
            }

            var rewardsArray = new int[numberRewards.Count];
            for (var i = 0; i < numberRewards.Count; i++)
            {
                rewardsArray[i] = numberRewards[i];
            }

            return rewardsArray;
        }

        public override void LoadData_New()
        {
            base.LoadData_New();
            // Only a non-null saved array replaces rewards; otherwise the value set by Init stays.
            if (goodsInfo.RewardsArr != null)
            {
                rewards = goodsInfo.RewardsArr;
            }
        }
    }
}
