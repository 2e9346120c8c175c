/*
 * Collectable tomato fruit that pulses and glows from Init onward. Clicking an unlocked tomato
 * plays the collect effect, clears the item from its grid and data, and despawns it. It then adds
 * one tomato to the player and fires ingredient-collection task events.
 */
using DG.Tweening;
using FX;
using GameClient;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class FruitTomato : BaseGoods, IFruit
    {
        public override void Init(Item item)
        {
            base.Init(item);
            InvokeRepeating("CropOnChangeItemScale", 0, 2f);
            CropGlowItem();
        }
        public override void CropOnChangeItemScale()
        {
            // The sprite scales up to 1.1 over one second, then down to 0.9 over one second,
            // matching the two-second repeat interval.
            item._spriteRenderer.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 1f).OnComplete(() =>
            {
                item._spriteRenderer.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 1f);
            });
        }
        public override void OnClick()
        {

            // A locked tomato returns before base.OnClick, so nothing is collected.
            if (goodsInfo.IsLock)
            {
                return;
            }
            base.OnClick();

            RecoveryItemMaterial();
            ClickEffect();
            CancelInvoke("CropOnChangeItemScale");
            if (item.gameItemInfo.CurrentGridItem != null) Singleton<EffectManager3D>.Ins.PlayEffect("FX/ClickToCollect", item.gameItemInfo.CurrentGridItem.centerPos, 1f, item.gameItemInfo.CurrentGridItem.transform);
            item.DespawnItem();
            item.ClearGridData();
            item.ClearSelfData();

            Client.Ins.Player.AddTomato(1, item.transform);

            // Each doing CollectIngredients task is triggered with its own ID, then the item ID is
            // triggered once more.
            List<int> taskIDs = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.CollectIngredients);
            for (int i = 0; i < taskIDs.Count; i++)
            {
                TaskEvent.EventOnCollectIngredients.Trigger(taskIDs[i]);
            }
            TaskEvent.EventOnCollectIngredients.Trigger(item.gameItemInfo.ID);
            Client.Ins.WorldTree.TriggerCurrentTask(8,1);
            GatherAllFruit();
        }

        public override void ClickEffect()
        {
            base.ClickEffect();
        }
    }
}
