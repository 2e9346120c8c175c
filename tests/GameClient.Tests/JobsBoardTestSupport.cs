using System.Collections.Generic;
using Game;
using UnityEngine;
using XPlugin.Data.Json;

namespace GameClient.Tests
{
    /// <summary>
    /// The main island's board as TileScene holds it: "GridsItemRoot" with 16 columns of GameManager.COLS
    /// cells (index column*50+row, cell i at world (row, column)), the shipped piece prefab of shape 11 (Scenes/TileScene/Item11),
    /// a camera looking at the board; then the save loaded as LoadingDialog does (MergeForest.InitGame,
    /// GameManager.Initial). Built on HandBuiltAWorld; the runner's synchronization context comes back on dispose.
    /// </summary>
    internal sealed class JobsBoardWorld : System.IDisposable
    {
        // The first area's blocked-cell flood starts from its fixed cell 738 (MergeForestGameModule.GetFirstGridIndex).
        // The real map's rim holds no cells (a cell's missing neighbour is -1 there): the first and last
        // columns and the rows 0, 1, 48, 49 (GridItem.GetAroundGrids) are no cells here either.
        public const int Columns = 16;
        public const int Cells = Columns * GameManager.COLS;

        public readonly HandBuiltAWorld W;
        public readonly GameManager Board;
        private readonly Camera _camera;
        private readonly List<GameObject> _objects = new List<GameObject>();
        private readonly System.Threading.SynchronizationContext _context;

