/*
 * Shuffles lists and arrays in place with the Fisher–Yates method, drawing from Unity's random
 * generator.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
	/// <summary>
	/// 洗牌算法
	/// </summary>
	public class ShuffleHelper
	{
        /// <summary>
        /// 洗牌方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="targetList"></param>
        public static void KnuthDurstenfeld<T>(List<T> targetList)
        {
            for (var i = targetList.Count - 1; i > 0; i--)
            {
                // The int form of Random.Range excludes its upper bound, so j runs from 0 to i and
                // an element may stay put; zero or one element is left untouched.
                var j = Random.Range(0, i + 1);

                var temp = targetList[i];
                targetList[i] = targetList[j];
                targetList[j] = temp;
            }
        }

        public static void KnuthDurstenfeld<T>(T[] targetList)
        {
            for (var i = targetList.Length - 1; i > 0; i--)
            {
                var j = Random.Range(0, i + 1);

                var temp = targetList[i];
                targetList[i] = targetList[j];
                targetList[j] = temp;
            }
        }
    }
}
