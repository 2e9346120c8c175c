/*
 * Tutorial overlay that darkens the screen except for a spotlight at a given position. Show opens
 * the overlay through ModMenu, or moves the spotlight if an instance already exists. On show, it
 * stops SmoothFollow camera movement and raises the canvas sorting during one Guide11 state. It
 * also lets clicks on transparent parts of the mask pass through, then shrinks the spotlight from
 * scale 3 to mult over 0.4 seconds.
 */
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace GameClient
{
    public class BlackTipMask : SingleUiBehaviour<BlackTipMask>
    {
        public GameObject maskNode;
        public Image mask;
        public GameObject MaskImage;
        private float mult;
        private static UIGroup uiGroup;
        public static void Show(Vector3 posVector3,float mult=1f)
        {
            // When an instance already exists, only the position changes; mult keeps its earlier
            // value.
            if (!Ins)
            {
                uiGroup = UIMod<ModMenu>.Ins.Overlay(new string[] {"UI/Guide/BlackTipDialog"},
                    new object[] {posVector3, mult});
            }
            else
                Ins.InitVecPos(posVector3);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            MaskImage.SetActive(true);
            // args[1] must be the float that Show passes; any other type makes the cast throw.
            mult = (float) args[1];
            SpecialDoBlack();
            // Pixels of the mask image with alpha below 0.1 do not catch raycasts, so clicks on
            // those areas reach the UI underneath.
            mask.alphaHitTestMinimumThreshold=0.1f;
            InitVecPos((Vector3) args[0]);
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
        }

        void InitVecPos(Vector3 posVector3)
        {
            maskNode.transform.localPosition = posVector3;
            // Starting at scale 3 and tweening down to mult makes the spotlight close in on the
            // position.
            maskNode.transform.SetLocalScaleX(3f);
            maskNode.transform.SetLocalScaleY(3f);
            var seq = DOTween.Sequence();
            seq.Append(maskNode.transform.DOScale(mult, 0.4f)).OnComplete(() =>
            {
                MaskImage.SetActive(false);
            });
        }



        void SpecialDoBlack()
        {
            // The null check lets the mask open without a SmoothFollow instance. This class never
            // turns camera movement back on.
            if (Game.SmoothFollow.Ins)
                Game.SmoothFollow.Ins.IsCanMove = false;
            //处理特殊情况：新手引导11
            if (Client.Ins.Guide.NowGuidingBigStep == 10 && Client.Ins.Guide.Guide11.IsActive &&
                Client.Ins.Guide.Guide11.Step >=2)
            {
                // Only while Guide11 is active in big step 10 at step 2 or later is the canvas
                // moved to the "FX" sorting layer at order 400; otherwise the prefab's sorting is
                // kept.
                this.gameObject.GetComponent<Canvas>().sortingLayerName = "FX";
                this.gameObject.GetComponent<Canvas>().sortingOrder = 400;
            }
        }

        public void CloseDialog()
        {
            UIMod<ModMenu>.Ins.Back(true);
        }

        public void CloseDialogToMain()
        {
            UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup, true);
        }
    }
}
