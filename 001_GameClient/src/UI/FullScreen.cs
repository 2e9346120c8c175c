/*
 * Places and sizes this RectTransform to cover the game area of the ScreenFit instance, optionally
 * pulling each edge in to the safe area. It runs on enable and when Unity reports a change in this
 * rect's dimensions. The target rect is built in the GameArea's local space, then its center and
 * size pass through world space into this object's parent and own spaces.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// 挂载到UI预制体根节点，在打开界面时对齐UI基准面板以实现全面屏适配
    /// 虽然不推荐使用UI坐标，但为了最大灵活性还是添加了该组件来设置UI面板的坐标和大小。
    ///
    /// 模式1：勾选Extend选项，当前RectTransform的对应边，对齐到ScreenFit的GameArea的矩形对应边
    /// 模式2：不勾选Extend选项，当前RectTransform的对应边，对齐到ScreenFit的SafeArea的矩形对应边
    /// </summary>
    public class FullScreen : UIBehaviour
	{
        public bool ExtendToTop = true;
        public bool ExtendToBottom = true;
        public bool ExtendToLeft = true;
        public bool ExtendToRight = true;

        protected override void OnEnable()
        {
            OnRectTransformDimensionsChange();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            var screenFit = ScreenFit.Ins;
            var thisRectTrans = GetComponent<RectTransform>();

            //设计时不会初始化ScreenFit，也不需要设置，所以提前返回
            //无父节点也不需要设置
            if (screenFit == null || thisRectTrans.parent == null)
            {
                return;
            }

            var gameAreaRect = screenFit.GameArea.rect;

            if (screenFit.SafeArea != null)
            {
                var safeAreaRect = screenFit.SafeArea.rect;
                //用rectSize计算矩形数值避免了SafeArea的枢轴不是0，而是0.5导致的计算错误
                var rectSize = safeAreaRect.size * screenFit.SafeArea.localScale;
                safeAreaRect = new Rect(-rectSize / 2, rectSize);
                safeAreaRect.position += screenFit.SafeArea.anchoredPosition;

                var xMin = gameAreaRect.xMin;
                var yMin = gameAreaRect.yMin;
                var xMax = gameAreaRect.xMax;
                var yMax = gameAreaRect.yMax;

                // Each edge whose Extend flag is off takes the matching safe-area edge; the others
                // keep the game-area edge.
                if (!ExtendToTop) yMax = safeAreaRect.yMax;
                if (!ExtendToBottom) yMin = safeAreaRect.yMin;
                if (!ExtendToLeft) xMin = safeAreaRect.xMin;
                if (!ExtendToRight) xMax = safeAreaRect.xMax;

                gameAreaRect = Rect.MinMaxRect(xMin, yMin, xMax, yMax);
            }

            var center = gameAreaRect.center;
            center = screenFit.GameArea.TransformPoint(center);
            center = thisRectTrans.parent.InverseTransformPoint(center);
            thisRectTrans.anchoredPosition = center;

            var size = gameAreaRect.size;
            size = screenFit.GameArea.TransformVector(size);
            size = thisRectTrans.InverseTransformVector(size);

            thisRectTrans.sizeDelta = size;
        }
    }
}
