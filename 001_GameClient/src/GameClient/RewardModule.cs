/*
 * Loads weighted reward entries from the Rewards table and turns them into item IDs, either as
 * plain filtered lists or as random draws. InitData must run before any lookup, since rewardList
 * is only filled there. Every random draw uses one scheme: pick N numbers in [0, total weight),
 * sort them, then walk the entries adding each weight to a running total and emitting the entry's
 * ID for each queued number the total has reached. Decoration lookups apply the same filtering and
 * scheme to the home config's box decoration rewards and the home level. The remaining module
 * hooks are empty or constant.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Data.Json;

using UnityEngine;
using GameClient;
using Google.Protobuf;

namespace GameClient
{
    public class RewardModule : BaseModule
    {
        /// <summary>
        /// Filled by InitRewardData in table order, which is also the order the weighted walk
        /// visits entries; repeated initialisation appends rather than replaces.
        /// </summary>
        public List<RewardData> rewardList = new List<RewardData>();

        /// <summary>
        /// Paired by index with cropRewardsList; GetCurrentCropUnlock checks them in this order.
        /// </summary>
        private int[] cropList = { 110504, 110404 ,110304,110204,110104,};
        private int[] cropRewardsList = { 110501, 110401, 110301, 110201, 110101, };

        /// <summary>
        /// Loads the Rewards table, then invokes the callback; json is not used.
        /// </summary>
        public void InitData(JsonLiteDB db,JObject json,Action cb)
        {
            InitRewardData(db);
            cb?.Invoke();
        }

        private void InitRewardData(JsonLiteDB db)
        {
            JsonLiteDB.TableReader reader = db["Rewards"].GetReader();
            while (reader.Read())
            {
                RewardData rewardData = new RewardData(reader);
                rewardList.Add(rewardData);
            }
        }

        /// <summary>
        /// Draws rewardNum item IDs from one library. Only entries whose UnLockLevel is at or below
        /// the player's level take part, and if none qualify every library entry is used instead.
        /// Example: weights 30 and 70 give sum 100; sorted draws 10, 50, 95 yield the first ID once
        /// (30 &gt;= 10) and the second twice (100 &gt;= 50, 100 &gt;= 95). IDs repeat and come out
        /// grouped in entry order, not draw order.
        /// </summary>
        public List<int> GetChopRewards(int rewardNum,int libraryID)
        {
            List<RewardData> rewards = rewardList.Where(data => { return data.LibraryID == libraryID; }).ToList();
            // An unknown library only logs; the sum is then 0, no entry is walked and an empty
            // list is returned.
            if (rewards.Count == 0)
            {
                Debug.LogError("该奖励库尚未存在！" + libraryID);
            }

            List<RewardData> unlockList = new List<RewardData>();
            foreach (var item in rewards)
            {
                if (Client.Ins.Experience.NowLevel >= item.UnLockLevel)
                {
                    unlockList.Add(item);
                }
            }

            int sum = 0;
            if (unlockList.Count > 0)
            {
                sum = unlockList.Sum(data => { return data.Probability; });
            }
            else
            {
                sum = rewards.Sum(data => { return data.Probability; });

            }

            List<int> randomValue = new List<int>();
            Queue<int> queue = new Queue<int>();
            // Integer Random.Range excludes its upper bound, so each draw lies in [0, sum);
            // sorting lets one pass over the running total consume draws in order.
            for (int i = 0; i < rewardNum; i++)
            {
                randomValue.Add(UnityEngine.Random.Range(0, sum));
            }
            randomValue.Sort((x, y) => x.CompareTo(y));
            foreach (var item in randomValue)
            {
                queue.Enqueue(item);
            }

            List<int> rewardItems = new List<int>();
            int index = 0;
            if (unlockList.Count > 0)
            {
                foreach (var item in unlockList)
                {
                    index += item.Probability;
                    // A draw equal to the running total goes to the current entry, and one entry
                    // can absorb several draws.
                    while (queue.Count > 0 && index >= queue.Peek())
                    {
                        rewardItems.Add(item.ItemID);
                        queue.Dequeue();
                    }
                }
            }
            else
            {
                foreach (var item in rewards)
                {
                    index += item.Probability;
                    while (queue.Count > 0 && index >= queue.Peek())
                    {
                        rewardItems.Add(item.ItemID);
                        queue.Dequeue();
                    }
                }
            }

            return rewardItems;
        }


        /// <summary>
        /// Lists, with no randomness, the IDs of library entries unlocked at the player's level, in
        /// table order; unlike GetChopRewards there is no fallback, so the result may be empty.
        /// </summary>
        public List<int> GetRewards(int libraryID)
        {
            List<RewardData> rewards = rewardList.Where(data => { return data.LibraryID == libraryID; }).ToList();
            if (rewards.Count == 0)
            {
                Debug.LogError("该奖励库尚未存在！" + libraryID);
            }

            List<int> rewardItems = new List<int>();
            foreach (var item in rewards)
            {
                if (Client.Ins.Experience.NowLevel >= item.UnLockLevel)
                {
                    rewardItems.Add(item.ItemID);
                }
            }

            return rewardItems;
        }

        /// <summary>
        /// Every entry of the library regardless of level, as a new list; empty for an unknown
        /// library.
        /// </summary>
        public List<RewardData> GetRewadsData(int libraryID)
        {
            return rewardList.Where(data => { return data.LibraryID == libraryID; }).ToList();
        }


        /// <summary>
        /// Like GetRewards, but over the home config's box decoration rewards, checked against the
        /// home level and returning each entry's ID.
        /// </summary>
        public List<int> GetDecorateRewards(int libraryID)
        {
            List<BoxDecorateReward> rewards = Client.Ins.Home.Config.BoxDecorateRewards.Where(data => { return data.LibraryID == libraryID; }).ToList();
            if (rewards.Count == 0)
            {
                Debug.LogError("该奖励库尚未存在！" + libraryID);
            }

            List<int> rewardItems = new List<int>();
            foreach (var item in rewards)
            {
                if (Client.Ins.Home.Vo.Level>=item.UnlockLevel)
                {
                    rewardItems.Add(item.ID);
                }
            }

            return rewardItems;
        }

        /// <summary>
        /// Draws rewardNum decoration IDs by the same cumulative-weight walk over entries unlocked
        /// at the home level. On a chance set by CanGetNewDecorate it instead draws from library
        /// entries for which CurrentDecorateIsHave is true, and falls back to the unlocked draw
        /// when there are none.
        /// </summary>
        public List<int> GetBoxDecorateRewards(int rewardNum, int libraryID)
        {
            List<BoxDecorateReward> rewards = Client.Ins.Home.Config.BoxDecorateRewards.Where(data => { return data.LibraryID == libraryID; }).ToList();
            if (rewards.Count == 0)
            {
                Debug.LogError("该奖励库尚未存在！" + libraryID);
            }
            //拿到解锁等级符合的奖励数据列表
            List<BoxDecorateReward> unlockList = new List<BoxDecorateReward>();

            for (int i = 0; i < rewards.Count; i++)
            {
                if (Client.Ins.Home.Vo.Level >= rewards[i].UnlockLevel)
                {
                    unlockList.Add(rewards[i]);
                }
            }

            //再条件过滤之前的权重值的和
            int unlocksum = unlockList.Sum(data => { return data.Probability; });

            List<int> unLockRandomValue = new List<int>(); //对应的随机值列表
            Queue<int> unLockQueue = new Queue<int>();
            for (int i = 0; i < rewardNum; i++)
            {
                unLockRandomValue.Add(UnityEngine.Random.Range(0, unlocksum));
            }
            unLockRandomValue.Sort((x, y) => x.CompareTo(y));
            foreach (var item in unLockRandomValue)
            {
                unLockQueue.Enqueue(item);
            }

            //最终的物品列表
            List<int> boxDecorateReward = new List<int>();
            int unlockindex = 0;

            // Example: CanGetNewDecorate 1 gives 50 > r for r in 0..99, a 50% chance; 6 or more
            // always passes and -4 or less never does.
            var IsCanGetNew = (Client.Ins.Player.CanGetNewDecorate + 4) * 10 > UnityEngine.Random.Range(0, 100);
            Debug.Log(IsCanGetNew);
            if (IsCanGetNew)
            {
                //再过滤没拥有过的
                List<BoxDecorateReward> ishaveList = new List<BoxDecorateReward>();
                // Built from all library entries, so UnlockLevel is not checked on this branch;
                // each entry is re-fetched by ID and skipped if that returns null.
                foreach (var item in rewards)
                {
                    if (Client.Ins.Home.Config.CurrentDecorateIsHave(item.ID))
                    {
                        if (Client.Ins.Home.Config.GetBoxDecorateRewardDataByID(item.ID) != null)
                            ishaveList.Add(Client.Ins.Home.Config.GetBoxDecorateRewardDataByID(item.ID));
                    }
                }

                //再重新计算权重值的和
                int haveSum = ishaveList.Sum(data => { return data.Probability; });

                // These draws are taken even when ishaveList is empty, in which case they go
                // unused and the unlocked queue is walked instead.
                List<int> haveRandomValue = new List<int>();
                Queue<int> haveQueue = new Queue<int>();
                for (int i = 0; i < rewardNum; i++)
                {
                    haveRandomValue.Add(UnityEngine.Random.Range(0, haveSum));
                }
                haveRandomValue.Sort((x, y) => x.CompareTo(y));
                foreach (var item in haveRandomValue)
                {
                    haveQueue.Enqueue(item);
                }

                if (ishaveList.Count > 0)
                {
                    foreach (var item in ishaveList)
                    {
                        unlockindex += item.Probability;
                        while (haveQueue.Count > 0 && unlockindex >= haveQueue.Peek())
                        {
                            boxDecorateReward.Add(item.ID);
                            haveQueue.Dequeue();
                        }
                    }
                }
                else
                {
                    foreach (var item in unlockList)
                    {
                        unlockindex += item.Probability;
                        while (unLockQueue.Count > 0 && unlockindex >= unLockQueue.Peek())
                        {
                            boxDecorateReward.Add(item.ID);
                            unLockQueue.Dequeue();
                        }
                    }
                }
            }
            else
            {
                foreach (var item in unlockList)
                {
                    unlockindex += item.Probability;
                    while (unLockQueue.Count > 0 && unlockindex >= unLockQueue.Peek())
                    {
                        boxDecorateReward.Add(item.ID);
                        unLockQueue.Dequeue();
                    }
                }
            }
            return boxDecorateReward;
        }




        /// <summary>
        /// Returns the cropRewardsList value paired with the first cropList item for which
        /// ItemIsLock is true, scanning in array order; 0 when none is.
        /// </summary>
        public int GetCurrentCropUnlock()
        {
            for (int i = 0; i < cropList.Length; i++)
            {
                if (Client.Ins.SpriteMap.ItemIsLock(cropList[i]))
                {
                    return cropRewardsList[i];
                }

            }
            return 0;
        }






        /// <summary>
        /// The module keeps no state of its own to save or restore, so these hooks do nothing,
        /// ToJsonValue is empty and ToProtobuf returns null.
        /// </summary>
        public void InitJson(JObject json)
        {

        }

        public void InitProtobuf(ByteString msg)
        {
        }

        public void Ready()
        {

        }
        public void Destroy()
        {

        }

        public string ToJsonKey()
        {
            return "Reward";
        }

        public JObject ToJsonValue()
        {
            return new JObject();
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
            
        }
    }
}
