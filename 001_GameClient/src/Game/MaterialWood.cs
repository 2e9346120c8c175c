/*
 * Wood material that a click collects, after clearing the item's arrow tips. With the game's
 * SwitchCollect flag on, a collect-currency tip appears and its callback collects; with it off,
 * collecting is immediate. Collecting plays an effect on the target grid, raises a
 * collect-ingredients task event with the item type, removes the item and its grid data, and adds
 * the data's CoinNum of wood to the player. Items at max level show a full-light effect that
 * collecting destroys.
 */
using System;
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;

namespace Game
{
    public class MaterialWood : BaseGoods
    {
        public override void OnClick()
        {
            base.OnClick();
            ClickEffect();
            if (item.mHUDDisplay != null) item.mHUDDisplay.DespawnArrowTips();
            // With SwitchCollect on and no HUD display, the click collects nothing.
            if (Client.Ins.Game.SwitchCollect)
            {
                if (item.mHUDDisplay != null)
                {
                    // The data found here is captured by the callback; its CoinNum is read only
                    // when the tip fires.
                    MergeForestItemData data = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                    item.mHUDDisplay.InitialCollectCurrencyTips(
                        item.transform, item._spriteRenderer.sortingOrder,
                        ItemType.Wood, data.CoinNum, item._spriteRenderer.sortingOrder,
                        () =>
                        {
                            if (targetGrid)
                                Singleton<EffectManager3D>.Ins.PlayEffect("FX/ClickToCollect",
                                    targetGrid.centerPos, 1, targetGrid.transform, 2);
                            TriggerCollectIngredient();
                            item.DespawnItem();
                            item.ClearGridData();
                            item.ClearSelfData();
                            Client.Ins.Player.AddWood(data.CoinNum, gameObject.transform, true);
                            Singleton<EffectManager>.Ins.DestroyFX_FullLight(item);
                        });
                }
            }
            else
            {
                // Immediate path: the same steps as the tip callback, without waiting for the tip.
                MergeForestItemData data = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                if (targetGrid)
                    Singleton<EffectManager3D>.Ins.PlayEffect("FX/ClickToCollect",
                        targetGrid.centerPos, 1, targetGrid.transform, 2);
                TriggerCollectIngredient();
                item.DespawnItem();
                item.ClearGridData();
                item.ClearSelfData();
                Client.Ins.Player.AddWood(data.CoinNum, gameObject.transform, true);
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
            // Only an item at exactly maxLevel shows the full-light effect; DestroyFX_FullLight on
            // collect clears it.
            if (item.gameItemInfo.Level == item.maxLevel)
            {
                Singleton<EffectManager>.Ins.ShowFX_FullLight(item, FXType.FullCurrencyLight);
            }
        }
    }
}
