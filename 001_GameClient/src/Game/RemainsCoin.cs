/*
 * A board item that turns into relic currency when clicked. Clicks are ignored while the guide
 * blocks them. With SwitchCollect on, the payout waits for the callback of a HUD collect tip; with
 * it off, it runs at once: an effect at the target grid, AddRelic with the item's CoinNum, the
 * item's data cleared and its pulse stopped. At max level, AfterItemLoadData adds a full-light
 * effect and a looping scale pulse, which the payout and OnDisable undo.
 */
using GameClient;
using DG.Tweening;
using UnityEngine;

namespace Game
{
    public class RemainsCoin : BaseGoods
    {
        private Sequence twe;
        public override void OnClick()
        {
            // Returns before base.OnClick, so a blocked click does nothing here.
            if (!Client.Ins.Guide.canClickKey) return;
            base.OnClick();
            ClickEffect();
            if (Client.Ins.Game.SwitchCollect)
            {
                // With SwitchCollect on but no mHUDDisplay, this click pays nothing.
                if (item.mHUDDisplay != null)
                {
                    MergeForestItemData data = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                    // The payout runs inside this callback, once the collect tip completes, not on
                    // the click itself.
                    item.mHUDDisplay.InitialCollectCurrencyTips(item.transform, item._spriteRenderer.sortingOrder, ItemType.CurrencyKey, data.CoinNum, item._spriteRenderer.GetComponent<SpriteRenderer>().sortingOrder, () =>
                     {
                         if (targetGrid)
                             Singleton<FX.EffectManager3D>.Ins.PlayEffect("FX/ClickToCollect", targetGrid.centerPos, transform: targetGrid.transform);
                         Client.Ins.Player.AddRelic(data.CoinNum, item.transform, true);
                         item.DespawnItem();
                         item.ClearGridData();
                         item.ClearSelfData();
                         item.goSprite.transform.DOScale(Vector3.one, 0.1f);
                         twe?.Kill();
                         Singleton<FX.EffectManager>.Ins.DestroyFX_FullLight(item);

                     });
                }
            }
            else
            {
                MergeForestItemData data = Client.Ins.MergeForest.GetItemDataFromIdMap(item.gameItemInfo.ID);
                if (targetGrid)
                    Singleton<FX.EffectManager3D>.Ins.PlayEffect("FX/ClickToCollect", targetGrid.centerPos, transform: targetGrid.transform);
                Client.Ins.Player.AddRelic(data.CoinNum, item.transform, true);
                item.DespawnItem();
                item.ClearGridData();
                item.ClearSelfData();
                item.goSprite.transform.DOScale(Vector3.one, 0.1f);
                twe?.Kill();
                Singleton<FX.EffectManager>.Ins.DestroyFX_FullLight(item);
            }
            // Runs on both paths; in the SwitchCollect case the payout callback has not yet fired
            // at this point.
            item.mHUDDisplay.DespawnArrowTips();
        }

        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
            if (item.gameItemInfo.Level == item.maxLevel)
            {
                Singleton<FX.EffectManager>.Ins.ShowFX_FullLight(item, FX.FXType.FullCurrencyLight);
                // One loop lasts 1.2 s: shrink to 0.95 over 0.3 s, grow to 1.05 from 0.3 to 0.9 s,
                // settle at 1 from 0.9 to 1.2 s.
                twe = DOTween.Sequence()
                    .Insert(0, item.goSprite.transform.DOScale(new Vector3(0.95f, 0.95f, 0.95f), .3f))
                    .Insert(0.3f, item.goSprite.transform.DOScale(new Vector3(1.05f, 1.05f, 1.05f), .6f))
                    .Insert(0.9f, item.goSprite.transform.DOScale(new Vector3(1f, 1f, 1f), .3f))
                    .SetLoops(-1);
            }

        }

        protected override void OnDisable()
        {
            // Resets the scale, kills the pulse and removes the full-light effect, so a pooled
            // item keeps neither.
            item.goSprite.transform.DOScale(Vector3.one, 0.1f);
            twe?.Kill();
            Singleton<FX.EffectManager>.Ins.DestroyFX_FullLight(item);
        }

        public override void ClickEffect()
        {
            // Max-level coins skip base.ClickEffect.
            if (item.gameItemInfo.Level == item.maxLevel)
            {
                return;
            }
            base.ClickEffect();
        }
    }
}
