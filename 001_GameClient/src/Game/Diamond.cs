/*
 * A diamond piece on the merge board. It has the same once-per-second scale bounce as the coin. A
 * click on a Diamond-type piece above level 1 collects it, directly or, with SwitchCollect on,
 * through the HUD collect prompt's callback. Collecting flies the configured amount to the player
 * as diamonds, clears the item from its grid and saves. At max level it shows a glow and a looping
 * pulse tween that collection and OnDisable remove.
 */
using System;
using DG.Tweening;
using FX;
using GameClient;
using UI;
using UnityEngine;

namespace Game
{
    public class Diamond : BaseGoods
    {
        private Sequence twe;

        public override void Init(Item item)
        {
            base.Init(item);
            var realItemData = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
            // Cancelling first prevents a second repeating call when Init runs again. The string
            // must match the method name here and in OnDisable.
            CancelInvoke("CropOnChangeItemScale");
            InvokeRepeating("CropOnChangeItemScale",0,1f);
        }
        
        // 用到的控制图片在不停变化的代码---开始
        public override void CropOnChangeItemScale()
        {

            // One call lasts 2 s (1 s up to 1.1, 1 s down to 0.9) but repeats every second, so
            // consecutive calls overlap.
            transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 1f).OnComplete(() =>
            {
                transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 1f);
            });
        }
        // 用到的控制图片在不停变化的代码---结束


        public override void OnClick()
        {
            base.OnClick();
            ClickEffect();

            // Level-1 diamonds and pieces of other types only get the click effect.
            if (item.gameItemInfo.Type == MergeForestItemType.Diamond && item.gameItemInfo.Level != 1)
            {
                // When SwitchCollect is on and the item has no HUD display, nothing is collected.
                if (Client.Ins.Game.SwitchCollect)
                {
                    if (item.mHUDDisplay != null)
                    {
                        var getItemData = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                        item.mHUDDisplay.InitialCollectCurrencyTips(item.transform, item._spriteRenderer.sortingOrder, ItemType.Diamond,
                            getItemData.CoinNum, item._spriteRenderer.GetComponent<SpriteRenderer>().sortingOrder,
                            () =>
                            {
                                if (targetGrid)
                                {
                                    EffectManager3D.Ins.PlayEffect("FX/ClickToCollect",
                                        targetGrid.centerPos, 1f, targetGrid.transform, 2f);
                                }

                                // The diamond amount comes from the CoinNum field of the item's
                                // config data.
                                Client.Ins.Player.AddDiamondFly(getItemData.CoinNum, item.transform != null,
                                    item.transform, true);
                                // Removal and data clearing come before SaveLocalGameData so the
                                // save no longer contains this piece.
                                item.DespawnItem();
                                item.ClearGridData();
                                item.ClearSelfData();
                                Client.Ins.SaveLocalGameData(false);
                                // Mirrors OnDisable so a collected max-level piece leaves no scale
                                // change, running pulse or glow behind.
                                item.goSprite.transform.DOScale(Vector3.one, 0.1f);
                                twe?.Kill(false);
                                EffectManager.Ins.DestroyFX_FullLight(item);
                        });
                    }
                }
                else
                {
                    var itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                    if (targetGrid)
                    {
                        EffectManager3D.Ins.PlayEffect("FX/ClickToCollect",
                            targetGrid.centerPos, 1f, targetGrid.transform, 2f);
                    }

                    Client.Ins.Player.AddDiamondFly(itemData.CoinNum, item.transform != null,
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
            // Max-level diamonds get no base click effect.
            if (item.gameItemInfo.Level == item.maxLevel)
            {
                return;
            }

            base.ClickEffect();
        }

        /// <summary>
        /// 当钻石达到最高等级时显示闪光
        /// </summary>
        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();

            if (item.gameItemInfo.Level == item.maxLevel)
            {
                // Max-level glow plus an endless pulse stored in twe: down to 0.95 from 0 to 0.3
                // s, up to 1.05 until 0.9 s, back to 1.0 by 1.2 s.
                EffectManager.Ins.ShowFX_FullLight(item, FXType.FullCurrencyLight);
                
                //添加DOTween动画
                twe = DOTween.Sequence().Insert(0, item.goSprite.transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f))
                              .Insert(0.3f, item.goSprite.transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.6f))
                              .Insert(0.9f, item.goSprite.transform.DOScale(new Vector3(1.00f, 1.00f, 1.00f), 0.3f)) 
                              .SetLoops(-1);
            }

        }
        
        /// <summary>
        /// Tears down everything Init and AfterItemLoadData started, including the repeating scale
        /// call.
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
