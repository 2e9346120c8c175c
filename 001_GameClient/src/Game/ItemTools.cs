/*
 * Static helpers for arcing motion. The two Parabola overloads return a point on a hop between two
 * positions for a progress value t. Move builds a six-point quadratic Bezier path with Path and
 * GetBezierPoint, then hands it to DOTween's DOPath.
 */
using DG.Tweening;
using UnityEngine;

namespace Game
{
    public class ItemTools : MonoBehaviour
    {
        /// <summary>
        /// 根据X计算Y
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="height"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Vector3 Parabola(Vector3 start, Vector3 end, float height, float t)
        {
            // Func adds 4*height*(t - t²) above the straight lerp. It is 0 at t 0 and 1 and peaks
            // at exactly height at t 0.5: height 2 gives 4*(-0.5+1) = 2.
            float Func(float x) => 4 * (-height * x * x + height * x);

            var mid = Vector3.Lerp(start, end, t);
            return new Vector3(mid.x, Func(t) + Mathf.Lerp(start.y, end.y, t), mid.z);
        }

        /// <summary>
        /// 根据X计算Y
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <param name="height"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Vector2 Parabola(Vector2 start, Vector2 end, float height, float t)
        {
            float Func(float x) => 4 * (-height * x * x + height * x);

            var mid = Vector2.Lerp(start, end, t);
            return new Vector2(mid.x, Func(t) + Mathf.Lerp(start.y, end.y, t));
        }
        /// <summary>
        /// Dotween的插件贝塞尔曲线配合补间函数调运代码或Editor编辑器曲线达到各种运动效果
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="startPos"></param>
        /// <param name="endPos"></param>
        /// <param name="centerOffset"></param>
        /// <returns></returns>
        public static Tween Move(Transform gameObject, Vector3 startPos, Vector3 endPos, float centerOffset,
            float time = 0.5f)
        {
            var path = Path(startPos, endPos, centerOffset, 6);
            // DOPath starts from the transform's current position, so startPos only shapes the
            // curve. The path is walked as CatmullRom in full 3D with an OutSine ease over time
            // seconds, and the tween is returned so the caller can chain or kill it.
            return gameObject.DOPath(path, time, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.OutSine);
        }


        #region 计算初始点

        /// <summary>
        /// 计算移动路径
        /// </summary>
        /// <param name="startTrans">最初位置transform</param>
        /// <param name="endTrans">最后所到位置</param>
        /// <param name="centerCtl">抛物线弯曲度</param>
        /// <param name="segmentNum">贝塞尔曲线分段，越多估计越细腻</param>
        /// <returns></returns>
        private static Vector3[] Path(Vector3 startTrans, Vector3 endTrans, float centerCtl, int segmentNum)
        {
            var startPos = startTrans;
            var endPos = endTrans;
            // The control point is the sum of both ends scaled by centerCtl, measured from the
            // world origin rather than offset from the midpoint. Start (0,0,0), end (4,2,0) and
            // 0.5 give (2,1,0).
            var center = (startPos + endPos) * centerCtl;
            var path = new Vector3[segmentNum];
            for (var i = 0; i < segmentNum; i++)
            {
                // t runs from 1/segmentNum to 1, so the start point itself is left out and the
                // last sample equals endPos. With 6 segments, t is 1/6, 2/6 and so on up to 1.
                var t = ((i + 1) * 1.0f) / segmentNum;
                path[i] = GetBezierPoint(t, startPos, center, endPos);
            }

            return path;
        }

        /// <param name="t">时间百分比</param>
        /// <param name="start">起点</param>
        /// <param name="center">中间点</param>
        /// <param name="end">终点</param>
        private static Vector3 GetBezierPoint(float t, Vector3 start, Vector3 center, Vector3 end)
        {
            // Quadratic Bezier. For the example above at t 0.5: 0.25*(0,0,0) + 0.5*(2,1,0) +
            // 0.25*(4,2,0) = (2,1,0).
            return ((1 - t) * (1 - t) * start) + (2 * t * (1 - t) * center) + (t * t * end);
        }

        #endregion
    }
}
