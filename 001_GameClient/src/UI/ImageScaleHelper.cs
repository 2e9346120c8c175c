/*
 * Computes display sizes for sprites that fit given limits while keeping aspect ratio. Each method
 * starts from the sprite rect size in pixels and divides it by the largest ratio above the limit.
 * The single-sprite methods leave a sprite already within its limit at its starting size. The
 * multi-sprite method divides all sizes by one shared ratio, so the sprites keep their relative
 * sizes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// 图片缩放辅助类
	/// 按输入的参数缩放图片，保证不超过参数限制，同时保证宽高比
	/// </summary>
	public class ImageScaleHelper
	{
        /// <summary>
        /// 限制图片宽度，调整尺寸参数保证不超过该限制（适用于横向排列的图片）
        /// </summary>
		/// <param name="sprite">需要缩放的图片</param>
		/// <param name="maxWidth">限制的最大宽度</param>
		/// <returns></returns>
        public static Vector2 GetImageSizeWithWidthLimit(Sprite sprite, float maxWidth)
		{
            // A null sprite is logged and gets a fixed 50 by 50 size instead.
            if (sprite == null)
			{
				Debug.LogError("图片为空");
				return new Vector2(50, 50);
			}

			var spriteSize = new Vector2(sprite.rect.width, sprite.rect.height);

			// Example: a 400 by 200 sprite with maxWidth 100 gives a ratio of 4 and returns 100 by
			// 50; a sprite 80 wide comes back unchanged.
			var widthRatio = spriteSize.x / maxWidth;
			if (widthRatio > 1)
			{
				spriteSize = spriteSize / widthRatio;
			}

			return spriteSize;
		}

		/// <summary>
		/// 限制图片高度，调整尺寸参数保证不超过该限制（适用于竖着排列的图片）
		/// </summary>
		/// <param name="sprite"></param>
		/// <param name="maxWidth"></param>
		/// <returns></returns>
		public static Vector2 GetImageSizeWithHeightLimit(Sprite sprite, float maxWidth)
		{
            if (sprite == null)
			{
				Debug.LogError("图片为空");
				return new Vector2(50, 50);
			}

			var spriteSize = new Vector2(sprite.rect.width, sprite.rect.height);

			// Here maxWidth is compared with the height, so a 200 by 400 sprite with maxWidth 100
			// returns 50 by 100.
			var widthRatio = spriteSize.y / maxWidth;
			if (widthRatio > 1)
			{
				spriteSize = spriteSize / widthRatio;
			}

			return spriteSize;
		}

        /// <summary>
        /// 限制图片最大尺寸的方法
        /// </summary>
        /// <param name="sprite"></param>
        /// <param name="maxSize"></param>
        /// <param name="fixedSize"></param>
        /// <returns></returns>
        public static Vector2 GetImageSizeWithLimit(Sprite sprite, Vector2 maxSize, bool fixedSize = false)
        {
            if (sprite == null)
            {
                Debug.LogError("图片为空");
                return new Vector2(50, 50);
            }

            var spriteSize = new Vector2(sprite.rect.width, sprite.rect.height);

            // Dividing by the larger axis ratio brings that axis exactly to its limit: 300 by 600
            // within 200 by 200 gives ratios (1.5, 3) and returns 100 by 200.
            var ratio = spriteSize / maxSize;
            if (ratio.x > 1 || ratio.y > 1)
            {
                var curRatio = (ratio.x > ratio.y) ? ratio.x : ratio.y;

                spriteSize = spriteSize / curRatio;
            }

            return spriteSize;
        }

        /// <summary>
        /// 限制图片最大尺寸的方法（带缩小比例），需要图片先缩小到原始尺寸的一定比例再去适配参数限制的大小
        /// </summary>
        /// <param name="sprite"></param>
        /// <param name="maxSize"></param>
        /// <param name="preScale"></param>
        /// <returns></returns>
        public static Vector2 GetImageSizeWithLimit(Sprite sprite, Vector2 maxSize, float preScale)
        {
            if (sprite == null)
            {
                Debug.LogError("图片为空");
                return new Vector2(50, 50);
            }

            // The pre-scale applies before the limit check: 400 by 400 at 0.5 becomes 200 by 200,
            // and a 100 by 150 limit then gives ratios (2, 1.33) and 100 by 100.
            var spriteSize = new Vector2(sprite.rect.width, sprite.rect.height) * preScale;

            var ratio = spriteSize / maxSize;
            if (ratio.x > 1 || ratio.y > 1)
            {
                var curRatio = (ratio.x > ratio.y) ? ratio.x : ratio.y;

                spriteSize = spriteSize / curRatio;
            }

            return spriteSize;
        }

		//------------多图，固定等比缩放 START-------------

		//多图需要保证比例的情况下一起等比缩小
		public static List<Vector2> GetImagesSizeWithLimit(List<Sprite> sprites, Vector2 maxSize, bool fixedSize = false)
		{
			var spriteSizes = new List<Vector2>();

			float maxWidth = 0;
			var maxWidthIndex = 0;
			float maxHeight = 0;
			var maxHeightIndex = 0;
			
			// Records each size and the indexes of the widest and tallest sprites; the list must
			// hold at least one sprite, since index 0 is read after the loop.
			for (var i = 0; i < sprites.Count; i++)
			{
				var spriteSize = new Vector2(sprites[i].rect.width, sprites[i].rect.height);
				spriteSizes.Add(spriteSize);

				if (spriteSizes[i].x > maxWidth)
				{
					maxWidth = spriteSizes[i].x; 
					maxWidthIndex = i;
				}

				if(spriteSizes[i].y > maxHeight)
				{
					maxHeight = spriteSizes[i].y;
					maxHeightIndex = i;
				}
			}

			//宽度比例
			var widthRatio = 1f;
			var tempSpriteSize = spriteSizes[maxWidthIndex];
			var ratio = tempSpriteSize / maxSize;
			//计算宽高哪个比值大，就用该值去缩小图片，保证不超过限制
			if (ratio.x > 1 || ratio.y > 1 || fixedSize)
			{
				widthRatio = (ratio.x > ratio.y) ? ratio.x : ratio.y;
			}

			//高度比例
			var heightRatio = 1f;
			tempSpriteSize = spriteSizes[maxHeightIndex];
			ratio = tempSpriteSize / maxSize;
			//计算宽高哪个比值大，就用该值去缩小图片，保证不超过限制
			if (ratio.x > 1 || ratio.y > 1 || fixedSize)
			{
				heightRatio = (ratio.x > ratio.y) ? ratio.x : ratio.y;
			}

			//取宽高比中更高的比值，因为ratio是图片尺寸(较大)和maxsize相除比较出来的，值越大则缩小的比例越高
			var curRatio = (widthRatio > heightRatio) ? widthRatio : heightRatio;

			// Example: 100 by 50 and 40 by 80 in a 50 by 50 limit give a width ratio of 2 and a
			// height ratio of 1.6, so both sizes are divided by 2, to 50 by 25 and 20 by 40.
			if (curRatio > 1 || fixedSize)
			{
				for (var i = 0; i < spriteSizes.Count; i++)
				{
					spriteSizes[i] /= curRatio;
				}
			}

			return spriteSizes;
		}
		//------------多图，固定等比缩放 END-------------
	}
}
