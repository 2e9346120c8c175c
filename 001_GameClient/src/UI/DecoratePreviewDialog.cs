/*
 * Builds and shows a preview of what unlocks at the next home level. `Show` pushes the dialog onto
 * the UI stack as an overlay. `OnUIShow` adds one scroll item for each decorate item and each trim
 * whose `UnlockLevel` equals the current level plus one, then plays the popup animation. `Close`
 * plays the closing animation and leaves the UI stack only when that animation finishes.
 */
using UnityEngine;
using XUI;
using UnityEngine.UI;
using GameClient;
using FX;
using DG.Tweening;

namespace UI
{
    /// <summary>
    /// 下一等级解锁装饰预览弹窗
    /// </summary>
    public class DecoratePreviewDialog : SingleUiBehaviour<DecoratePreviewDialog>
    {
        public Image imgMask;
        public Transform content;
        public Transform ScrollContent;
        public GameObject Prefab_Item;
        /// <summary>
        /// Used as both width and height of the square that each preview sprite is fitted into.
        /// </summary>
        public float ScrollItemMaxHeight;

        //打开调用      
        public static void Show()
        {
            //加入UI栈
            UIMod<ModMenu>.Ins.Overlay("UI/DecoratePreviewDialog");
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Only entries that unlock at exactly this level are shown. For example, at level 4
            // only `UnlockLevel` 5 matches, and entries for levels 3 or 6 are skipped.
            int level = Client.Ins.Home.Vo.Level + 1;

            foreach (var dataPair in Client.Ins.Home.Config.DecorateItemDataDict)
            {
                if (dataPair.Value.UnlockLevel == level)
                {
                    // Each match gets its own clone under `ScrollContent`. Activating the clone
                    // makes it visible even if the template object is inactive.
                    GameObject itemObj = Instantiate(Prefab_Item, ScrollContent.transform);
                    itemObj.SetActive(true);

                    // The prefab must carry its `Image` on its first child.
                    var img = itemObj.transform.GetChild(0).GetComponent<Image>();
                    var sprite = dataPair.Value.GetThumbnail();
                    img.sprite = sprite;
                    // Scales the sprite to fit inside a `ScrollItemMaxHeight` by
                    // `ScrollItemMaxHeight` box.
                    img.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(img.sprite, ScrollItemMaxHeight * Vector2.one, false);
                }
            }

            // Trims follow the same steps as decorate items, but their sprite comes from
            // `GetResourceSprite(0, false)` instead of a thumbnail.
            foreach (var dataPair in Client.Ins.Home.Config.TrimDataDict)
            {
                if (dataPair.Value.UnlockLevel == level)
                {
                    GameObject itemObj = Instantiate(Prefab_Item, ScrollContent.transform);
                    itemObj.SetActive(true);

                    var img = itemObj.transform.GetChild(0).GetComponent<Image>();
                    var sprite = dataPair.Value.GetResourceSprite(0, false);
                    img.sprite = sprite;
                    img.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(img.sprite, ScrollItemMaxHeight * Vector2.one, false);
                }
            }

            // Runs after every item has been added, so the popup opens with the list already
            // filled.
            Singleton<EffectManager>.Ins.PopupDialogShow(content, imgMask);
        }

        //关闭界面
        public void Close()
        {
            //关闭动画部分
            Singleton<EffectManager>.Ins.PopupDialogClose(content, imgMask, delegate
            {
                // `Back` runs in the animation callback, so the dialog stays on the stack until
                // the close tween ends.
                UIMod<ModMenu>.Ins.Back();
            });
        }
    }

}