        /// <summary>tables: more tables (MergeItem...); pieces: (cell, type, id, level, its saved goodsInfo or null) put on the board by the save.</summary>
        public JobsBoardWorld(string tables, (int cell, int type, int id, int level, string goods)[] pieces, params string[] modules)
        {
            _context = System.Threading.SynchronizationContext.Current;
            var map = new System.Text.StringBuilder(@"""GoodsMap"": [[""GoodsID"", ""GridIndex"", ""GridArea"", ""IsGrid""]");
            for (int i = 0; i < Cells; i++) map.Append(", [0, ").Append(i).Append(", 0, ").Append(IsCell(i) ? 1 : 0).Append("]");
            map.Append("]");
            W = new HandBuiltAWorld(map + "," + tables, modules);
            W.NewSave("Guide");
            W.Ui();

            var go = new GameObject("GameManager");
            _objects.Add(go);
            Board = go.AddComponent<GameManager>();
            Board.ObjectPool = new GameObject("Pool").AddComponent<PelveLor.Pool>();
            _objects.Add(Board.ObjectPool.gameObject);
            Board.originPos = go.transform;
            Board.itemSpawnPos = go.transform;
            Board.itemPrefab11 = Resources.Load<GameObject>("Scenes/TileScene/Item11");
            _camera = new GameObject("GameCamera").AddComponent<Camera>();
            _objects.Add(_camera.gameObject);
            _camera.transform.position = new Vector3(25, 7, -10);
            _camera.orthographicSize = 30;
            _camera.tag = "MainCamera";
            Board.gameCamera = _camera;
            SmoothFollow.Ins.mainCamera = _camera;
            // The scene's area-lock manager (its own start, which shows the lock icons, not run).
            MapLockCondManager.Ins = W.Inactive<MapLockCondManager>();
            HandBuiltAWorld.Instance(W.Inactive<MergeGiftManager>());
            W.Build("InputManager", "InputManager");
            // The pieces' HUD tips come from the shipped "TipsPrefab/..." files through the scene's TipsManager.
            W.Build("TipsManager", "TipsManager");

            var root = new GameObject("GridsItemRoot");
            _objects.Add(root);
            for (int c = 0; c < Columns; c++)
            {
                var column = new GameObject("Column" + c);
                column.transform.SetParent(root.transform, false);
                for (int r = 0; r < GameManager.COLS; r++)
                {
                    var cell = new GameObject("Grid", typeof(BoxCollider2D)) { tag = "GridItem", layer = 9 };
                    cell.transform.SetParent(column.transform, false);
                    cell.transform.position = new Vector3(r, c, 0);
                    var grid = cell.AddComponent<GridItem>();
                    grid.centerPos = cell.transform.position;
                    grid.Land = new GameObject("Land");
                    grid.Land.transform.SetParent(cell.transform, false);
                    grid.landImage = grid.Land.AddComponent<SpriteRenderer>();
                    Board.AllGridItems.Add(grid);
                }
            }

            // The save: every cell open (area 0 unlocked) and the pieces on theirs.
            var grids = new System.Text.StringBuilder();
            var items = new System.Text.StringBuilder();
            var taken = new Dictionary<int, int>();
            for (int p = 0; p < pieces.Length; p++)
            {
                taken[pieces[p].cell] = p + 1;
                items.Append(items.Length == 0 ? "" : ",").Append("{\"UID\":").Append(p + 1).Append(",\"id\":").Append(pieces[p].id)
                    .Append(",\"level\":").Append(pieces[p].level).Append(",\"shape\":11,\"type\":").Append(pieces[p].type)
                    .Append(",\"nowIndex\":").Append(pieces[p].cell).Append(",\"otherUIds\":[").Append(Links(pieces, p)).Append("],\"goodsInfo\":").Append(pieces[p].goods ?? "{}").Append("}");
            }
            for (int i = 0; i < Cells; i++)
            {
                grids.Append(i == 0 ? "" : ",").Append("\"").Append(i).Append("\":{\"Grid\":").Append(IsCell(i) ? 1 : 0).Append(",\"index\":").Append(i)
                    .Append(taken.TryGetValue(i, out var uid) ? ",\"UID\":" + uid : ",\"Empty\":1").Append("}");
            }
            var save = JObject.Parse("{\"Grids\":{" + grids + "},\"Items\":[" + items + "]}");
            Forest.InitJson(save);
            Forest.InitGame();
            var init = Board.Initial();
            while (init.MoveNext())
            {
            }
        }

        /// <summary>Table ResSprite: the sprite name of each piece id (its picture on the board).</summary>
        public static string Sprites(params int[] ids)
        {
            return @"""ResSprite"": [[""ID"", ""Name""], [" + string.Join("], [", System.Array.ConvertAll(ids, id => id + ", " + id)) + "]]";
        }

        public Client Client => W.Client;
        public MergeForestGameModule Forest => W.Client.MergeForest;

        /// <summary>The save's links of a piece: the like pieces (same type and level) on its four sides.</summary>
        private static string Links((int cell, int type, int id, int level, string goods)[] pieces, int p)
        {
            var links = new List<int>();
            for (int q = 0; q < pieces.Length; q++)
            {
                int d = System.Math.Abs(pieces[q].cell - pieces[p].cell);
                if (q != p && (d == 1 || d == GameManager.COLS) && pieces[q].type == pieces[p].type && pieces[q].level == pieces[p].level)
                    links.Add(q + 1);
            }
            return string.Join(",", links);
        }

        private static bool IsCell(int i)
        {
            int column = i / GameManager.COLS, row = i % GameManager.COLS;
            return column > 0 && column < Columns - 1 && row > 1 && row < GameManager.COLS - 2;
        }

        /// <summary>The piece on a cell (null when empty).</summary>
        public Item At(int cell)
        {
            return Board.AllGridItems[cell].gridInfo.CurrentItem;
        }

        /// <summary>The player's drag of the piece on one cell to another: press, move over, release.</summary>
        public void Drag(int from, int to)
        {
            var item = At(from);
            TouchScreen.Drag(item.gameObject, Board.AllGridItems[to].gameObject);
            while (TouchScreen.Busy)
            {
                EngineHost.Tick(1f / 30);
            }
            EngineHost.Tick(0.5f);
        }

        /// <summary>The player's tap on the piece of a cell (EasyTouch's simple tap on the piece).</summary>
        public void Tap(int cell)
        {
            Input.mousePosition = _camera.WorldToScreenPoint(Board.AllGridItems[cell].transform.position);
            At(cell).SimpleClickByET(new HedgehogTeam.EasyTouch.Gesture());
        }

        /// <summary>
        /// An object built as its prefab holds component T: T's public object references filled with blank
        /// children (EngineHost.Build resolves by name, which is ambiguous once a test has loaded HotFix again).
        /// </summary>
        public T Prefab<T>() where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            _objects.Add(go);
            var component = go.AddComponent<T>();
            foreach (var field in typeof(T).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                if (field.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(field.FieldType)) continue;
                var child = new GameObject(field.Name);
                child.transform.SetParent(go.transform, false);
                field.SetValue(component, field.FieldType == typeof(GameObject) ? (object)child
                    : field.FieldType == typeof(Transform) ? child.transform : child.AddComponent(field.FieldType));
            }
            return component;
        }

        public void Dispose()
        {
            _objects.Reverse();
            foreach (var go in _objects)
                if (go != null) Object.DestroyImmediate(go);
            MapLockCondManager.Ins = null;
            W.Dispose();
            System.Threading.SynchronizationContext.SetSynchronizationContext(_context);
        }
    }
}
