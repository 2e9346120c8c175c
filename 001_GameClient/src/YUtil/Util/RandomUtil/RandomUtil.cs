/*
 * Picks count distinct indices from 0 to total-1 in random order, using a partial Fisher–Yates
 * swap over an index array.
 */
using UnityEngine;

namespace YUtil.Util.RandomUtil
{
    public class RandomUtil
    {
        /// <summary>
        /// 随机选取序列中的数字
        /// </summary>
        /// <param name="total">序列总数</param>
        /// <param name="count">需选取的数量</param>
        /// <returns>选取的序列索引数组</returns>
        public static int[] GetRandomSequence(int total, int count)
        {
            int[] Sequence = new int[total];
            int[] result = new int[count];

            for (int i = 0; i < total; i++)
            {
                Sequence[i] = i;
            }

            int tail = total - 1;

            for (int i = 0; i < count; i++)
            {
                // The integer Random.Range excludes its maximum, so tail+1 lets the tail slot
                // itself be chosen.
                int random = Random.Range(0, tail + 1);
                result[i] = Sequence[random];
                // The tail value moves into the picked slot and the tail shrinks, so a picked
                // index cannot be picked again. For example, with total 5 and random 1: the result
                // gets 1, Sequence[1] becomes 4, and tail becomes 3.
                Sequence[random] = Sequence[tail];
                tail--;
            }
            
            return result;
        }
    }
}
