/*
 * Converts sets, colors, vectors, lists and dictionaries into JSON arrays built with JArray.From,
 * turning each dictionary into an array of objects with one field for the key and one for the
 * value. It also holds a small helper that claims the first free slot in a four-entry sequence
 * array.
 */
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data;
using XPlugin.Data.Json;

public static class ExtensionMethods
{
    #region Json返回类型

    public static JToken ToJson(this HashSet<string> strings)
    {
        return JArray.From(strings, s => s);
    }
    public static JToken ToJson(this HashSet<int> themes)
    {
        return JArray.From(themes, theme => theme);
    }
    // 将 Color 转换为 JToken
    public static JToken ToJson(this Color color)
    {
        return new JArray
        {
            color.r,
            color.g,
            color.b
        };
    }
    // 将 Vector 转换为 JToken
    public static JToken ToJson(this Vector2Int vector)
    {
        return new JArray
        {
            vector.x,
            vector.y
        };
    }

    // 将List转换为JToken
    public static JToken ListToJson<T>(this List<T> list) where T : IToJson
    {
        return JArray.From(list);
    }

    public static JToken ToJson(this Dictionary<int, bool> map)
    {
        return JArray.From(map, pair => new JObject
        {
            { "levelId", pair.Key },
            { "isLocked", pair.Value },
        });
    }
    /// <summary>
    /// Each key becomes one object whose "levelList" is a nested array copied from that key's list.
    /// </summary>
    public static JToken ToJson(this Dictionary<int, List<int>> diff2Index)
    {
        return JArray.From(diff2Index, pair => new JObject
        {
            { "gameDiff", pair.Key },
            {
                "levelList",
                JArray.From(pair.Value, levelList => levelList)
            },
        });
    }
    public static JToken ToJson(this Dictionary<int, int> gameDiffAndMaxLevel)
    {
        return JArray.From(gameDiffAndMaxLevel, pair => new JObject
        {
            { "gameDiff", pair.Key },
            { "maxLevel", pair.Value },
        });
    }
    /// <summary>
    /// Has a different name from the Dictionary&lt;int, int&gt; ToJson above because C# cannot
    /// overload two methods on the same parameter type, and it writes "lastInIn" instead of
    /// "maxLevel".
    /// </summary>
    public static JToken ToJsonDic(this Dictionary<int, int> gameDiffLastIn)
    {
        return JArray.From(gameDiffLastIn, pair => new JObject
        {
            { "gameDiff", pair.Key },
            { "lastInIn", pair.Value },
        });
    }

    public static JToken DicToJson(this Dictionary<int, int[]> gameDiffDict)
    {
        return JArray.From(gameDiffDict, pair => new JObject
        {
            { "GameDiff", pair.Key },
            {"lastInAndMaxIndex", JArray.From(pair.Value, b=> b) }
        });
    }



    #endregion


    #region 算法相关
    /// <summary>
    /// Looks only at the first four entries and changes the passed array in place, so it needs at
    /// least four elements. The first zero at index i becomes i + 1 and that value is returned. For
    /// [1, 2, 0, 0], index 2 becomes 3 and 3 is returned. If none of the four is zero, the array is
    /// left as it is and 0 is returned.
    /// </summary>
    public static int GetCutSeqIndex(int[] seqArray)
    {
        int returnValue = 0;
        for (int i = 0; i < 4; i++)
        {
            if (seqArray[i] == 0)
            {
                seqArray[i] = i + 1;
                returnValue = seqArray[i];
                break;
            }
        }
        return returnValue;
    }

    #endregion
}
