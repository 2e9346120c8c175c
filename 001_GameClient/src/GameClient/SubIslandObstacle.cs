/*
 * Handles timer-driven auto production for one sub-island obstacle, and parses bonfire level data
 * from a table row. AutoProduce restores an end time from JSON or protobuf: a positive time
 * already past completes at once, a future time schedules a timer, and 0 starts a fresh cycle of
 * info.Data.AutoProduceInterval. Completion sets produceDone, runs the callback and triggers
 * OnAutoProduceDone with the obstacle ID. The next cycle begins only when StartNewProduce is
 * called. BonfireData holds one level's product lists for each map and its upgrade cost.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using Random = System.Random;

namespace GameClient
{
    public class AutoProduce
    {
        private long endTime;
        public bool produceDone;
        private Action onProduceDone;
        public ObstacleInfo info;

        public AutoProduce(ObstacleInfo _info, JObject json, Action doneCb)
        {
            endTime = json["endTime"].OptLong();
            onProduceDone = doneCb;
            info = _info;
            StartProduce();
        }
        
        public AutoProduce(ObstacleInfo _info, Auth.PbSubIslandAutoProduce pb, Action doneCb)
        {
            endTime = pb.EndTime;
            onProduceDone = doneCb;
            info = _info;
            StartProduce();
        }

        private void StartProduce()
        {
            // An end time of 0 or below means no saved cycle, so a new one starts from now.
            if (endTime > 0)
            {
                if (endTime <= UI.TimeUtil.Timestamp)
                {
                    ProduceDone();
                }
                else
                {
                    Singleton<Utility>.Ins.AddTimer(endTime, ProduceDone);
                }
            }
            else
            {
                StartNewProduce();
            }
        }

        private void ProduceDone()
        {
            produceDone = true;
            onProduceDone?.Invoke();
            SubIslandModule.OnAutoProduceDone.Trigger(info.ID);
        }

        /// <summary>
        /// The pending timer is removed first so ProduceDone does not run a second time later;
        /// endTime becomes now, so GetEndTime reports when production was forced to finish.
        /// </summary>
        public void ForceProduceDone()
        {
            Singleton<Utility>.Ins.RemoveTimer(endTime, ProduceDone);
            this.endTime = UI.TimeUtil.Timestamp;
            ProduceDone();
        }

        /// <summary>
        /// Clears the done flag, schedules completion one interval from now, and marks the
        /// sub-island for local save and upload.
        /// </summary>
        public void StartNewProduce()
        {
            produceDone = false;
            endTime = UI.TimeUtil.Timestamp + info.Data.AutoProduceInterval;
            Singleton<Utility>.Ins.AddTimer(endTime, ProduceDone);
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
        }
        
        public long GetEndTime() {
            return endTime;
        }

        /// <summary>
        /// Cancels only the timer registered for the current endTime.
        /// </summary>
        public void Clear()
        {
            Singleton<Utility>.Ins.RemoveTimer(endTime, ProduceDone);
        }
    }

    public class BonfireData
    {
        public int level;
        public int dataId;
        /// <summary>
        /// Keyed by map number 1 to 3; each key is always present, possibly with an empty list.
        /// </summary>
        public Dictionary<int, List<SubItemData>> products = new Dictionary<int, List<SubItemData>>();
        public List<SubItemAmount> upgradeCostList = new List<SubItemAmount>();

        public BonfireData(JsonLiteDB.TableReader reader)
        {
            level = reader["Level"].AsInt();
            dataId = Util.GALTAVIOUtil.GetTokenOptIntValue(reader["DataId"]);
            SetProduct(reader);
            SetUpGradeCost(reader);
        }

        /// <summary>
        /// Reads Map1_Produce to Map3_Produce as "|"-separated item ids; an id whose SubItem lookup
        /// returns null is skipped, and a non-numeric id makes int.Parse throw.
        /// </summary>
        private void SetProduct(JsonLiteDB.TableReader reader)
        {
            const int mapCount = 3;
            for (var i = 1; i < mapCount + 1; i++)
            {
                var key = "Map" + i + "_Produce";
                var productStr = reader[key].OptString();
                var itemList = new List<SubItemData>();
                if (!string.IsNullOrEmpty(productStr))
                {
                    var tmp = productStr.Split("|");
                    foreach (var item in tmp)
                    {
                        var itemData = Client.Ins.SubItem[int.Parse(item)];
                        if (itemData != null) itemList.Add(itemData);
                    }
                }

                products.Add(i, itemList);
            }
        }

        /// <summary>
        /// UpCost is "id,amount|id,amount", so "101,5|102,2" gives two SubItemAmount entries; an
        /// empty value leaves the list empty.
        /// </summary>
        void SetUpGradeCost(JsonLiteDB.TableReader reader)
        {
            var cost = reader["UpCost"].OptString();

            if (!string.IsNullOrEmpty(cost))
            {
                var tmp = cost.Split("|");
                foreach (var item in tmp)
                {
                    var itemStrArray = item.Split(",");
                    var subItemAmount = new SubItemAmount(int.Parse(itemStrArray[0]), int.Parse(itemStrArray[1]));
                    upgradeCostList.Add(subItemAmount);
                }
            }
        }
    }
}
