/*
 * Stone material that a click collects, after clearing the item's arrow tips. When the game's
 * SwitchCollect flag is on, a collect-currency tip is shown and its callback does the collecting;
 * otherwise collecting happens at once. Collecting plays an effect on the target grid and raises a
 * collect-ingredients task event with the item type. It then removes the item and its grid data
 * and adds the item data's CoinNum of stone to the player. Max-level items show a full-light
 * effect, which collecting destroys.
 */
using System;
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;

namespace Game
{
    public class MaterialStone : BaseGoods
    {
        public override void OnClick()
        {
            base.OnClick();
            ClickEffect();
            if (item.mHUDDisplay != null)
                item.mHUDDisplay.DespawnArrowTips();
            // With SwitchCollect on but no HUD display, nothing is collected and the item stays on
            // the board.
            if (Client.Ins.Game.SwitchCollect)
            {
                if (item.mHUDDisplay != null)
                {
                    // Data is looked up here and captured by the callback, which reads its CoinNum
                    // only when the tip fires.
                    MergeForestItemData data = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                    item.mHUDDisplay.InitialCollectCurrencyTips(
                        item.transform, item._spriteRenderer.sortingOrder,
                        ItemType.Stone, data.CoinNum, item._spriteRenderer.sortingOrder,
                        () =>
                        {
                            if (targetGrid)
                                Singleton<EffectManager3D>.Ins.PlayEffect("FX/ClickToCollect",
                                    targetGrid.centerPos, 1, targetGrid.transform, 2);
                            TriggerCollectIngredient();
                            item.DespawnItem();
                            item.ClearGridData();
                            item.ClearSelfData();
                            Client.Ins.Player.AddStone(data.CoinNum, gameObject.transform, true);
                            Singleton<EffectManager>.Ins.DestroyFX_FullLight(item);
                        });
                }
            }
            else
            {
                // Same steps as the tip callback, run at once.
                MergeForestItemData data = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                if (targetGrid)
                    Singleton<EffectManager3D>.Ins.PlayEffect("FX/ClickToCollect",
                        targetGrid.centerPos, 1, targetGrid.transform, 2);
                TriggerCollectIngredient();
                item.DespawnItem();
                item.ClearGridData();
                item.ClearSelfData();
                Client.Ins.Player.AddStone(data.CoinNum, gameObject.transform, true);
                Singleton<EffectManager>.Ins.DestroyFX_FullLight(item);
            }
        }

        private void TriggerCollectIngredient()
        {
            Debug.Log(((int)item.gameItemInfo.Type).ToString() + "   type===" );
            TaskEvent.EventOnCollectIngredients.Trigger((int)item.gameItemInfo.Type);
       
        }

        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
            // Only an item at exactly maxLevel gets the full-light effect; DestroyFX_FullLight on
            // collect removes it.
            if (item.gameItemInfo.Level == item.maxLevel)
            {
                Singleton<EffectManager>.Ins.ShowFX_FullLight(item, FXType.FullCurrencyLight);
            }
        }
    }
}
