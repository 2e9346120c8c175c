/*
 * Wheat crop that, after its last collection, spawns a level 1 withered wheat item on its grid at
 * its own position. While a fully grown plant still has collections left but cannot be collected
 * yet, it shows a growing sprite instead.
 */
namespace Game
{
    public class CropWheat : BasePlant
    {
        protected override void SpawnForLastCollect(GridItem grid)
        {
            Singleton<GameManager>.Ins.CreateNewItem(GameClient.MergeForestItemType.WitherWheat, 1, grid, item.gameObject.transform.position);
        }

        public override void ChangeProductImg()
        {
            base.ChangeProductImg();
            // The growing sprite needs all three conditions: max level, not collectable now, and
            // LeftCollectTimes above zero. At zero collections left, the sprite comes from the ID
            // lookup instead.
            if (item.gameItemInfo.Level == item.maxLevel && !goodsInfo.IsCanCollect && goodsInfo.LeftCollectTimes > 0)
            {
                item._spriteRenderer.sprite = XPlugin.Update.UResources.Load<Atlas>("Atlas/Item").GetSprite("GrowingWheat");
                item._spriteRenderer.transform.localPosition = new UnityEngine.Vector3(-0.1f, 0.25f, 0);
            }
            else item._spriteRenderer.sprite = XPlugin.Update.UResources.Load<Atlas>("Atlas/Item").GetSprite(GameClient.Client.Ins.MergeForest.GetSpriteNameForID(item.gameItemInfo.ID).spriteName);
        }

        public override void ChangeImage()
        {
            base.ChangeImage();
            if (item.gameItemInfo.Level == item.maxLevel && !goodsInfo.IsCanCollect && goodsInfo.LeftCollectTimes > 0)
            {
                item._spriteRenderer.sprite = XPlugin.Update.UResources.Load<Atlas>("Atlas/Item").GetSprite("GrowingWheat");
                item._spriteRenderer.transform.localPosition = new UnityEngine.Vector3(-0.1f, 0.25f, 0);
            }
        }
    }
}
