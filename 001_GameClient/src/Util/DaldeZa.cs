/*
 * Gathers client-side helpers, mostly static extension methods, and three small generic data
 * types. ImportMap rebuilds three Tilemaps from per-layer CSV files whose paths come from
 * MakeMapPath, parsing each cell's coordinates with the string-to-vector helpers and loading tiles
 * through UResources. The Load overloads try Resources first and then the asset bundles held by
 * the client's update module. The reflection helpers search the executing assembly, a hot-fix
 * assembly and the loaded assemblies in turn. EventData raises a change callback on every write,
 * ESData adds persistence to that setter, and RandomBuilder picks keys by integer weight.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Reflection;
using UnityEngine;   //方便打印
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using Util.Core.Data;
using XPlugin.Data.Json;
using XPlugin.Security;
using XPlugin.Update;

namespace Util
{
    public static class GALTAVIOUtil
    {
        #region 劫一横添

        /// <summary>
        /// Each layer's CSV is read on its own. A missing file or an unresolved tile name adds a
        /// slash-terminated message to errorMsg and processing goes on, so one failed layer or tile
        /// never stops the rest. All problems are logged together in one error at the end.
        /// </summary>
        public static void ImportMap(string mapName, Tilemap upMap, Tilemap floorMap, Tilemap unlockMap)
        {
            // Starts null so the final check can tell whether anything failed; C# string
            // concatenation treats null as empty, so the first += yields just the message.
            string errorMsg = null;
            // Only the floor layer is cleared before loading; tiles already on upMap and unlockMap
            // stay, and are overwritten only where the CSV sets a cell.
            floorMap.ClearAllTiles();
            // Floor
            string floorPath = MakeMapPath(mapName, "Floor");
            if (floorPath != null)
            {
                var floorReader = new CsvStreamReader(floorPath, Encoding.UTF8);
                // Rows run from 2 up to RowCount inclusive, skipping row 1 as the header; in this
                // layer column 2 holds the tile name and column 3 the cell position as text such
                // as "(3,-2,0)".
                for (int i = 2; i <= floorReader.RowCount; i++) // 忽略第一行
                {
                    var tileName = floorReader[i, 2];
                    var pos = StringToVector3Int(floorReader[i, 3]);
                    var tile = UResources.Load<TileBase>("Tiles/" + tileName);
                    if (tile != null)
                    {
                        floorMap.SetTile(pos, tile);
                    }
                    else
                    {
                        errorMsg += "未找到瓦片:" + tileName + "的资源/";
                    }
                }
            }
            else
            {
                errorMsg += "未找到地图Floor/";
            }

            // Up
            string upPath = MakeMapPath(mapName, "Up");
            if (upPath != null)
            {
                var upReader = new CsvStreamReader(upPath, Encoding.UTF8);
                for (int i = 2; i <= upReader.RowCount; i++) // 忽略第一行
                {
                    var tileName = upReader[i, 2];
                    var itemRot = StringToVector3(upReader[i, 7]);
                    // In the Up layer the cell position comes from column 4, not column 3 as in
                    // Floor, and the tile is loaded as a RuleTile from "RuleTiles/".
                    var pos = StringToVector3Int(upReader[i, 4]);
                    var itemPos = StringToVector3(upReader[i, 5]);
                    var tile = UResources.Load<RuleTile>("RuleTiles/" + tileName);
                    if (tile != null)
                    {
                        upMap.SetTile(pos, tile);
                    }
                    else
                    {
                        errorMsg += "未找到物品:" + tileName + "的预制体/";
                    }
                }
            }
            else
            {
                errorMsg += "未找到地图Up/";
            }

            // Unlock
            string unlockPath = MakeMapPath(mapName, "Unlock");
            if (unlockPath != null)
            {
                var unlockReader = new CsvStreamReader(unlockPath, Encoding.UTF8);
                for (int i = 2; i <= unlockReader.RowCount; i++) // 忽略第一行
                {
                    // In the Unlock layer the name is in column 1, and column 2 packs several
                    // positions separated by "|", for example "(1,2,0)|(1,3,0)"; every position
                    // gets the same tile, whose asset name is the row's name prefixed with "U_".
                    var tileName = unlockReader[i, 1];
                    var poses = unlockReader[i, 2].Split("|");
                    foreach (var s in poses)
                    {
                        var pos = StringToVector3Int(s);
                        var tile = UResources.Load<TileBase>("Tiles/U_" + tileName);
                        if (tile != null)
                        {
                            unlockMap.SetTile(pos, tile);
                        }
                        else
                        {
                            errorMsg += "未找到瓦片:U_" + tileName + "的资源/";
                        }
                    }
                }
            }
            else
            {
                errorMsg += "未找到地图Unlock/";
            }

            if (errorMsg != null)
            {
                Debug.LogError(errorMsg);
            }
        }

        /// <summary>
        /// 打印列表
        /// </summary>
        public static void LogList<T>(this List<T> list)
        {
            // Elements are joined with "->" and the whole chain is written at error level; an
            // empty list logs an empty string, and each element must be non-null because ToString
            // is called on it directly.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                T t = list[i];
                sb.Append(t.ToString());
                if (i != list.Count - 1)
                {
                    sb.Append("->");
                }
            }

            Debug.LogError(sb.ToString());
        }
        /// <summary>
        /// 是否为空
        /// </summary>
        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }
        /// <summary>
        /// 获取所有子对象
        /// </summary>
        /// <returns></returns>
        public static Transform[] GetChildren(this Transform tr)
        {
            // Copies only the direct children, in sibling order; grandchildren are not included,
            // and a transform with no children yields an empty array.
            var cou = tr.childCount;
            Transform[] children = new Transform[cou];
            for (var i = 0; i < cou; i++)
            {
                children[i] = tr.GetChild(i);
            }

            return children;
        }

        public static string GetVector3String(this Vector3 data)
        {
            // The "F" specifier with the invariant culture gives two decimals and a dot separator,
            // e.g. (1, 2.5, -3) becomes "(1.00,2.50,-3.00)", which StringToVector3 can read back.
            return string.Format(CultureInfo.InvariantCulture, "({0:F},{1:F},{2:F})", data.x, data.y, data.z);
        }

        public static Vector3 StringToVector3(string pos)
        {
            // Trims parentheses from both ends, splits on commas and parses the first three parts
            // with the invariant culture, so "(1.5,-2,0)" gives (1.5,-2,0) on any locale; fewer
            // than three parts throws.
            var strings = pos.Trim(new[] { '(', ')' }).Split(",");
            return new Vector3(float.Parse(strings[0], CultureInfo.InvariantCulture),
                float.Parse(strings[1], CultureInfo.InvariantCulture), float.Parse(strings[2], CultureInfo.InvariantCulture));
        }

        public static Vector3Int StringToVector3Int(string pos)
        {
            // Each component is rounded up, not to nearest: "(1.2,-0.5,0)" becomes (2,0,0), so
            // cell coordinates in the map CSVs are meant to be whole numbers.
            return Vector3Int.CeilToInt(StringToVector3(pos));
        }

        /// <summary>
        /// Root folder for the exported map CSVs under StreamingAssets; MakeMapPath appends to it,
        /// so changing it moves every layer file together.
        /// </summary>
        public static string mapPath = Application.streamingAssetsPath + "/Outputs/";

        public static string MakeMapPath(string name, string layer)
        {
            // All letters of the name, wherever they occur, form the prefix and all digits form
            // the number: "subIsland12" with layer "Floor" gives mapPath +
            // "FloorMap/subIsland_Floor_12.csv".
            string sPath = new string(name.Where(char.IsLetter).ToArray()); //subIsland无数字
            string iPath = new string(name.Where(char.IsDigit).ToArray()); //123
            string builder = new StringBuilder()
                .Append(mapPath).Append(layer)
                .Append("Map")
                .Append("/")
                .Append(sPath).Append("_").Append(layer).Append("_").Append(iPath)
                .Append(".csv").ToString();
            return builder;
        }

        public static string ToString<T>(this List<T> list)
        {
            // Joins with plain commas and no spaces; because List<T> has its own instance
            // ToString, a call written as list.ToString() binds to that instance method rather
            // than to this extension.
            var sb = new StringBuilder();
            for (int i = 0; i < list.Count; i++)
            {
                string s = "";
                if (i > 0)
                    s = ",";
                T t = list[i];
                sb.Append(s).Append(t.ToString());
            }

            return sb.ToString();
        }

        public static List<int> ToIntList(this JArray array)
        {
            var res = new List<int>();
            foreach (var j in array)
            {
                // Only number tokens whose text parses as an int are kept; string tokens such as
                // "5" and numbers with fractional text are skipped without error, so the result
                // can be shorter than the array.
                if (j.IsNumber)
                {
                    int num;
                    if (int.TryParse(j.ToString(), out num))
                    {
                        res.Add(num);
                    }
                }
            }

            return res;
        }

        public static List<string> ToStringList(this JArray array)
        {
            var res = new List<string>();
            foreach (var j in array)
            {
                if (j.IsString)
                {
                    res.Add(j.ToString());
                }
            }

            return res;
        }

        public static Type GetType(string nameSpace, string className)
        {
            // Lookup order is the executing assembly, then the hot-fix assembly from
            // GameClient.HotUpdate, then every assembly in the AppDomain, taking the first match;
            // null comes back when none has the full name.
            string name = nameSpace + "." + className;
            Type fullTypeWithAssembly = Assembly.GetExecutingAssembly().GetType(name);
            if (null == fullTypeWithAssembly)
            {
                fullTypeWithAssembly = GameClient.HotUpdate.Ins.hotFixAssembly.GetType(name);
            }

            if (null == fullTypeWithAssembly)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type type = assembly.GetType(name);
                    if (type != null)
                    {
                        fullTypeWithAssembly = type;
                        break;
                    }
                }
            }

            return fullTypeWithAssembly;
        }

        public static Type GetTypeById(int classId)
        {
            // Matches on Type.MetadataToken, which is unique only within a module, so the same id
            // can belong to different types in different assemblies; the executing assembly is
            // preferred, then the first match in AppDomain order.
            Type type = FindTypeById(GetLoadableTypes(Assembly.GetExecutingAssembly()), classId);
            if (type == null)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = FindTypeById(GetLoadableTypes(assembly), classId);
                    if (type != null)
                    {
                        break;
                    }
                }
            }

            return type;
        }

        private static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                // When some types fail to load, each loader exception is logged and the types that
                // did load are returned with their null slots removed, so one broken dependency
                // does not hide a whole assembly.
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                foreach (var exception in ex.LoaderExceptions)
                    Debug.LogError(exception);
                return ex.Types.Where(t => t != null).ToArray();
            }
        }

        private static Type FindTypeById(Type[] types, int classId)
        {
            try
            {
                foreach (Type type in types)
                {
                    if (type.MetadataToken == classId)
                        return type;
                }
            }
            catch (ReflectionTypeLoadException ex)
            {
                foreach (var exception in ex.LoaderExceptions)
                    Debug.LogError(exception);
            }

            return null;
        }

        public static int GetTokenOptIntValue(this JToken token)
        {
            // Numbers go through OptInt with 0 as fallback; strings use int.Parse, so "" gives 0
            // and "12" gives 12 while "1.5" or "abc" throws; tokens of any other kind give 0.
            if (token.IsNumber)
            {
                return token.OptInt(0);
            }

            if (token.IsString)
            {
                var s = token.OptString();
                if (string.IsNullOrEmpty(s))
                    return 0;
                return int.Parse(s);
            }

            return 0;
        }

        public static string GetTokenOptStringValue(this JToken token)
        {
            // Number tokens are read through OptInt, so the text returned is that integer form,
            // not the token's own numeric text.
            if (token.IsNumber)
            {
                return token.OptInt(0).ToString();
            }

            return token.OptString();
        }

        public static List<Vector3Int> GetTilePosListFromString(this string s)
        {
            List<Vector3Int> ret = new List<Vector3Int>();
            // Expects "x,y" pairs without parentheses, separated by "|": "1,2|3,4" gives (1,2,0)
            // and (3,4,0); z is always 0 and any third value is ignored.
            foreach (var s1 in s.Split("|"))
            {
                var s2 = s1.Split(",");
                ret.Add(new Vector3Int(int.Parse(s2[0]), int.Parse(s2[1]), 0));
            }

            return ret;
        }

        public static UnityEngine.Vector3[] Bezier2Path(UnityEngine.Vector3 startPos, UnityEngine.Vector3 controlPos,
            UnityEngine.Vector3 endPos)
        {
            // Samples t at 0.1, 0.2 … 1.0, so the ten points exclude startPos and the last one
            // equals endPos.
            int cnt = 10;
            UnityEngine.Vector3[] path = new UnityEngine.Vector3[cnt];
            for (int i = 1; i <= cnt; ++i)
            {
                float t = (float)i / cnt;
                path[i - 1] = GALTAVIOUtil.Bezier2(startPos, controlPos, endPos, t);
            }

            return path;
        }

        private static UnityEngine.Vector3 Bezier2(UnityEngine.Vector3 startPos, UnityEngine.Vector3 controlPos,
            UnityEngine.Vector3 endPos, float t)
        {
            // Quadratic Bezier: with start (0,0,0), control (1,2,0), end (2,0,0) and t = 0.5 the
            // weights are 0.25, 0.5 and 0.25, giving (1,1,0).
            return (1 - t) * (1 - t) * startPos + 2 * t * (1 - t) * controlPos + t * t * endPos;
        }

        private static UnityEngine.Vector3 Bezier3(UnityEngine.Vector3 startPos, UnityEngine.Vector3 controlPos1,
            UnityEngine.Vector3 controlPos2, UnityEngine.Vector3 endPos, float t)
        {
            // Cubic Bezier with it = 1 - t; the weights it³, 3t·it², 3t²·it and t³ sum to 1, so t
            // = 0 gives startPos and t = 1 gives endPos.
            var it = 1 - t;
            return it * it * it * startPos + 3 * t * it * it * controlPos1 + 3 * t * t * it * controlPos2 +
                   t * t * t * endPos;
        }

        public static UnityEngine.Vector3 ParsePos(this string s)
        {
            if (string.IsNullOrEmpty(s)) return UnityEngine.Vector3.zero;

            var metas = s.RemoveParentheses().Split(",").ToList();
            // Only one missing component is padded, so "(1,2)" becomes (1,2,0), but a single value
            // like "5" still lacks a y and throws.
            if (metas.Count < 3)
            {
                metas.Add("0");
            }

            return new Vector3(float.Parse(metas[0], CultureInfo.InvariantCulture),
                float.Parse(metas[1], CultureInfo.InvariantCulture), float.Parse(metas[2], CultureInfo.InvariantCulture));
        }

        public static UnityEngine.Vector2 ParsePosVector2(this string s)
        {
            if (string.IsNullOrEmpty(s)) return UnityEngine.Vector2.zero;
            var metas = s.RemoveParentheses().Split(",").ToList();
            // Only the first two components are read, so "(1,2,3)" gives (1,2).
            return new Vector2(float.Parse(metas[0], CultureInfo.InvariantCulture),
                float.Parse(metas[1], CultureInfo.InvariantCulture));
        }

        public static Vector3Int ParsePosInt(this string s)
        {
            if (string.IsNullOrEmpty(s)) return Vector3Int.zero;

            var metas = s.RemoveParentheses().Split(",").ToList();
            if (metas.Count < 3)
            {
                metas.Add("0");
            }

            // Uses int.Parse, so every component must be a whole number; "1.5" throws.
            return new Vector3Int(int.Parse(metas[0]), int.Parse(metas[1]), int.Parse(metas[2]));
        }

        public static Vector2Int? OptVector2Int(this string s)
        {
            // Returns null for empty input, letting callers tell a missing value apart from (0,0);
            // a non-empty string must hold at least two integers.
            if (string.IsNullOrEmpty(s)) return null;
            var metas = s.RemoveParentheses().Split(",").ToList();
            return new Vector2Int(int.Parse(metas[0]), int.Parse(metas[1]));
        }

        public static Vector3Int? OptVector3Int(this string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            return s.ParsePosInt();
        }

        public static Quaternion ParseRotation(this string s)
        {
            // The four components are taken as x, y, z, w in that order and are not normalized;
            // empty input gives the identity rotation.
            if (string.IsNullOrEmpty(s)) return Quaternion.identity;
            var metas = s.RemoveParentheses().Split(",");
            return new Quaternion(
                float.Parse(metas[0], CultureInfo.InvariantCulture),
                float.Parse(metas[1], CultureInfo.InvariantCulture),
                float.Parse(metas[2], CultureInfo.InvariantCulture),
                float.Parse(metas[3], CultureInfo.InvariantCulture)
            );
        }

        public static string RemoveParentheses(this string s)
        {
            // Trim removes every leading and trailing parenthesis, so "((1,2))" also becomes
            // "1,2"; parentheses inside the string are kept.
            return s.Trim(new char[]
            {
                '(', ')'
            });
        }

        public static Vector3Int IdToVector3Int(this string id)
        {
            // The id is two three-digit fields, each offset by 100: "097125" gives (-3,25,0);
            // characters after the sixth are ignored and a shorter id throws.
            string xStr = id.Substring(0, 3);
            string yStr = id.Substring(3, 3);
            return new Vector3Int(int.Parse(xStr) - 100, int.Parse(yStr) - 100, 0);
        }

        public static float GetPercentValue(this int value)
        {
            // Treats the int as hundredths, e.g. 25 gives 0.25.
            return value / 100f;
        }

        public static string Vector3IntToId(this Vector3Int pos)
        {
            // Inverse of IdToVector3Int: (-3,25,z) gives "097125" and z is dropped; only x and y
            // from -100 to 899 produce exactly three digits each and so round-trip.
            var xStr = (pos.x + 100).ToString().PadLeft(3, '0');
            var yStr = (pos.y + 100).ToString().PadLeft(3, '0');
            return xStr + yStr;
        }

        public static void MakeAdaptiveLabel(string s)
        {
            // Measures the text with the current skin's label style and fixes the label width to
            // it; like any GUILayout call it must run inside OnGUI.
            GUIContent text = new GUIContent(s);
            Vector2 dims = GUI.skin.label.CalcSize(text);
            GUILayout.Label(text, GUILayout.Width(dims.x));
        }

        public static GameObject FindObjectInDontDestroyOnLoadByPath(string path)
        {
            var pathArr = path.Split('/');
            // Unity gives no direct handle to the DontDestroyOnLoad scene, so a temporary object
            // is moved there, its scene is read, and the object is destroyed at once.
            var temp = new GameObject();
            UnityEngine.Object.DontDestroyOnLoad(temp);
            var ddolScene = temp.scene;
            UnityEngine.Object.DestroyImmediate(temp);
            // The loop runs one past sceneCount: indexes below it visit the loaded scenes, and the
            // extra pass visits the DontDestroyOnLoad scene captured above.
            for (int i = 0; i <= SceneManager.sceneCount; i++)
            {
                var scene = i < SceneManager.sceneCount ? SceneManager.GetSceneAt(i) : ddolScene;
                if (scene.isLoaded && scene.IsValid())
                {
                    var rootGos = scene.GetRootGameObjects();
                    foreach (var rootGo in rootGos)
                    {
                        // Only roots living in the DontDestroyOnLoad scene are considered, so
                        // objects with the same path in ordinary scenes are never returned; for
                        // "Root/A/B" the root must be named "Root", then A and B are found level
                        // by level with Transform.Find.
                        if (rootGo.scene.name == "DontDestroyOnLoad" && rootGo.name == pathArr[0])
                        {
                            var current = rootGo.transform;
                            for (int j = 1; j < pathArr.Length; j++)
                            {
                                current = current.Find(pathArr[j]);
                                if (current == null)
                                    break;
                            }

                            // When a child step is missing, the search moves on to the next root
                            // of the same name, and null is returned only after every candidate
                            // fails.
                            if (current != null)
                            {
                                return current.gameObject;
                            }
                        }
                    }
                }
            }

            return null;
        }


        public static object RaycastToFind(this Vector3 pos, RaycastFindOption option)
        {
            // pos is a screen position; the ray's origin is used as a 2D world point, and
            // RaycastAll with a zero direction returns the colliders overlapping that point.
            Ray ray = Camera.main.ScreenPointToRay(pos);
            var hits = Physics2D.RaycastAll(new Vector2(ray.origin.x, ray.origin.y), Vector2.zero, Mathf.Infinity);
            object res = null;
            switch (option)
            {
                case RaycastFindOption.Obstacle:
                    List<GameClient.ObstacleBase> obstacleBases = new List<GameClient.ObstacleBase>();
                    foreach (var hit in hits)
                    {
                        GameClient.ObstacleBase obstacleBase = hit.transform.GetComponent<GameClient.ObstacleBase>();
                        if (obstacleBase != null && obstacleBase.SRenderer != null)
                        {
                            obstacleBases.Add(obstacleBase);
                        }
                    }

                    // Candidates are sorted by their renderer's sortingOrder, ascending, and the
                    // last one is taken, so the obstacle drawn on top wins; obstacles without a
                    // renderer are ignored.
                    obstacleBases.Sort((l, r) => { return l.SRenderer.sortingOrder.CompareTo(r.SRenderer.sortingOrder); });
                    if (obstacleBases.Count > 0)
                        res = obstacleBases[obstacleBases.Count - 1];
                    break;
                case RaycastFindOption.Npc:
                    Game.NpcBehaviour npcBehaviour = null;
                    foreach (var hit in hits)
                    {
                        // For NPCs the first hit, in RaycastAll's order, that carries an
                        // NpcBehaviour is returned, with no sorting.
                        npcBehaviour = hit.transform.GetComponent<Game.NpcBehaviour>();
                        if (npcBehaviour != null)
                        {
                            res = npcBehaviour;
                            break;
                        }
                    }

                    break;
            }

            // The result is an ObstacleBase, an NpcBehaviour or null, typed as object, so callers
            // cast according to the option they passed.
            return res;
        }

        public static Vector3Int ToVector3Int(this Vector2Int v)
        {
            return new Vector3Int(v.x, v.y, 0);
        }

        public static Vector2Int ToVector2Int(this Vector3Int v)
        {
            return new Vector2Int(v.x, v.y);
        }


        public static void SetAndSaveLocalUploadTime(GameClient.ObserveType type)
        {
            GameClient.BaseModule module = null;
            if (GameClient.Client.Ins == null)
                return;

            // Each ObserveType maps to one module on the client; a type with no case leaves module
            // null and the call is skipped silently, so a new ObserveType needs its own case here.
            switch (type)
            {
                case GameClient.ObserveType.Subisland:
                    module = GameClient.Client.Ins.SubIsland;
                    break;
                case GameClient.ObserveType.SubPlayer:
                    module = GameClient.Client.Ins.SubPlayer;
                    break;
                case GameClient.ObserveType.SubStory:
                    module = GameClient.Client.Ins.SubStory;
                    break;
                case GameClient.ObserveType.SubStamina:
                    module = GameClient.Client.Ins.SubStamina;
                    break;
                case GameClient.ObserveType.SubTask:
                    module = GameClient.Client.Ins.SubTask;
                    break;
                case GameClient.ObserveType.SubBag:
                    module = GameClient.Client.Ins.SubBag;
                    break;
                case GameClient.ObserveType.SubExShopItem:
                    module = GameClient.Client.Ins.SubExShopItem;
                    break;
                case GameClient.ObserveType.SubGuide:
                    module = GameClient.Client.Ins.SubGuide;
                    break;
                case GameClient.ObserveType.Mail:
                    module = GameClient.Client.Ins.Mail;
                    break;
                case GameClient.ObserveType.Home:
                    module = GameClient.Client.Ins.Home;
                    break;
                case GameClient.ObserveType.Home_Friend:
                    module = GameClient.Client.Ins.Friend;
                    break;
                case GameClient.ObserveType.Main_Game:
                    module = GameClient.Client.Ins.Game;
                    break;
                case GameClient.ObserveType.Main_Item:
                    module = GameClient.Client.Ins.Item;
                    break;
                case GameClient.ObserveType.Main_Bag:
                    module = GameClient.Client.Ins.Bag;
                    break;
                case GameClient.ObserveType.Main_Experience:
                    module = GameClient.Client.Ins.Experience;
                    break;
                case GameClient.ObserveType.Main_Player:
                    module = GameClient.Client.Ins.Player;
                    break;
                case GameClient.ObserveType.Main_Guide:
                    module = GameClient.Client.Ins.Guide;
                    break;
                case GameClient.ObserveType.Main_SpriteMap:
                    module = GameClient.Client.Ins.SpriteMap;
                    break;
                case GameClient.ObserveType.Main_MergeForest:
                    module = GameClient.Client.Ins.MergeForest;
                    break;
                case GameClient.ObserveType.Main_Worker:
                    module = GameClient.Client.Ins.Worker;
                    break;
                case GameClient.ObserveType.Main_Reward:
                    module = GameClient.Client.Ins.Reward;
                    break;
                case GameClient.ObserveType.Main_TerrainBuilding:
                    module = GameClient.Client.Ins.TerrainBuilding;
                    break;
                case GameClient.ObserveType.Main_Order:
                    module = GameClient.Client.Ins.Order;
                    break;
                case GameClient.ObserveType.Main_Book:
                    module = GameClient.Client.Ins.Book;
                    break;
                case GameClient.ObserveType.Main_Box:
                    module = GameClient.Client.Ins.Box;
                    break;
                case GameClient.ObserveType.Main_Build:
                    module = GameClient.Client.Ins.Build;
                    break;
                case GameClient.ObserveType.Main_Tasks:
                    module = GameClient.Client.Ins.Tasks;
                    break;
                case GameClient.ObserveType.Main_Shop:
                    module = GameClient.Client.Ins.Shop;
                    break;
                case GameClient.ObserveType.Main_MapLockCond:
                    module = GameClient.Client.Ins.MapLockCond;
                    break;
                case GameClient.ObserveType.Main_MineralDep:
                    module = GameClient.Client.Ins.MineralDep;
                    break;
                case GameClient.ObserveType.Main_Physical:
                    module = GameClient.Client.Ins.Physical;
                    break;
                case GameClient.ObserveType.Main_Flotage:
                    module = GameClient.Client.Ins.Flotage;
                    break;
                case GameClient.ObserveType.Main_Activity:
                    module = GameClient.Client.Ins.Activity;
                    break;
                case GameClient.ObserveType.Main_PassCardModule:
                    module = GameClient.Client.Ins.PassCardModule;
                    break;
                case GameClient.ObserveType.Main_WorldTree:
                    module = GameClient.Client.Ins.WorldTree;
                    break;
                case GameClient.ObserveType.Main_VIP:
                    module = GameClient.Client.Ins.VIP;
                    break;
            }

            if (module != null)
                GameClient.Client.Ins.SetAndSaveLocalUploadTime(module);
        }

        public static T Load<T>(string path) where T : UnityEngine.Object
        {
            return Load<T>(path, "");
        }

        /// <summary>
        /// Without a bundle index: Resources with the bare path first, then every bundle in key
        /// order (ModUpdate.abKeys) with path + extension; an error is logged when all miss.
        /// </summary>
        public static T Load<T>(string path, string extension) where T : UnityEngine.Object
        {
            T res = Resources.Load<T>(path);
            if (res != null)
                return res;
            var updateIns = GameClient.Client.Ins.Update;
            for (int i = 0; i < GameClient.ModUpdate.abKeys.Length; i++)
            {
                // For each index the locally loaded bundle is asked before the one held in the
                // update module's downloaded dictionary, and the first non-null asset ends the
                // search.
                AssetBundle ab = updateIns.GetLocalAb(i);
                if (ab != null)
                {
                    res = ab.LoadAsset<T>(path + extension);
                    if (res != null)
                        return res;
                }
                ab = updateIns.GetAssetBundleFromDic(i);
                if (ab != null)
                {
                    res = ab.LoadAsset<T>(path + extension);
                    if (res != null)
                        return res;
                }
            }
            Debug.LogError("未找到资源：" + path);
            return null;
        }

        public static T Load<T>(string path, string suffix, int assetBundleIndex) where T : UnityEngine.Object
        {
            // Unlike the two-argument overload, this one checks only the bundle at
            // assetBundleIndex after Resources.
            UnityEngine.Object res = default(T);
            //首先从resources中读取
            res = Resources.Load<T>(path);
            if (res != null)
            {
                return res as T;
            }

            return LoadFromAB<T>(path, suffix, assetBundleIndex);
        }

        public static T LoadFromAB<T>(string path, string suffix, int assetBundleIndex) where T : UnityEngine.Object
        {
            UnityEngine.Object res = default(T);
            // Returns null without logging when the client or its update module is not available
            // yet.
            if (GameClient.Client.Ins == null || GameClient.Client.Ins.Update == null)
                return res as T;
            var updateIns = GameClient.Client.Ins.Update;
            //从本地已经加载AB中查找
            AssetBundle ss = updateIns.GetLocalAb(assetBundleIndex);
            if (ss != null)
            {
                res = ss.LoadAsset<T>(path + suffix);
                if (res != null)
                    return res as T;
            }

            //从cdn已读取的ab中查找
            AssetBundle assetBundle = updateIns.GetAssetBundleFromDic(assetBundleIndex);
            // The downloaded bundle is consulted only when the local one is missing or lacks the
            // asset; an error is logged when both miss, including when neither bundle exists.
            if (assetBundle != null)
            {
                res = assetBundle.LoadAsset<T>(path + suffix);
            }

            if (res == null)
            {
                Debug.LogError("未找到资源：" + path);
            }

            return res as T;
        }

        public static string GetJsonStringForCSV(this string s)
        {
            // Null, empty or key-less JSON returns a bare {} with no surrounding quotes.
            if (String.IsNullOrEmpty(s)) return "{}";

            JObject iParameterJson = JObject.Parse(s);
            if (!iParameterJson.Keys.Any()) return "{}";

            var sb = new StringBuilder();
            // Builds a quoted CSV cell: the whole object is wrapped in quotes and every key and
            // value in doubled quotes, so key a with value text v becomes ""a"":""v"", and every
            // value is written as a quoted string.
            sb.Append("\"{");
            foreach (var k in iParameterJson.Keys)
            {
                sb.Append("\"\"").Append(k).Append("\"\"").Append(":")
                    .Append("\"\"").Append(iParameterJson[k]).Append("\"\"").Append(",");
            }

            // Drops the comma after the last pair; the Keys.Any check above guarantees there is at
            // least one.
            sb.Remove(sb.Length - 1, 1); //去除,
            sb.Append("}\"");
            return sb.ToString();
        }

        
        public static UnityEngine.Vector2 MakeRandomV2(Vector2 difference)
        {
            var rand = new System.Random();
            // type is the first value r in [0,1); the second value is drawn so that its distance
            // from r lies between difference.x and difference.y, clamped to [0,1].
            var type = rand.NextDouble();
            var minY = Math.Max(0, type - difference.y);
            var minX = Math.Max(0, type - difference.x);
            var maxX = Math.Min(1, type + difference.x);
            var maxY = Math.Min(1, type + difference.y);
            double min, max;
            // If r + dy passes 1, the second value must lie below r, between max(0, r-dy) and
            // max(0, r-dx); dx 0.1, dy 0.3 and r 0.8 give [0.5,0.7).
            if (type + difference.y > 1)
            {
                min = minY;
                max = minX;
            }
            else if (type - difference.y < 0)
            {
                // If r - dy is below 0, the second value must lie above r, between r+dx and r+dy
                // clamped to 1; r 0.1 gives [0.2,0.4).
                min = maxX;
                max = maxY;
            }
            else
            {
                // When both sides fit, a coin flip chooses below or above r.
                if (rand.NextDouble() < 0.5f)
                {
                    min = minY;
                    max = minX;
                }
                else
                {
                    min = maxX;
                    max = maxY;
                }
            }

            // range is uniform between min and max; the smaller of r and range becomes x and the
            // other becomes y, so the result always has x ≤ y.
            double range = rand.NextDouble() * (max - min) + min;
            var x = Math.Min(type, range);
            var y = x.Equals(type) ? range : type;
            return new UnityEngine.Vector2((float)x, (float)y);
        }

        public static float ParseFloat(this string s)
        {
            // Always uses the invariant culture, so "1.5" parses the same on any locale, and a
            // comma decimal separator throws.
            return
                float.Parse(s,
                    CultureInfo.InvariantCulture);
        }

        public static float GenerateRandomFloat(float min, float max, float tar, float minDiff)
        {
            // Allowed values form two intervals, [min, tar-minDiff] and [tar+minDiff, max]; min 0,
            // max 10, tar 2 and minDiff 3 leave only [5,10], because the left interval would end
            // at -1.
            float n1 = min;
            float n2 = tar - minDiff;
            float n3 = tar + minDiff;
            float n4 = max;
            bool smallLeft = n2 >= n1;
            bool smallRight = n4 >= n3;
            if (smallLeft && smallRight)
            {
                // When both intervals exist, each is picked with probability one half regardless
                // of their lengths, so values in the shorter interval are more likely per unit.
                if (UnityEngine.Random.value < 0.5f)
                {
                    return UnityEngine.Random.Range(n1, n2);
                }
                else
                {
                    return UnityEngine.Random.Range(n3, n4);
                }
            }
            else if (smallLeft)
            {
                return UnityEngine.Random.Range(n1, n2);
            }
            else if (smallRight)
            {
                return UnityEngine.Random.Range(n3, n4);
            }
            else
            {
                // With neither interval available, the error is logged and min is returned.
                Debug.LogError($"没有合适的随机数:大于{min},小于{max},与{tar}的距离大于{minDiff},将返回{min}");
                return min;
            }
        }

        /// <summary>
        /// 根据权重取得随机值，item.Item1为权重0-1
        /// </summary>
        /// <param name="list"></param>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static T GetRandomValueWithWeight<T>(this List<(float, T)> list)
        {
            // Walks the cumulative weights against a uniform draw in [0,1): with weights 0.2 A,
            // 0.5 B, 0.3 C, a draw of 0.6 passes A at 0.2 and stops at B at 0.7.
            var next = (float)(new System.Random()).NextDouble();
            float sum = 0;
            foreach ((float, T) item in list)
            {
                sum += item.Item1;
                if (sum >= next) return item.Item2;
            }

            // When the weights add up to less than the draw, the last entry is returned; an empty
            // list throws here.
            return list[list.Count - 1].Item2;
        }

        /// <summary>
        /// 获得文件md5值
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetMd5(string path)
        {
            System.Security.Cryptography.HashAlgorithm hashAlgorithm =
                new System.Security.Cryptography.MD5CryptoServiceProvider();
            System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Open);
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
            byte[] hashBytes = hashAlgorithm.ComputeHash(file);
            hashAlgorithm.Dispose();
            file.Close();
            StringBuilder sb = new StringBuilder();
            // Output is the file name cut before ".dll", a colon, then each hash byte as a decimal
            // number with no separator or padding, ending in a newline; a name without ".dll"
            // makes IndexOf return -1 and Substring throw.
            sb.Append(fileInfo.Name.Substring(0, fileInfo.Name.IndexOf(".dll")) + ":");
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i]);
            }

            sb.Append("\n");
            return sb.ToString();
        }

        public static string GetDescription(Enum value)
        {
            // Reads the DescriptionAttribute from the enum field named by value.ToString(),
            // falling back to that name; a value that matches no single named member, such as a
            // combined flags value, finds no field and throws.
            var attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute),
                    false);
            return attributes.Length != 0 ? attributes[0].Description : value.ToString();
        }

        public static string[] GetDescriptions<T>() where T : Enum
        {
            // 确保泛型类型必须是枚举类型
            Type enumType = typeof(T);
            // The Enum constraint still admits System.Enum itself, which is not an enum type,
            // hence this runtime check.
            if (!enumType.IsEnum)
            {
                throw new ArgumentException("类型必须是枚举");
            }

            // Descriptions come out in Enum.GetValues order, which follows the members' underlying
            // values rather than declaration order.
            return Enum.GetValues(enumType)
                .Cast<Enum>()
                .Select(GetDescription)
                .ToArray();
        }

        public static List<int> ToIntList(this string s)
        {
            List<int> ret = new List<int>();
            // Parts that are not integers are skipped, so "1, x,3" gives [1,3] and an empty string
            // gives an empty list.
            foreach (var s1 in s.Split(","))
            {
                int i;
                if (int.TryParse(s1, out i))
                {
                    ret.Add(i);
                }
            }
            return ret;
        }

        public static int ToInt(this Enum e)
        {
            // Convert.ToInt32 throws for enum values outside the int range, as can happen with
            // long-based enums.
            return Convert.ToInt32(e);
        }

        public static T ToEnum<T>(this int i) where T : Enum
        {
            // Any int is accepted, including ones with no named member, so the result may not be a
            // defined value of T.
            return (T)Enum.ToObject(typeof(T), i);
        }

        public static (int, int) GetIntTuple(this string s, string splitPattern)
        {
            // Only the first two parts are read: "3_5" split on "_" gives (3,5); fewer than two
            // parts throws.
            var arr = s.Split(splitPattern);
            return (int.Parse(arr[0]), int.Parse(arr[1]));
        }


        #endregion
    }
}

namespace Util.Core.Data
{
    /// <summary>
    /// 事件订阅
    /// _value对值进行了封装，在更改值后，会触发OnValueChange事件
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EventData<T>
    {
        /// <summary>
        /// Backing value; writing it directly skips OnValueChange, so changes go through Value.
        /// </summary>
        private T _value;
        /// <summary>
        /// Public delegate field invoked with the old value first and the new value second; null
        /// means no subscribers.
        /// </summary>
        public Action<T, T> OnValueChange;

        public T Value
        {
            get => _value;
            set
            {
                var oldValue = _value;
                _value = value;
                // Fires on every assignment, even when the new value equals the old one.
                OnValueChange?.Invoke(oldValue, _value);
            }
        }
    }
}



namespace _UI.Scripts.Util.Core
{
    /// <summary>
    /// 数据基类，在数据值改变时，会自动保存到本地
    /// </summary>
    public abstract class ESData<T> : global::Util.Core.Data.EventData<T>
    {
        /// <summary>
        /// Read by the Value setter on each write; turning it off stops saving but not
        /// OnValueChange.
        /// </summary>
        public bool AutoSave;

        public string Name { get; private set; }

        /// <summary>
        /// 创建EsData实例时，会优先读取数据进行初始化，若无对应数据，则使用defaultValue初始化
        /// </summary>
        /// <param name="name">和本地存储的key相同</param>
        /// <param name="defaultValue"></param>
        /// <param name="autoSave">在值改变时，是否自动保存</param>
        public ESData(string name, T defaultValue, bool autoSave = true)
        {
            // Name and AutoSave are set before any Load or Save call because those run from this
            // base constructor, before the derived constructor body, so derived implementations
            // cannot rely on fields that body sets.
            Name = name;
            AutoSave = autoSave;
            // A stored key is loaded through base.Value, which raises OnValueChange but does not
            // save back; without one, the default goes through the hiding Value setter and is
            // saved immediately when AutoSave is on.
            if (PlayerPrefsAES.hasKey(name))
                base.Value = Load();
            else
                Value = defaultValue;
        }

        /// <summary>
        /// Hides EventData.Value with new rather than overriding it, so a write through a reference
        /// typed as EventData&lt;T&gt; skips the save.
        /// </summary>
        public new T Value
        {
            get => base.Value;
            set
            {
                base.Value = value;
                if (AutoSave)
                    Save();
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public abstract void Save();

        /// <summary>
        /// 读取数据
        /// </summary>
        /// <returns></returns>
        public abstract T Load();
    }

    /// <summary>
    /// 随机构造器，用于根据权重生成随机数
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RandomBuilder<T>
    {
        //存储数轴的格子起点
        private SortedDictionary<int, T> _axis;
        /// <summary>
        /// Total of all positive weights; GetNext draws below it.
        /// </summary>
        private int _maxPoint;

        /// <summary>
        /// 实例化随机构造器
        /// </summary>
        /// <param name="config">键：随机值，右：权重</param>
        public RandomBuilder(Dictionary<T, int> config)
        {
            // Keys are running totals marking each value's upper bound: {A:2, B:0, C:3} gives
            // {2:A, 5:C} with _maxPoint 5; zero weights are skipped so they can never be picked,
            // and values follow the dictionary's enumeration order.
            _axis = new SortedDictionary<int, T>();
            int p = 0;
            foreach (var configPair in config)
            {
                if (configPair.Value == 0)
                    continue;
                p += configPair.Value;
                _axis.Add(p, configPair.Key);
            }

            _maxPoint = p;
        }

        /// <summary>
        /// 根据权重获取下个值
        /// </summary>
        /// <returns></returns>
        public T GetNext()
        {
            // Integer Random.Range excludes the max, so in that example next is 0 to 4: 0 and 1
            // map to A, and 2 to 4 map to C, each value's chance being its weight over the total.
            int next = UnityEngine.Random.Range(0, _maxPoint);
            int last = 0;
            int current = 0;
            foreach (var item in _axis)
            {
                current = item.Key;
                if (next >= last && next < current)
                    return item.Value;
                last = item.Key;
            }

            // Reached when no positive weight was given, since the axis is then empty.
            throw new Exception("产生器逻辑出错");
        }
    }
}
