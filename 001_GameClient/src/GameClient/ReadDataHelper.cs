/*
 * Parses delimited configuration strings into lists: entries are split on '|' and vector
 * coordinates on ','. Every split drops empty entries, so "1||2" gives two items. The string "-1"
 * means no data: always for vectors, and for integers only when AllowNegative1 is false.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GameClient
{
    public class ReadDataHelper
    {
        public static readonly char[] SplitChars = new[] { '|' };
        public static readonly char[] SplitVectorChars = new[] { ',' };
        public static List<int> StringToListInt(string str, bool AllowNegative1 = true)
        {
            // With AllowNegative1 true, "-1" parses to a list holding -1; non-numeric text makes
            // int.Parse throw.
            if (!AllowNegative1 && str == "-1")
            {
                return null;
            }
            var split = str.Split(SplitChars, System.StringSplitOptions.RemoveEmptyEntries);
            var ret = new List<int>();
            foreach (var s in split)
            {
                ret.Add(int.Parse(s));
            }
            return ret;
        }
        public static List<Vector2> StringToListVector2(string str)
        {
            if (str == "-1")
            {
                return null;
            }
            var split = str.Split(SplitChars, System.StringSplitOptions.RemoveEmptyEntries);
            var ret = new List<Vector2>();
            foreach (var s in split)
            {
                var temp = s.Split(SplitVectorChars, System.StringSplitOptions.RemoveEmptyEntries);
                // Each entry needs at least two numbers, read with the invariant culture so a '.'
                // decimal point works on any locale. Extra values are ignored, so "1.5,2|3,4"
                // gives (1.5,2) and (3,4).
                Vector2 newV = new Vector2(float.Parse(temp[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(temp[1], System.Globalization.CultureInfo.InvariantCulture));
                ret.Add(newV);
            }
            return ret;
        }
        public static List<string> StringToListStr(string str)
        {
            var split = str.Split(SplitChars, System.StringSplitOptions.RemoveEmptyEntries);
            return split.ToList();
        }
        public static List<List<int>> StringToListInt2(string str, char[] split1, char[] split2)
        {
            var list = new List<List<int>>();
            // Splits rows on split1 and then numbers on split2; with ';' and ',', "1,2;3" gives
            // [[1,2],[3]].
            var _split = str.Split(split1, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var _s in _split)
            {
                var split = _s.Split(split2, System.StringSplitOptions.RemoveEmptyEntries);
                var _ret = new List<int>();
                foreach (var s in split)
                {
                    _ret.Add(int.Parse(s));
                }
                list.Add(_ret);
            }
            return list;
        }
    }
}
