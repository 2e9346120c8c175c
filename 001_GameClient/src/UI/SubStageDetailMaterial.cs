/*
 * Displays one stage material: its icon, an optional removal-type badge, and a bubble listing the
 * building types that produce it plus its removal type. The dialog calls ShowBubble and
 * HideBubble, and scrolling out of the viewport hides the bubble instantly. Both tweens are kept
 * so that starting one kills the other.
 */
using DG.Tweening;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using Util;
using XUI;


namespace UI
{
    public class SubStageDetailMaterial : MonoBehaviour
    {
        public Image Icon;
        public Image TypeIcon;
        public Transform BubbleBg;
        public Transform BubbleParent;
        public GameObject bubbleItemPrefab;
        public Sprite PlusSprite;
        private SubItemData data;

        private int index;

        private Tween showTween;
        private Tween hideTween;
        public CheckScrollViewElementOut scrollViewElementOut;
        //转移类型
        public Sprite[] RemoveTypeIcons;
        //转移类型的气泡显示图标：和“转移类型”正序对应
        public Sprite[] RemoveTypeBubbleIcons;
        public void SetData(SubItemData _data,int _index)
        {
            data = _data;
            index = _index;
            Icon.sprite = Utility.Ins.GetSpriteSubIsLandByID(data.Img);
            TypeIcon.gameObject.SetActive(data.RemoveType != 0);
            // RemoveType indexes both sprite arrays from 1, so type 2 uses element 1; 0 means no
            // badge.
            TypeIcon.sprite = data.RemoveType == 0 ? null : RemoveTypeIcons[data.RemoveType-1];
            //注意检测scrollview自生的气泡UI调用
            scrollViewElementOut.OnOutOfViewPort = OnOutOfViewPort;
            // Assigned on each SetData, replacing any earlier handlers on the scroll checker.
            scrollViewElementOut.OnGetIntoViewPort = OnIntoViewPort;
            
            InitBubble();
        }

        //初始化气泡UI
        private void InitBubble()
        {
            //以生成的建筑类型增加气泡UI
            foreach (int fromBuildType in data.FromBuild)
            {
                //先确定Bubble的子项Icon
                Sprite childIcon = GALTAVIOUtil.Load<Sprite>(fromBuildType.ToString());

                // Each FromBuild type adds one bubble child named after the type, with its sprite
                // loaded by that same name.
                InstantiateBubbleItem(childIcon, fromBuildType.ToString());
            }

            if(data.RemoveType>0)
            {
                // Types above zero append a plus sign at 0.7 scale and the removal-type icon after
                // the building icons.
                InstantiateBubbleItem(PlusSprite, "Plus", new Vector3(0.7f, 0.7f, 0.7f));
                InstantiateBubbleItem(RemoveTypeBubbleIcons[data.RemoveType-1], "RemoveType");
                
            }
        }

        private void InstantiateBubbleItem(Sprite sprite,string objName, Vector3 scale =new Vector3())
        {
            GameObject itemObj = Instantiate(bubbleItemPrefab, BubbleBg);
            // The default new Vector3() is zero and is read as unit scale, so an explicit zero
            // scale is also shown at 1.
            if (scale == Vector3.zero)
                scale = Vector3.one;
            itemObj.transform.localPosition = Vector3.zero;
            Image image = itemObj.GetComponent<Image>();
            image.sprite = sprite;
            image.preserveAspect = true;
            itemObj.name = objName;
            itemObj.transform.localScale = scale;
        }

        public void OnClick()
        {
            SubStageDetailDialog.Ins.ShowMaterialBubble(index);
        }

        public void ShowBubble()
        {
            if(hideTween!=null)
            {
                hideTween.Kill();
                hideTween = null;
            }
            // The show tween is only created when none is held; HideBubble clears it so the next
            // show runs again.
            if(showTween==null)
                showTween = BubbleParent.DOScale(Vector3.one, .2f);
        }

        public void HideBubble(float duration = .2f)
        {
            if(showTween!=null)
            {
                showTween.Kill();
                showTween = null;
            }
            // duration matters only when a new hide tween is started.
            if(hideTween==null)
                hideTween = BubbleParent.DOScale(Vector3.zero, duration);
        }

        private void OnOutOfViewPort()
        {
            // Zero duration hides the bubble at once. OnIntoViewPort does nothing, so the bubble
            // stays hidden after scrolling back in.
            HideBubble(0);
        }

        private void OnIntoViewPort()
        {
        }


    }
}
