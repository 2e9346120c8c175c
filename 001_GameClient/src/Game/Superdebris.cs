/*
 * Debris goods that shows the full star light effect when its data loads at max level.
 */
using GameClient;

namespace Game
{
    public class Superdebris : BaseGoods
    {
        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
            if (item.gameItemInfo.Level == item.maxLevel)
            {
                Singleton<FX.EffectManager>.Ins.ShowFX_FullLight(item, FX.FXType.FullStarLight);
            }
        }
    }
}
