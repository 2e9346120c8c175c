/*
 * A pointer handler that times how long an item is held down. A press starts the clock and a
 * release stops it. Once the hold passes startDelay, Update advances a repeat timer and resets it
 * to zero each time it passes taskFrequency.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace YUtil.UI
{
    /// <summary>
    /// 长按连续执行任务组件
    /// </summary>
    public class ItemLongTapLoopDoTask : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        #region public

        /// <summary>
        /// 开始延迟时间
        /// </summary>
        public float startDelay = 0.8f;

        /// <summary>
        /// 任务执行频率
        /// </summary>
        public float taskFrequency = 0.2f;

        #endregion

        #region private
        
        // 是否在重复执行任务
        private bool oneTime;
        
        // 防止任务频繁执行
        private float timer;

        // 按下后经过的时间，小于0表示未按下
        private float time = -1f;

        #endregion

        public void OnPointerDown(PointerEventData eventData)
        {
            time = 0;
            oneTime = true;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            time = -1;
            oneTime = false;
        }

        private void Update()
        {
            // A negative time means the pointer is up, so nothing accumulates.
            if (time < 0)
            {
                return;
            }

            time += Time.deltaTime;
            // With the defaults, the repeat timer starts adding only after 0.8 s of holding. From
            // then on it wraps roughly every 0.2 s.
            if (time > startDelay && oneTime)
            {
                timer += Time.deltaTime;
                if (timer > taskFrequency)
                {
                    // Any excess over taskFrequency is dropped rather than carried over, so each
                    // cycle lasts slightly longer than taskFrequency. The timer is not reset on
                    // press or release.
                    timer = 0;
                }
            }
        }
    }
}
