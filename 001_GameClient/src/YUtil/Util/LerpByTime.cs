/*
 * Moves a float toward an end value on a coroutine hosted by the given MonoBehaviour. It reports
 * each frame's value to update and calls finish once the value gets within 0.001 of the end.
 */
using System;
using System.Collections;
using UnityEngine;

namespace YUtil.Util
{
    /// <summary>  
    /// 时间插利工具  
    /// </summary>  
    public static class LerpByTime
    {
        /// <summary>  
        /// 差值  
        /// </summary>  
        /// <param name="_mono">启动插值携程的nonobehavior脚本</param>  
        /// <param name="original_v">插值原始值</param>  
        /// <param name="end_v">插值最终值</param>  
        /// <param name="time">时间</param>  
        /// <param name="finish">插值完毕回调</param>  
        /// <param name="update">Gets the interpolated value each frame</param>
        public static void Lerp(MonoBehaviour _mono, float original_v, float end_v, float time,Action finish = null, Action<float> update = null)
        {
            // With a null host no coroutine starts, so neither callback ever runs.
            if (_mono != null)
            {
                _mono.StartCoroutine(DoLerp());
            }

            IEnumerator DoLerp()
            {
                float timer = 0;
                while (timer <= time)
                {
                    timer += Time.deltaTime;
                    // Each step lerps from the current value rather than the start, so it
                    // approaches faster than linear. For example, with time 1, start 0 and end 10,
                    // a 0.5 s step gives 5. Once timer/time reaches 1, Mathf.Lerp clamps and
                    // returns end_v, which triggers finish.
                    original_v = Mathf.Lerp(original_v, end_v, timer / time);
                    update?.Invoke(original_v);
                    if (Math.Abs(original_v - end_v) < 0.001f)
                    {
                        finish?.Invoke();
                        yield break;
                    }
                    yield return null;
                }
            }
        }
    }
}
