/*
 * Nutrient goods that, at max level, shows a full currency light and loops a breathing scale on
 * its sprite. It subscribes once to the world tree settle event and, when that fires, replaces
 * itself with a coin of the same level on the same grid. Disabling resets the scale, kills the
 * tween, removes the light and unsubscribes.
 */
using DG.Tweening;
using GameClient;

namespace Game
{
    public class Nutrients : BaseGoods
    {
        Sequence twe;
        /// <summary>
        /// This flag keeps the handler from being registered twice, since both Init and OnEnable
        /// call RegisterEvent.
        /// </summary>
        bool hasEvenet = false;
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
                Singleton<FX.EffectManager>.Ins.ShowFX_FullLight(item, FX.FXType.FullCurrencyLight);
                // The sequence scales to 0.95 from 0 to 0.3 s, to 1.05 from 0.3 to 0.9 s, then
                // back to 1 from 0.9 to 1.2 s. A loop count of -1 repeats it indefinitely.
                twe = TweenSettingsExtensions.SetLoops(TweenSettingsExtensions.Insert(TweenSettingsExtensions.Insert(TweenSettingsExtensions.Insert(DOTween.Sequence(), 0,
                    ShortcutExtensions.DOScale(item.goSprite.transform, new UnityEngine.Vector3(0.95f, 0.95f, 0.95f), 0.3f)),
                    0.3f, ShortcutExtensions.DOScale(item.goSprite.transform, new UnityEngine.Vector3(1.05f, 1.05f, 1.05f), 0.6f))
                    , 0.9f, ShortcutExtensions.DOScale(item.goSprite.transform, new UnityEngine.Vector3(1f, 1f, 1f), 0.3f))
                    , -1);
            }
        }

        protected override void OnEnable()
        {
            RegisterEvent();
        }

        private void RegisterEvent()
        {
            if (!hasEvenet)
            {
                hasEvenet = true;
                MergeForestGameModule.EventOnWorldTreeSettle?.Register(ChangeToCoin);

            }
        }

        protected override void OnDisable()
        {
            ShortcutExtensions.DOScale(item.goSprite.transform, UnityEngine.Vector3.one, 0.1f);
            twe?.Kill();
            Singleton<FX.EffectManager>.Ins.DestroyFX_FullLight(item);
            if (hasEvenet)
            {
                hasEvenet = false;
                MergeForestGameModule.EventOnWorldTreeSettle?.Remove(ChangeToCoin);
            }

        }

        public override void ClickEffect()
        {
            // At max level the click effect is skipped.
            if (item.gameItemInfo.Level == item.maxLevel)
                return;
            base.ClickEffect();
        }

        public void ChangeToCoin()
        {
            ChangeToCoin(null, null);
        }

        void ChangeToCoin(GameClient.ClientEvent clientEvent, object[] args)
        {
            // Grid and level are read before ClearGridData and ClearSelfData run, so the coin gets
            // the values the item held.
            GridItem gridItem = item.gameItemInfo.CurrentGridItem;
            int itemLv = item.gameItemInfo.Level;
            item.ClearGridData();
            item.ClearSelfData();
            item.DespawnItem();
            Singleton<GameManager>.Ins.CreateNewItem(MergeForestItemType.Coin, itemLv, gridItem, gridItem.transform.position, false);
        }
    }
}
