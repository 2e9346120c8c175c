/*
 * A coin piece on the merge board. Init starts a scale bounce that repeats every second. A click
 * on a Coin-type piece above level 1 collects it, either at once or, when SwitchCollect is on,
 * from the callback of a HUD collect prompt. Collecting advances a world tree task, flies the coin
 * amount to the player, removes the item from its grid and saves. At max level, AfterItemLoadData
 * adds a glow and a looping pulse tween, which collection and OnDisable both tear down.
 */
using System;
using DG.Tweening;
using FX;
using GameClient;
using UI;
using UnityEngine;

namespace Game
{
    public class Coin : BaseGoods
    {
        private Sequence twe;

        public override void Init(Item item)
        {
            base.Init(item);
            var realItemData = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
            // Cancelling first keeps a repeated Init from stacking a second repeating call. The
            // method is found by its string name, so renaming it breaks both lines and OnDisable.
            CancelInvoke("CropOnChangeItemScale");
            InvokeRepeating("CropOnChangeItemScale",0,1f);
        }
        
        // 用到的控制图片在不停变化的代码---开始
        public override void CropOnChangeItemScale()
        {

            // Each call scales the whole object to 1.1 over 1 s and then to 0.9 over 1 s. One call
            // therefore lasts 2 s while Init repeats it every second, so calls overlap.
            transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 1f).OnComplete(() =>
            {
                transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 1f);
            });
        }
        // 用到的控制图片在不停变化的代码---结束


        public override void OnClick()
        {
            base.OnClick();
            if (item.mHUDDisplay != null)
                item.mHUDDisplay.DespawnArrowTips();
            ClickEffect();

            // Only Coin-type pieces above level 1 are collected by a click; a level-1 coin just
            // gets the click effect.
            if (item.gameItemInfo.Type == MergeForestItemType.Coin && item.gameItemInfo.Level != 1)
            {

                // With SwitchCollect on, nothing is collected until the prompt's callback runs,
                // and nothing at all when the item has no HUD display.
                if (Client.Ins.Game.SwitchCollect)
                {
                    if (item.mHUDDisplay != null)
                    {
                        var getItemData = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                        item.mHUDDisplay.InitialCollectCurrencyTips(item.transform, item._spriteRenderer.sortingOrder, ItemType.Gold,
                            getItemData.CoinNum, item._spriteRenderer.GetComponent<SpriteRenderer>().sortingOrder,
                            () =>
                            {
                                Debug.Log("收集金币任务");
                                // Task 3 is advanced by the coin amount from the item's config
                                // data, read before the item is cleared.
                                Client.Ins.WorldTree.TriggerCurrentTask(3, getItemData.CoinNum);

                                if (targetGrid)
                                {
                                    EffectManager3D.Ins.PlayEffect("FX/ClickToCollect",
                                        targetGrid.centerPos, 1f, targetGrid.transform, 2f);
                                }

                                Client.Ins.Player.AddCoinFly(getItemData.CoinNum, item.transform != null,
                                    item.transform, true);
                                // The item is despawned and its grid and own data cleared before
                                // the local save, so the saved board no longer holds this coin.
                                item.DespawnItem();
                                item.ClearGridData();
                                item.ClearSelfData();
                                Client.Ins.SaveLocalGameData(false);
                                // These steps match OnDisable: reset the sprite scale, kill the
                                // pulse without completing it, and remove the max-level glow.
                                item.goSprite.transform.DOScale(Vector3.one, 0.1f);
                                twe?.Kill(false);
                                EffectManager.Ins.DestroyFX_FullLight(item);
                        });
                    }
                }
                else
                {
                    var itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                    Debug.Log("收集金币任务");
                    Client.Ins.WorldTree.TriggerCurrentTask(3, itemData.CoinNum);

                    if (targetGrid)
                    {
                        EffectManager3D.Ins.PlayEffect("FX/ClickToCollect",
                            targetGrid.centerPos, 1f, targetGrid.transform, 2f);
                    }

                    Client.Ins.Player.AddCoinFly(itemData.CoinNum, item.transform != null,
                        item.transform, true);
                    item.DespawnItem();
                    item.ClearGridData();
                    item.ClearSelfData();
                    Client.Ins.SaveLocalGameData(false);
                    item.goSprite.transform.DOScale(Vector3.one, 0.1f);
                    twe?.Kill(false);
                    EffectManager.Ins.DestroyFX_FullLight(item);
                }
            }
        }


        /// <summary>
        /// 重载产生点击效果
        /// </summary>
        public override void ClickEffect()
        {
            // A max-level coin skips the base click effect.
            if (item.gameItemInfo.Level == item.maxLevel)
            {
                return;
            }

            base.ClickEffect();
        }

        /// <summary>
        /// 当金币达到最高等级时显示闪光
        /// </summary>
        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();

            if (item.gameItemInfo.Level == item.maxLevel)
            {
                // Only max-level coins get the glow and the pulse kept in twe. The pulse shrinks
                // to 0.95 from 0 to 0.3 s, grows to 1.05 until 0.9 s, then returns to 1.0 by 1.2
                // s. SetLoops(-1) repeats it until it is killed.
                EffectManager.Ins.ShowFX_FullLight(item, FXType.FullCurrencyLight);
                
                //添加DOTween动画
                twe = DOTween.Sequence().Insert(0, item.goSprite.transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f))
                              .Insert(0.3f, item.goSprite.transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.6f))
                              .Insert(0.9f, item.goSprite.transform.DOScale(new Vector3(1.00f, 1.00f, 1.00f), 0.3f)) 
                              .SetLoops(-1);
            }

        }

        /// <summary>
        /// Undoes what Init and AfterItemLoadData started: sprite scale, pulse sequence, the
        /// repeating scale call and the glow.
        /// </summary>
        protected override void OnDisable()
        {
            //还原缩放
            item.goSprite.transform.DOScale(Vector3.one, 0.1f);
            //销毁DOTween动画
            twe?.Kill(false);
            CancelInvoke("CropOnChangeItemScale");
            EffectManager.Ins.DestroyFX_FullLight(item);
        }
    }
}
