/*
 * Loads a sprite from a numbered asset bundle and assigns it to whichever of a SpriteRenderer and
 * an Image are on this object. It retries after a random delay while the bundle is unavailable.
 * Its static not-ready flag is separate from the Spine loader's flag.
 */
namespace Game
{
    using UnityEngine;
    using UnityEngine.UI;
    using GameClient;

    public class LoadSpriteFromAssetBundle : MonoBehaviour
    {
        public int abIndex = 1;
        public string spriteName = "";
        public string spritePath = "";
        public Vector2 pivot = new Vector2(0.5f, 0);
        public static bool isABNotReady;
        private SpriteRenderer sp;
        private Image img;
        private bool isInitedSprite;
    
        public int spriteGUID;

        void OnEnable()
        {
            if (isABNotReady)
            {
                // The random delays spread out the retries of many objects.
                Invoke("TryGetSpriteFromAb", Random.Range(0.5f, 2f));
            }
            else
            {
                if (!isInitedSprite)
                {
                    TryGetSpriteFromAb();
                }
            }
        }

        public void TryGetSpriteFromAb()
        {
            sp = GetComponent<SpriteRenderer>();
            img = GetComponent<Image>();
            var ab = Client.Ins.Update.GetAssetBundleFromDic(abIndex);
            if (ab == null)
            {
                Debug.LogError("无法获取ab资源包： " + spriteName);
                Invoke("TryGetSpriteFromAb", Random.Range(0.5f, 2f));
                isABNotReady = true;
                return;
            }
            // When spritePath is set, it overrides spriteName as the asset name.
            var sprite = ab.LoadAsset<Sprite>(string.IsNullOrEmpty(spritePath) ? spriteName : spritePath);
            if (sprite != null)
            {
                isABNotReady = false;
                if (sp != null)
                {
                    sp.sprite = sprite;
                }

                if (img != null)
                {
                    img.sprite = sprite;
                }
            }
            
            // Set even when the sprite was not found, so a missing asset is not retried on later
            // enables.
            isInitedSprite = true;
        }
    }
}
