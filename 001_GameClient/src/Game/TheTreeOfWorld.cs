/*
 * Drives the world tree item on the merge board. It keeps a ring of grass slots filling on a
 * timer, hands out collection rewards when clicked, and replaces itself when the game module
 * raises upgrade or settle events. AfterItemLoadData subscribes to three module events and
 * restores saved grass; OnDisable and the replacement paths unsubscribe again. Grass growth is
 * gated by the shared CanCreateGrass flag on Client.Ins.WorldTree, which StartGrowGrass sets and
 * Update clears once every slot under the Item22 Grass transform is active. The active-slot count
 * is mirrored in goodsInfo.GrassNum and the timer progress in goodsInfo.GrassTime.
 */
using System;
using DG.Tweening;
using UnityEngine;
using FX;
using GameClient;
using UI;

namespace Game
{
    public class TheTreeOfWorld : BaseGoods
    {
        public override void Init(Item item)
        {
            base.Init(item);
        }
        
        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
            // These handlers are removed again in OnDisable and in the replacement paths. A merge
            // event restarts grass growth, the settle event turns the tree withered, and the
            // upgrade event respawns it at the new level.
            GameClient.MergeForestGameModule.EventOnMergeWorldTree?.Register(EventOnCreateGrass);
            GameClient.MergeForestGameModule.EventOnWorldTreeSettle?.Register(EventOnTransferWithered);
            GameClient.MergeForestGameModule.EventOnUpgradeWorldTree?.Register(EventUpgradeWorldTree);
            // 最高级不是可采集状态时 立刻变成成熟世界树
            if (item.gameItemInfo.Level == item.maxLevel)
            {
                // A max-level tree that is not collectable shows the WorldTree6 sprite instead of
                // its usual one.
                if (!item.goods.goodsInfo.CanCollection)
                {
                    item._spriteRenderer.sprite = Utility.Ins.GetSpriteByName("WorldTree6");
                }
            }
            // The shared flag is synced from this item's saved state, so code reading
            // Client.Ins.WorldTree sees the loaded value.
            Client.Ins.WorldTree.WorldTreeCanCollect = item.goods.goodsInfo.CanCollection;
            // The grow timer restarts at zero on load. GrassNum restores the visible grass count,
            // and growth then resumes if any slot is still empty.
            totalTimer = 0;
            ShowGrass(item.goods.goodsInfo.GrassNum);
            StartGrowGrass();
            switch (item.gameItemInfo.ID)
            {
                case (int)theTreeOfWorld.WildTreeOfWorld:
                case (int)theTreeOfWorld.WoodyTreeOfWorld:
                case (int)theTreeOfWorld.ThickTreeOfWorld:
                case (int)theTreeOfWorld.LuxuriantTreeOfWorld:
                    // A single pulse for these four tree IDs only: the sprite scales to 1.05 over
                    // 0.3 s, then back to 1 over the next 0.3 s.
                    DOTween.Sequence().Insert(0f, item.goSprite.transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.3f)).Insert(0.3f, item.goSprite.transform.DOScale(new Vector3(1, 1, 1), 0.3f));
                    break;
            }
        }

        private void EventOnTransferWithered(GameClient.ClientEvent clientEvent, object[] args)
        {
            TransferWitheredWorldTree();
        }

        private void TransferWitheredWorldTree()
        {
            // Grid and level are read before the item's data is cleared, because the withered
            // replacement is spawned on the same grid at the same level.
            GridItem gridItem = item.gameItemInfo.CurrentGridItem;
            int level = item.gameItemInfo.Level;
            GameClient.MergeForestGameModule.EventOnWorldTreeSettle?.Remove(EventOnTransferWithered);
            GameClient.MergeForestGameModule.EventOnMergeWorldTree?.Remove(EventOnCreateGrass);
            GameClient.MergeForestGameModule.EventOnUpgradeWorldTree?.Remove(EventUpgradeWorldTree);
            // Grass is removed and the shared grow flag is cleared, so the withered tree does not
            // keep growing grass.
            DestroyAllGrass();
            Client.Ins.WorldTree.SetCanCreateGrass(false);
            item.DespawnItem();
            item.ClearGridData();
            item.ClearSelfData();
            Singleton<GameManager>.Ins.SpawnItem22GoodsForSundries(GameClient.MergeForestItemType.WorldTreeWither, level, gridItem);
            // The describe dialog with index 2 is queued rather than shown at once.
            Client.Ins.DialogQueue.Enqueue(() => { TheTreeDescribeDialog.Show(2); }, DialogType.Second, "枯萎世界树", false);
        }

        private void EventUpgradeWorldTree(GameClient.ClientEvent clientEvent, object[] arguments)
        {
            UpgradeWorldTree();
        }
        
        private void UpgradeWorldTree()
        {
            Debug.LogError("升级世界树！！！！");
            GridItem gridItem = item.gameItemInfo.CurrentGridItem;
            // The target level comes from the shared tree level, clamped to maxLevel. For example,
            // CurTreeLevel 7 with maxLevel 5 spawns a level-5 tree.
            int level = Client.Ins.WorldTree.CurTreeLevel;
            if (level > item.maxLevel)
            {
                level = item.maxLevel;
            }
            // Unlike the withered path, grass and the shared grow flag are left as they are.
            item.DespawnItem();
            item.ClearGridData();
            item.ClearSelfData();
            Singleton<GameManager>.Ins.SpawnItem22GoodsForSundries(GameClient.MergeForestItemType.WorldTree, level, gridItem);
            GameClient.MergeForestGameModule.EventOnUpgradeWorldTree?.Remove(EventUpgradeWorldTree);
        }
        
        public override void OnClick()
        {
            int level = item.gameItemInfo.Level;
            // If the shared level has moved past this item, a click upgrades instead of
            // collecting. With level 3, CurTreeLevel 4 and maxLevel 5, min gives 4, which is not
            // 3, so the tree is replaced.
            if (Mathf.Min(Client.Ins.WorldTree.CurTreeLevel, item.maxLevel) != level)
            {
                UpgradeWorldTree();
                return;
            }
            base.OnClick();
            if (item.goods.goodsInfo.CanCollection)
            {
                // Random.Range on ints excludes the upper bound, so the +1 makes NumMax inclusive.
                // Only the first WorldTreeCollect entry and its first min and max are used.
                int rewardNum = UnityEngine.Random.Range(Client.Ins.WorldTree.WorldTreeCollect[0].NumMin[0], Client.Ins.WorldTree.WorldTreeCollect[0].NumMax[0] + 1);
                goodsInfo.RewardsArr = Client.Ins.Reward.GetChopRewards(rewardNum, Client.Ins.WorldTree.WorldTreeCollect[0].RewardsID).ToArray();
                GetRewards(goodsInfo.RewardsArr, ref rewardNum);
                // Collection ends after one click, however many rewards fit on the board, and the
                // sprite switches to the WorldTree6 look.
                SetCanCollection(false);
                item._spriteRenderer.sprite = Utility.Ins.GetSpriteByName("WorldTree6");
            }
            else
            {
                // When the tree is not collectable, the tree's level tips are shown instead.
                item.mHUDDisplay.InitialWorldTreeTips(item.transform, item._spriteRenderer.sortingOrder, item.gameItemInfo.Level, item.maxLevel);
            }
        }

        public override void SetCanCollection(bool iscanCollection)
        {
            // Only the true case changes the sprite, back to the one for the item's ID. Callers
            // that pass false choose the sprite themselves, as OnClick does.
            item.goods.goodsInfo.CanCollection = iscanCollection;
            if (iscanCollection)
            {
                item._spriteRenderer.sprite = Utility.Ins.GetSpriteByID(item.gameItemInfo.ID);
            }
            Client.Ins.WorldTree.WorldTreeCanCollect = iscanCollection;
        }

        protected void GetRewards(int[] rewardsArr, ref int rewardNum)
        {
            // Spawns as many rewards as there are empty grids, reading rewardsArr from
            // goodsInfo.RewardIndex onward. On return, rewardNum holds the count that did not fit.
            int emptyGrid = GameManager.Ins.EmptyGrids.Count;
            if (emptyGrid <= 0)
            {
                if (item.mHUDDisplay.rewardTips != null)
                {
                    item.mHUDDisplay.rewardTips.SetTipColor(true);
                }
                // With no empty grid, only the tip is shown; nothing is spawned or consumed.
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
            }
            else if (emptyGrid < rewardNum)
            {
                if (item.mHUDDisplay.rewardTips != null)
                {
                    item.mHUDDisplay.rewardTips.SetTipColor(true);
                }
                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"), false);
                // Partial fit: with rewardNum 5 and 3 empty grids, three items spawn, RewardIndex
                // advances by 3 and rewardNum ends at 2. The experience event is not triggered in
                // this branch.
                for (int i = 0; i < emptyGrid; i++)
                {
                    int itemId = rewardsArr[goodsInfo.RewardIndex];
                    GameClient.MergeForestItemData itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(itemId);
                    GameManager.Ins.CreateNewItem(itemData.itemType, itemData.level,
                        GameManager.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, targetGrid),
                        item.gameObject.transform.position);
                    // Each spawned reward is zeroed in the array and the index advanced, so it is
                    // not handed out twice.
                    rewardsArr[goodsInfo.RewardIndex] = 0;
                    goodsInfo.RewardIndex++;
                    rewardNum -= 1;
                }
            }
            else
            {
                // Reached whenever every reward fits: all are spawned and rewardNum drops to 0.
                if (emptyGrid >= rewardNum)
                {
                    ExperienceModule.ExpChangeEvent?.Trigger();
                    for (int i = 0; i < rewardNum; i++)
                    {
                        int itemId = rewardsArr[goodsInfo.RewardIndex];
                        GameClient.MergeForestItemData itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(itemId);
                        GameManager.Ins.CreateNewItem(itemData.itemType, itemData.level,
                            GameManager.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, targetGrid),
                            item.gameObject.transform.position);
                        rewardsArr[goodsInfo.RewardIndex] = 0;
                        goodsInfo.RewardIndex++;
                    }
                    rewardNum = 0;
                }
            }
        }

        protected override void OnDisable()
        {
            // Unsubscribes all three handlers, so a disabled tree no longer reacts to module
            // events.
            GameClient.MergeForestGameModule.EventOnWorldTreeSettle?.Remove(EventOnTransferWithered);
            GameClient.MergeForestGameModule.EventOnMergeWorldTree?.Remove(EventOnCreateGrass);
            GameClient.MergeForestGameModule.EventOnUpgradeWorldTree?.Remove(EventUpgradeWorldTree);
        }
        
        private void EventOnCreateGrass(GameClient.ClientEvent clientEvent, object[] args)
        {
            StartGrowGrass();
        }
        
        //显示图层
        public void SetGrassOrder()
        {
            // Grass sprites are children of the Item22 Grass transform. Each active one is drawn
            // one sorting order above the tree sprite.
            if (item is Item22 item22)
            {
                for (int i = 0; i < item22.Grass.transform.childCount; i++)
                {
                    if (item22.Grass.transform.GetChild(i).gameObject.activeSelf)
                        item22.Grass.transform.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = item22.goSprite.GetComponent<SpriteRenderer>().sortingOrder + 1;
                }
            }
        }

        //世界树生成杂草时间走
        public void StartGrowGrass()
        {
            // The shared flag is set only when a slot is free and the forest reports a world tree;
            // this method never clears it.
            if (IsAllActive())
                return;
            if (!Client.Ins.MergeForest.IsHaveWorldTree)
                return;
            Client.Ins.WorldTree.SetCanCreateGrass(true);
        }

        //世界树周围杂草是否是满的
        private bool IsAllActive()
        {
            // A non-Item22 item has no slots and counts as full, so grass never grows for it.
            if (item is Item22 item22)
            {
                for (int i = 0; i < item22.Grass.transform.childCount; i++)
                {
                    if (!item22.Grass.transform.GetChild(i).gameObject.activeSelf)
                        return false;
                }
                return true;
            }
            return true;
        }
        
        //世界树周围杂草是否存在
        public bool IsHadGrass()
        {
            if (item is Item22 item22)
            {
                for (int i = 0; i < item22.Grass.transform.childCount; i++)
                {
                    if (item22.Grass.transform.GetChild(i).gameObject.activeSelf)
                        return true;
                }
                return false;
            }
            return false;
        }
        
        //初始化杂草数量
        private void ShowGrass(int count)
        {
            // Activates up to count inactive slots in child order without touching GrassNum, since
            // the count being restored already comes from it. Counts above the slot total are
            // ignored.
            int num = count;
            if (item is Item22 item22)
            {
                for (int i = 0; i < item22.Grass.transform.childCount; i++)
                {
                    if (!item22.Grass.transform.GetChild(i).gameObject.activeSelf && num > 0)
                    {
                        item22.Grass.transform.GetChild(i).gameObject.SetActive(true);
                        SetGrassOrder();
                        num--;
                    }
                }
            }
        }

        //生成一个杂草
        private void ShowOneGrass()
        {
            if (item is Item22 item22)
            {
                for (int i = 0; i < item22.Grass.transform.childCount; i++)
                {
                    // Fills the first empty slot and increments GrassNum; does nothing when all
                    // slots are active.
                    if (!item22.Grass.transform.GetChild(i).gameObject.activeSelf)
                    {
                        item22.Grass.transform.GetChild(i).gameObject.SetActive(true);
                        SetGrassOrder();
                        item.goods.goodsInfo.GrassNum++;
                        break;
                    }
                }
            }
        }

        //除掉一个杂草
        public void DestoryOneGrass()
        {
            if (item is Item22 item22)
            {
                for (int i = 0; i < item22.Grass.transform.childCount; i++)
                {
                    // Clears the first active slot in child order and decrements GrassNum.
                    if (item22.Grass.transform.GetChild(i).gameObject.activeSelf)
                    {
                        item22.Grass.transform.GetChild(i).gameObject.SetActive(false);
                        item.goods.goodsInfo.GrassNum--;
                        break;
                    }
                }
            }
        }
        
        //除掉所有杂草
        public void DestroyAllGrass()
        {
            if (item is Item22 item22)
            {
                for (int i = 0; i < item22.Grass.transform.childCount; i++)
                {
                    if (item22.Grass.transform.GetChild(i).gameObject.activeSelf)
                    {
                        item22.Grass.transform.GetChild(i).gameObject.SetActive(false);
                        // GrassNum drops once per active slot, so it reaches zero only if it
                        // matched the visible count.
                        item.goods.goodsInfo.GrassNum--;
                    }
                }
            }
        }

        /// <summary>
        /// Seconds accumulated toward the next grass spawn while the shared flag is on.
        /// </summary>
        private float totalTimer;

        private void Update()
        {
            if (Client.Ins.WorldTree.CanCreateGrass)
            {
                totalTimer += Time.deltaTime;
                // With CreateGrassTime 10 and three empty slots, one grass appears about every 10
                // s, and the flag turns off after the third.
                if (totalTimer >= Client.Ins.WorldTree.CreateGrassTime)
                {
                    totalTimer = 0;
                    ShowOneGrass();
                    Client.Ins.WorldTree.SetCanCreateGrass(!IsAllActive());
                    if (!Client.Ins.WorldTree.CanCreateGrass)
                    {
                        totalTimer = 0;
                    }
                }
                // Progress is written to GrassTime every frame while growth runs.
                item.goods.goodsInfo.GrassTime = totalTimer;
            }
        }

        public override void LoadData_New()
        {
            base.LoadData_New();
        }
    }
}
