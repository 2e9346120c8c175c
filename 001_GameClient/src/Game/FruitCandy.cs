/*
 * Collectable candy fruit. One second after its data loads, it starts a pulsing scale and glow,
 * but only if its grid is not blocked. Clicking an unlocked candy plays the collect effect,
 * removes the item and adds one candy to the player. It also fires ingredient-collection task
 * events and, during guide step 0, removes the arrow tip and reports the fruit to that guide.
 */
using Coffee.UIExtensions;
using DG.Tweening;
using FX;
using GameClient;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class FruitCandy : BaseGoods, IFruit
    {
        public override void Init(Item item)
        {
            base.Init(item);
        }

        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
            // The grid block check runs when DelayAni fires one second later, not at load time.
            Invoke("DelayAni", 1f);
        }

        void DelayAni()
        {
            // The null checks cover an item whose data or grid is gone by the time the delayed
            // call runs.
            if (item.gameItemInfo != null && item.gameItemInfo.CurrentGridItem != null && !item.gameItemInfo.CurrentGridItem._IsBlock)
            {
                InvokeRepeating("CropOnChangeItemScale", 0, 2f);
                CropGlowItem();
            }
        }


        public override void CropOnChangeItemScale()
        {
            // The sprite grows to 1.1 over one second, then shrinks to 0.9 over one second, so
            // each pulse fills the two-second repeat interval.
            item._spriteRenderer.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 1f).OnComplete(()=>
            {
                item._spriteRenderer.transform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 1f);
            });
        }

        public override void OnClick()
        {
            if (goodsInfo.IsLock)
            {
                return;
            }
            base.OnClick();
            ClickEffect();
            CancelInvoke("CropOnChangeItemScale");
            
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                item.mHUDDisplay.DespawnArrowTips();
                Client.Ins.Guide.Guide1.GetFruitCount();

            }

            RecoveryItemMaterial();
            if (item.gameItemInfo.CurrentGridItem != null) Singleton<EffectManager3D>.Ins.PlayEffect("FX/ClickToCollect", item.gameItemInfo.CurrentGridItem.centerPos, 1f, item.gameItemInfo.CurrentGridItem.transform);
            item.DespawnItem();
            item.ClearGridData();
            item.ClearSelfData();

            Client.Ins.Player.AddCandy(1, item.transform);

            // Each doing CollectIngredients task gets a trigger with its own task ID, and one more
            // trigger then carries the item's ID.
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
