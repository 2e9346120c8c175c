/*
 * Grants world-tree reward items when a build finishes, and reports worker use to the world-tree
 * task. GetWorldTreeRewardWeeder rolls a reward list from the item's build time, places as many
 * rewards on the board as there are empty grids, and sends the rest to the bubble store.
 */
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;
using GameClient;

namespace Game
{
    public class BaseBuild : BaseGoods
    {
        protected void GetWorldTreeRewardWeeder()
        {
            if (!Client.Ins.MergeForest.IsHaveWorldTree || Client.Ins.WorldTree.IsWorldTreeGrowStop())
                return;
            var buildTime = Client.Ins.MergeForest.GetItemDataForStr(item.gameItemInfo.ID).buildTime;

            if (buildTime <= 0)
                return;

            // The reward table is chosen by the item's build time.
            WorldTreeRewardData d = Client.Ins.WorldTree.GetWeederOnBuild(buildTime);

            // Random.Range on ints excludes the upper bound, so the +1 makes NumMax[0] reachable:
            // min 2 and max 4 give 2, 3 or 4 rewards.
            var _rewards = Client.Ins.Reward.GetChopRewards(Random.Range(d.NumMin[0], d.NumMax[0] + 1), d.RewardsID);
            Debug.LogError(_rewards.Count);
            // Counted once before the loop: with 3 empty grids and 5 rewards, rewards 0–2 go on
            // the board and rewards 3–4 become bubble items.
            int maxCount = Singleton<GameManager>.Ins.EmptyGrids.Count;
            for (int i = 0; i < _rewards.Count; i++)
            {
                if (i < maxCount)
                {
                    var data = Client.Ins.MergeForest.GetItemDataFromIdMap(_rewards[i]);
                    Singleton<GameManager>.Ins.CreateNewItem(data.itemType, data.level,
                        Singleton<GameManager>.Ins.GetGridInSameTypeAndLevel(data.itemType, data.level, targetGrid),
                        item.gameObject.transform.position, true, 0f, false);
                }
                else
                {
                    Client.Ins.MergeForest.AddBubbleItem(_rewards[i], 1);
                    Singleton<GameManager>.Ins.RefreshSpawnShopUI();
                }
            }
        }

        protected void AddWorldTreeTaskUseWorker()
        {
            Client.Ins.WorldTree.TriggerCurrentTask(WorldTreeTaskTag.UseWorker, 1);
        }
    }
}
