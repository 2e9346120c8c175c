/*
 * Lists every bag item the player holds, each as an instantiated FoodMaterialItem under the
 * content layout, with icons sized together so none exceeds 130x130. While the dialog is open,
 * SmoothFollow movement is switched off, and OnUIClose turns it back on. CloseAnim kills the
 * opening sequence, ignores repeat calls through isClosed, and calls UIMod.Back only when its own
 * sequence completes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class FoodMaterialDialog : UIBehaviour
    {
        public Image BlackBG;

        public CanvasGroup content;
        
        private bool isClosed;
        
        private Sequence anim_Fade;

        public GameObject Prefab_FoodMaterialItem;

        public Transform Trans_ContentLayout;

        /// <summary>
        /// Upper bound passed to ImageScaleHelper for the icon sizes.
        /// </summary>
        public static readonly Vector2 RawMaterialMaxSize = new Vector2(130, 130);

        private List<FoodMaterialItem> foodMaterialItemList;

        public static void Show()
        {
            UIMod.Ins.Overlay("UI/FoodMaterialDialog");
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            //取消移动
            SmoothFollow.Ins.IsCanMove = false;
            InitItem();
            ShowAnim();
            AudioManager.Ins.ShowDialogAudioClip();
        }


        public override void OnUIClose()
        {
            base.OnUIClose();
            //恢复移动
            SmoothFollow.Ins.IsCanMove = true;
        }

        public void ShowAnim()
        {
            isClosed = false;
            content.transform.localScale=Vector3.zero;
            content.alpha = 0f;
            BlackBG.color = Color.clear;

            anim_Fade=DOTween.Sequence();
            anim_Fade.Append(content.transform.DOScale(1.14f, 0.3f))
                .Append(content.transform.DOScale(0.92f, 0.12f))
                .Append(content.transform.DOScale(1.04f, 0.1f))
                .Append(content.transform.DOScale(1f, 0.08f))
                .Insert(0, content.DOFade(1,0.4f))
                .Insert(0, BlackBG.DOFade(0.6f,0.4f));
        }

        public void CloseAnim(Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }

            isClosed = true;
            anim_Fade.Kill();
            anim_Fade=DOTween.Sequence();
            // Grows to 1.1 over 0.15s, then shrinks to 0 over 0.4s while both fades run from
            // 0.15s, so the dialog is gone at 0.55s.
            anim_Fade.Append(content.transform.DOScale(1.1f, 0.15f))
                .Append(content.transform.DOScale(0f, 0.4f))
                .Insert(0.15f, content.DOFade(0, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .OnComplete(() =>
                {
                    UIMod.Ins.Back();
                    cb?.Invoke();
                });
        }

        public void OnBtnCloseClick()
        {
            CloseAnim();
            AudioManager.Ins.CloseDialogAudioClip();
        }


        public void InitItem()
        {
            List<Sprite> icons = new List<Sprite>();
            foodMaterialItemList = new List<FoodMaterialItem>();
            // Entries with ItemID 0 or less are skipped. ItemID picks the sprite, while ID is the
            // key for the bag lookup. Only items with a positive amount get a row.
            foreach (var itemData in Client.Ins.Item.itemList)
            {
                if (itemData.Value.ItemID > 0)
                {
                    int num = (int)Client.Ins.Bag.AcquireItemInfo(itemData.Value.ID).Amount;
                    if (num > 0)
                    {
                        var item = Instantiate(Prefab_FoodMaterialItem, Trans_ContentLayout)
                            .GetComponent<FoodMaterialItem>();

                        var icon = Utility.Ins.GetSpriteByID(itemData.Value.ItemID);
                        item.Init(icon, num);
                        foodMaterialItemList.Add(item);
                        // icons is filled in the same order as foodMaterialItemList, so sizes[i]
                        // belongs to row i.
                        icons.Add(icon);
                    }
                }
            }

            // Sizes come from one call over the whole icon set, not from one call per icon.
            var sizes = ImageScaleHelper.GetImagesSizeWithLimit(icons, RawMaterialMaxSize);

            for (int i = 0; i < foodMaterialItemList.Count; i++)
            {
                foodMaterialItemList[i].imgFoodMaterial.GetComponent<RectTransform>().sizeDelta = sizes[i];
            }
        }
    }
}
