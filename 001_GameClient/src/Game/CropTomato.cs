/*
 * Gives a plant the tomato crop's behaviour. Its final collection spawns a level-1 withered tomato
 * item at the plant's position on the given grid. While the plant waits at max level for its next
 * collection, it shows a growing-tomato sprite.
 */
using GameClient;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Update;

namespace Game
{
	public class CropTomato : BasePlant
	{
		protected override void SpawnForLastCollect(GridItem grid)
		{
			GameManager.Ins.CreateNewItem(MergeForestItemType.WitherTomato, 1, grid, item.gameObject.transform.position);
		}
		
		public override void ChangeProductImg()
		{
			base.ChangeProductImg();
			// The growing image needs max level, no collection allowed yet, and collections left;
			// the sprite is also moved by (-0.1, 0.15).
			if (item.gameItemInfo.Level == item.maxLevel && !goodsInfo.IsCanCollect && goodsInfo.LeftCollectTimes > 0)
			{
				item._spriteRenderer.sprite = UResources.Load<Atlas>("Atlas/Item").GetSprite("GrowingTomato");
				item._spriteRenderer.transform.localPosition = new Vector3(-0.1f, 0.15f, 0);
			}
			else
			{
				// Other states restore the normal sprite looked up by the item's ID.
				item._spriteRenderer.sprite = UResources.Load<Atlas>( "Atlas/Item").GetSprite(Client.Ins.MergeForest.GetSpriteNameForID(item.gameItemInfo.ID).spriteName); ;
			}
		}

		public override void ChangeImage()
		{
			base.ChangeImage();
			// There is no else here, so the sprite from the base call is kept outside the growing
			// state.
			if (item.gameItemInfo.Level == item.maxLevel && !goodsInfo.IsCanCollect && goodsInfo.LeftCollectTimes > 0)
			{
				item._spriteRenderer.sprite = UResources.Load<Atlas>("Atlas/Item").GetSprite("GrowingTomato");
				item._spriteRenderer.transform.localPosition = new Vector3(-0.1f, 0.15f, 0);
			}
		}
	}
}
