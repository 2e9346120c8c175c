/*
 * Loads a Spine skeleton data asset and its material from a numbered asset bundle and applies them
 * to the SkeletonAnimation on this object. While the bundle is unavailable, loads are retried
 * after a random 0.5 to 2 second delay. A static flag shared by every instance of this class makes
 * instances enabled later defer as well. Once loading succeeds, the instance is marked initialised
 * and is not reloaded on later enables.
 */
namespace Game
{
    using Spine;
    using Spine.Unity;
    using UnityEngine;
    using GameClient;

    public class LoadSpineDataFromAB : MonoBehaviour
    {
        public int abIndex = 1;
        public string spineNameRoot = "";
        public string saveAnimName = "";
        public bool saveLoop = true;
        public static bool isABNotReady;
        private bool isInitedSprite;
    
        public int spriteGUID;

        private SkeletonAnimation skeletonAnimation;
        public SkeletonDataAsset skeletonDataAsset;
        public Material spineMat;

        void OnEnable()
        {
            if (isABNotReady)
            {
                // Invoke calls the method by name, so renaming TryGetSpriteFromAb breaks the
                // retry.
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
            skeletonAnimation = GetComponent<SkeletonAnimation>();
            
            var ab = Client.Ins.Update.GetAssetBundleFromDic(abIndex);
            if (ab == null)
            {
                Debug.LogError("无法获取ab资源包： " + spineNameRoot);
                Invoke("TryGetSpriteFromAb", Random.Range(0.5f, 2f));
                isABNotReady = true;
                return;
            }
            // Asset names are spineNameRoot with _SkeletonData and _Material appended.
            skeletonDataAsset = ab.LoadAsset<SkeletonDataAsset>(spineNameRoot + "_SkeletonData");
            spineMat = ab.LoadAsset<Material>(spineNameRoot + "_Material");
            if (skeletonDataAsset == null || spineMat == null) {
                Debug.LogError("Failed to load SkeletonDataAsset or Material: " +
                               "sda null? " + (skeletonDataAsset == null) + " mat null? " + (spineMat == null));
                // Returning before isInitedSprite is set lets the next OnEnable try again.
                return;
            }

            if (skeletonDataAsset != null)
            {
                isABNotReady = false;
                skeletonAnimation.skeletonDataAsset = skeletonDataAsset;
                skeletonAnimation.initialSkinName = "default";
                skeletonAnimation.GetComponent<MeshRenderer>().sharedMaterial = spineMat;
                skeletonAnimation.Initialize(true);
            }
            
            isInitedSprite = true;
        }
    }
}
