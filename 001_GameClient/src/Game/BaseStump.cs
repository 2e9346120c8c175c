/*
 * Obstacle goods whose destruction costs usePhysical; the class can append world tree nutrient
 * rewards to the goods' reward batch and reports each felling to the world tree tasks.
 */
using System.Collections.Generic;
using System.Linq;
using XPlugin.Data.Json;
using GameClient;
using System;
using UI;
using UnityEngine;

namespace Game
{
    public class BaseStump : BaseGoods,IObstacle
    {
        public int usePhysical; //摧毁单个植物体力耗费

        protected void GetWorldTreeReward()
        {
            // Nothing is added when the cost is zero or less. Otherwise, while the world tree
            // exists and is still growing, nutrient reward ids are rolled from the first count
            // range and appended after the existing RewardsArr.
            if (this.usePhysical <= 0) return;
            //世界树成长系数
            if (!GameClient.Client.Ins.WorldTree.IsWorldTreeGrowStop() && GameClient.Client.Ins.MergeForest.IsHaveWorldTree)
            {
                var data = GameClient.Client.Ins.WorldTree.GetNutrientsOnCut(this.usePhysical);
                List<int> rewardIds = GameClient.Client.Ins.Reward.GetChopRewards(UnityEngine.Random.Range(data.NumMin[0], data.NumMax[0] + 1), data.RewardsID);
                this.goodsInfo.RewardsArr = this.goodsInfo.RewardsArr.Concat(rewardIds).ToArray();
            }
        }

        protected void AddWorldTreeTaskProgress() {
            Debug.Log("触发世界树砍伐任务");
            // Each call counts one toward both the NumOfFell task and the Cut world tree task.
            GameClient.Client.Ins.WorldTree.TriggerCurrentTask((int)WorldTreeTaskType.NumOfFell, 1);
            GameClient.Client.Ins.WorldTree.TriggerCurrentTask((int)WorldTreeTaskType.Cut, 1);
        }
    }
}
