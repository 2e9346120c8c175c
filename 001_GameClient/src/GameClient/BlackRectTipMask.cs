/*
 * Tutorial overlay that darkens the screen around a rectangular hole at a given position. Show
 * widens the hole by 60 on each axis, then either opens the overlay through ModMenu or, if an
 * instance already exists, only moves and resizes the hole. InitVecPos sizes the hole and the four
 * black bars around it, then shrinks maskNode from scale 2 to mult over 0.4 seconds and hides
 * MaskImage when done. Clicks go two ways: MaskClick advances four guides when canClick is set,
 * and OnPointerClick runs a one-shot callback.
 */
using System;
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace GameClient
{
    /// <summary>
    /// 新手引导面板
    /// </summary>
    public class BlackRectTipMask : SingleUiBehaviour<BlackRectTipMask>, UnityEngine.EventSystems.IPointerClickHandler
    {
        
        public GameObject maskNode;
        public RectTransform Transmask;
        public GameObject MaskImage;
        public Image[] BlackImages;

        private Action clickCb;
        private static UIGroup uiGroup;
        private Vector3 _pos;

        public static void Show(Vector3 posVector3,float X,float Y,bool canClick = false,float mult=1f)
        {
            // Padding is added before the size is passed on; for example, a requested 100x40
            // becomes a 160x100 hole.
            X += 60;
            Y += 60;
            // When an instance already exists, only the position and size change; canClick and
            // mult keep their earlier values.
            if (!Ins)
            {
                uiGroup = UIMod<ModMenu>.Ins.Overlay(new string[] {"UI/Guide/BlackRectTipDialog"},
                    new object[] {posVector3, X, Y, canClick, mult});
            }
            else
                Ins.InitVecPos(posVector3, X, Y);
        }
        
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            MaskImage.SetActive(true);
            // The args are read by position and must match the array built in Show: position, X,
            // Y, canClick, mult. A different order or type makes the casts throw.
            _pos = (Vector3) args[0];
            canClick = (bool)args[3];
            mult = (float) args[4];
            InitVecPos((Vector3) args[0], (float) args[1], (float) args[2]);
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }

        void InitVecPos(Vector3 posVector3, float x, float y)
        {
            // Each show or reposition clears the callback, so SetClickCallback has to be called
            // again after each Show.
            clickCb = null;
            Transmask.transform.rectTransform().sizeDelta = new Vector2(x, y);
            // When clicks are not allowed, pixels of the hole image with alpha below 0.1 stop
            // catching raycasts.
            if (!canClick)Transmask.GetComponent<Image>().alphaHitTestMinimumThreshold=0.1f;
            ResetImgSize(x, y);
            maskNode.transform.localPosition = posVector3;
            maskNode.transform.rectTransform().sizeDelta = new Vector2(x, y);
            // The node starts at scale 2 and tweens down to mult, so the hole appears to close in
            // on the target.
            maskNode.transform.SetLocalScaleX(2f);
            maskNode.transform.SetLocalScaleY(2f);
            var seq = DOTween.Sequence();
            seq.Append(maskNode.transform.DOScale(mult, 0.4f)).OnComplete(() =>
            {
                MaskImage.SetActive(false);
            });
        }


        public void CloseDialog()
        {
            UIMod<ModMenu>.Ins.Back(true);
        }

        public void SetClickCallback(Action cb)
        {
            clickCb = cb;
        }

        public void CloseDialogToMain()
        {
            UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup, true);
        }

        void ResetImgSize(float x, float y)
        {
            // Each bar sits half the hole size from the center: top at y/2, left at -x/2, bottom
            // at -y/2 and right at x/2. The side bars also take height y. For a 160x100 hole, the
            // top bar sits at (0,50) and the left bar at (-80,0) with height 100.
            BlackImages[0].transform.rectTransform().anchoredPosition = new Vector2(0, y / 2f);

            BlackImages[1].transform.rectTransform().anchoredPosition = new Vector2(-x / 2f, 0);
            BlackImages[1].transform.rectTransform().sizeDelta = new Vector2(
                BlackImages[1].transform.rectTransform().sizeDelta.x, y);
            BlackImages[2].transform.rectTransform().anchoredPosition = new Vector2(0, -y / 2f);

            BlackImages[3].transform.rectTransform().anchoredPosition = new Vector2(x / 2f, 0);
            BlackImages[3].transform.rectTransform().sizeDelta = new Vector2(
                BlackImages[3].transform.rectTransform().sizeDelta.x, y);
        }

        public void MaskClick()
        {
            if (canClick)
            {
                // Calls NextGuide on all four guides whenever clicks are allowed; what each one
                // does with the call is decided in those guide classes.
                Client.Ins.Guide.Guide25.NextGuide();
                Client.Ins.Guide.Guide26.NextGuide();
                Client.Ins.Guide.Guide28.NextGuide();
                Client.Ins.Guide.Guide29.NextGuide();
            }
        }


        public void HideMask()
        {
            this.Transmask.gameObject.SetActive(false);
        }

        public void ShowMask()
        {
            this.Transmask.gameObject.SetActive(true);
        }

        private bool canClick=false;
        private float mult;
        public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (clickCb != null)
            {
                // The dialog closes before the callback runs, and the callback is cleared
                // afterwards, so only the first click runs it.
                CloseDialog();
                clickCb();
                clickCb = null;
            }
        }
    }
}
