/*
 * String helpers. BreakLongString inserts a break character wherever a running width passes
 * lineLength, counting characters from U+4E00 to U+9FA5 as two units and all others as one.
 * Replace is a thin wrapper over string.Replace.
 */
using System.Collections;
using System.Text;

namespace YUtil.Util.StringUtil
{
    /// <summary>
    /// 字符串通用工具类
    /// </summary>
    public class StringUtility
    {
        /// <summary>
        /// 打断长字符串
        /// </summary>
        /// <param name="SubjectString">主字符串</param>
        /// <param name="lineLength">每行长度</param>
        /// <param name="symbol">要插入的换行符</param>
        /// <returns>返回插入换行符后的字符串</returns>
        public static string BreakLongString(string SubjectString, int lineLength, char symbol)
        {
            StringBuilder longString = new StringBuilder(SubjectString);
            int i = 0;
            foreach (object o in buildInsertIndexList(SubjectString, lineLength))
            {
                // Each earlier insertion shifts later positions right by one, so i adds the number
                // of characters inserted so far.
                longString.Insert((int)o + i, symbol);
                i++;
            }
            return longString.ToString();
        }

        /// <summary>
        /// 替换所有指定符的字符串
        /// </summary>
        public static string Replace(string ori_str,string before,string after)
        {
            // string.Replace throws if before is null or empty.
            ori_str = ori_str.Replace(before, after);
            return ori_str;
        }

        private static bool IsChinese(char c)
        {
            return c >= 0x4E00 && c <= 0x9FA5;
        }

        private static ArrayList buildInsertIndexList(string str, int maxLen)
        {
            int currLen = 0;
            ArrayList arr = new ArrayList();
            // Counting starts at index 1, so the first character adds no width and a break never
            // goes before it.
            for (int i = 1; i < str.Length; i++)
            {
                if (IsChinese(str[i]))
                {
                    currLen += 2;
                }
                else
                {
                    currLen += 1;
                }
                if (currLen > maxLen)
                {
                    // The counter restarts at zero even though str[i] was already counted. For
                    // example, with maxLen 3, "abcdef" reaches width 4 at 'e' and gets the symbol
                    // inserted at index 4, giving "abcd" + symbol + "ef".
                    currLen = 0;
                    arr.Add(i);
                }
            }
            return arr;
        }
    }
}
