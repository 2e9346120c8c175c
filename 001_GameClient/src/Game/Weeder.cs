/*
 * Turns the weeder item into a coin of the same level on the same grid when the world tree
 * settles, and gives max-level weeders a glow effect and an endless pulse. Init and OnEnable both
 * subscribe, and hasEvenet makes sure the handler is added only once. OnDisable unsubscribes and
 * tears down the tween and the glow.
 */
using DG.Tweening;
using FX;
using GameClient;
using UI;
using UnityEngine;

namespace Game
{
    public class Weeder : BaseGoods
    {
        public override void Init(Item item)
        {
            base.Init(item);
            RegisterEvent();
        }

        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
            if (item.gameItemInfo.Level == item.maxLevel)
            {
                Singleton<EffectManager>.Ins.ShowFX_FullLight(item, FX.FXType.FullCurrencyLight);
                // The pulse lasts 1.2 s: scale to 0.95 over 0.3 s, to 1.05 over 0.6 s, then back
                // to 1 over 0.3 s. SetLoops(-1) repeats it until OnDisable kills it.
                twe = DOTween.Sequence().Insert(0f, item.goSprite.transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), 0.3f)).
                    Insert(0.3f, item.goSprite.transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.6f))
                    .Insert(0.9f, item.goSprite.transform.DOScale(new Vector3(1, 1, 1), 0.3f)).SetLoops(-1);
            }
        }

        protected override void OnEnable()
        {
            RegisterEvent();
        }
        
        protected override void OnDisable()
        {
            if (hasEvenet)
            {
                hasEvenet = false;
                MergeForestGameModule.EventOnWorldTreeSettle?.Remove(ChangeToCoin);
            }

            // Scale is tweened back to 1, so a pulse cut mid-loop does not leave the sprite shrunk
            // or enlarged.
            item.goSprite.transform.DOScale(Vector3.one, 0.1f);
            twe?.Kill();
            Singleton<EffectManager>.Ins.DestroyFX_FullLight(item);
        }

        void RegisterEvent()
        {
            if (!hasEvenet)
            {
                hasEvenet = true;
                MergeForestGameModule.EventOnWorldTreeSettle?.Register(ChangeToCoin);
            }
        }

        public override void ClickEffect()
        {
            // Max-level weeders skip the base click effect.
            if (item.gameItemInfo.Level == item.maxLevel)
            {
                return;
            }
            base.ClickEffect();
        }

        private Sequence twe;
        
        //锄草器变成金币
        private void ChangeToCoin(GameClient.ClientEvent clientEvent, object[] args)
        {
            // Grid and level are read before the item's data is cleared. The coin is created at
            // the grid's position.
            GridItem gridItem = item.gameItemInfo.CurrentGridItem;
            int level = item.gameItemInfo.Level;
            item.ClearGridData();
            item.ClearSelfData();
            item.DespawnItem();
            Singleton<GameManager>.Ins.CreateNewItem(MergeForestItemType.Coin, level, gridItem, gridItem.transform.position, false, 0f, false);
        }
        
        /// <summary>
        /// True while ChangeToCoin is registered.
        /// </summary>
        private bool hasEvenet;

    }
}
