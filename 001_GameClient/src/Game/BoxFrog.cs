/*
 * Manages a box item on the board whose rewards are rolled once and then kept in its goods info.
 * Init and LoadData_New take stored rewards when there are any; otherwise GetBoxRewards rolls a
 * count for each reward row configured for this box ID and collects that many reward IDs. A click
 * maps the rolled IDs through TokenChangeType and opens BoxRewardDialog with the rolled rewards
 * and the box's full reward pool from GetBoxView. DropByClick then removes the box and spawns each
 * rolled reward on the board.
 */
using System.Collections.Generic;


using GameClient;

using UI;

using UnityEngine;

namespace Game
{
    public class BoxFrog : BaseGoods,IBox
    {
        /// <summary>
        /// Rolled reward item IDs; DropByClick spawns one piece per entry.
        /// </summary>
        private int[] rewards;

        public override void Init(Item item)
        {
            base.Init(item);

            //如果本地数据没有该箱子的奖励
            if (goodsInfo.RewardsArr != null && goodsInfo.RewardsArr.Length > 0)
            {
                // Stored rewards exist, so reuse them and the same box gives the same rewards
                // after a reload.
                rewards = goodsInfo.RewardsArr;
            }
            else
            {
                // Roll now and write the result into goods info as well, so it is saved with the
                // item.
                rewards = goodsInfo.RewardsArr = GetBoxRewards();
            }
        }

        public override void OnClick()
        {
            // A locked item, or one in a locked area, ignores clicks.
            if (goodsInfo.IsLock|| isAreaLock)
            {
                return;
            }

            base.OnClick();
         
            //如果本地数据没有该箱子的奖励
            if(rewards.Length==0)
            {
                // Only this field gets the fresh roll; goods info is not updated here.
                rewards = GetBoxRewards();
            }

            //转换器完成卡ID替换
            for (int i = 0; i < rewards.Length; i++)
            {
                rewards[i] = Client.Ins.MergeForest.TokenChangeType(rewards[i]);
            }

            BoxRewardDialog.Show(GetBoxView(), this, rewards);

        }

        /// <summary>
        /// Builds the preview list: every item in every reward table linked to this box ID, not
        /// just the rolled ones. Normal tokens are mapped through TokenChangeType, as the rolled
        /// rewards are.
        /// </summary>
        private List<MergeForestItemData> GetBoxView()
        {
            List<MergeForestItemData> gifts = new List<MergeForestItemData>();
            var boxDatas = Client.Ins.Box.BoxRewardDatas;
            for (int i = 0; i < boxDatas.Count; i++)
            {
                if (boxDatas[i].BoxID == item.gameItemInfo.ID)
                {
                    for (int j = 0; j < Client.Ins.Reward.GetRewards(boxDatas[i].RewardID).Count; j++)
                    {
                        gifts.Add(Client.Ins.MergeForest.GetItemDataFromIdMap(Client.Ins.Reward.GetRewards(boxDatas[i].RewardID)[j]));
                    }
                }
            }

            for (int i = 0; i < gifts.Count; i++)
            {
                if (gifts[i].itemType == MergeForestItemType.Token_Normal)
                {
                    gifts[i].id = Client.Ins.MergeForest.TokenChangeType(gifts[i].id);
                }
            }

            return gifts;
        }

        public override void DropByClick()
        {
            // With no free grid there is nowhere to place rewards, so the box stays as it is.
            if (GameManager.Ins.EmptyGrids.Count <= 0)
            {
                return;
            }

            //清除格子数据和上级数据
            item.ClearGridData();
            item.ClearSelfData();
            //删除道具
            item.DespawnItem();

            //创建奖励
            foreach (int reward in rewards)
            {
                MergeForestItemData current= Client.Ins.MergeForest.GetItemDataFromIdMap(reward);
                // Each reward is placed on a grid chosen from its type and level relative to
                // targetGrid and starts from the box's position.
                GameManager.Ins.CreateNewItem(current.itemType, current.level, GameManager.Ins.GetGridInSameTypeAndLevel(current.itemType, current.level, targetGrid), item.gameObject.transform.position, isReward: true, isBoxReward: true);
                TaskEvent.EventOnCreatPiece.Trigger(reward);
            }
        }

        //根据奖励表，随机产出的奖励
        private int[] GetBoxRewards()
        {
            List<int> halfRewards;

            int[] arr;

            List<int> returnVal =new List<int>();
            // One box ID can match several rows, and each row adds its own batch of rewards.
            List<BoxData> boxRewards = Client.Ins.Box.BoxRewardDatas;

            List<BoxData> HaveOutputRewards = new List<BoxData>();

            for (int i = 0; i < boxRewards.Count; i++)
            {
                if (boxRewards[i].BoxID == item.gameItemInfo.ID)
                {
                    HaveOutputRewards.Add(boxRewards[i]);
                }
            }

            for (int i = 0; i < HaveOutputRewards.Count; i++)
            {
                // Random.Range with ints excludes its upper bound, so the +1 makes NumMax
                // reachable: NumMin 1 and NumMax 3 gives a count of 1, 2 or 3.
                halfRewards = Client.Ins.Reward.GetChopRewards(Random.Range(HaveOutputRewards[i].NumMin, HaveOutputRewards[i].NumMax+1), HaveOutputRewards[i].RewardID);

                for (int j = 0; j < halfRewards.Count; j++)
                {
                    returnVal.Add(halfRewards[j]);
                }
            }

            // If no row matches this box, the result is an empty array.
            arr = new int[returnVal.Count];

            for (int i = 0; i < returnVal.Count; i++)
            {
                arr[i] = returnVal[i];
            }

            return arr;
        }

        public override void LoadData_New()
        {
            base.LoadData_New();

            // Saved rewards replace the current field only when they exist.
            if(goodsInfo.RewardsArr!=null)
            rewards = goodsInfo.RewardsArr;
        }
    }
}
