// Stand-in for Unity's UnityEngine.Tilemaps (Tilemap, TileBase), GridLayout and the 2D Tilemap Extras RuleTile
// (engine host / package, not rebuilt). A tilemap keeps its tiles by cell; a RuleTile with a default GameObject gets
// an instance of it at the cell's centre, as Unity spawns it. Cell/world conversion is computed for a rectangular
// or isometric grid of cellSize. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Tilemaps;

namespace UnityEngine
{
    public class GridLayout : Behaviour
    {
        public enum CellLayout { Rectangle = 0, Hexagon = 1, Isometric = 2, IsometricZAsY = 3 }

        public Vector3 cellSize { get; set; } = new Vector3(1f, 1f, 0f);
        public CellLayout cellLayout { get; set; } = CellLayout.Rectangle;

        /// <summary>The cell's origin corner (bottom-left, or the bottom corner of an isometric diamond) in world space.</summary>
        public Vector3 CellToWorld(Vector3Int cellPosition) { return transform.TransformPoint(CellToLocal(cellPosition)); }

        public Vector3 CellToLocal(Vector3Int c)
        {
            Vector3 s = cellSize;
            if (cellLayout == CellLayout.Isometric || cellLayout == CellLayout.IsometricZAsY)
                return new Vector3((c.x - c.y) * s.x * 0.5f, (c.x + c.y) * s.y * 0.5f, c.z * s.z);
            return new Vector3(c.x * s.x, c.y * s.y, c.z * s.z);
        }

        public Vector3 GetCellCenterWorld(Vector3Int position)
        {
            Vector3 s = cellSize;
            Vector3 centre = cellLayout == CellLayout.Rectangle ? new Vector3(s.x * 0.5f, s.y * 0.5f, 0f) : new Vector3(0f, s.y * 0.5f, 0f);
            return transform.TransformPoint(CellToLocal(position) + centre);
        }

        public Vector3Int WorldToCell(Vector3 worldPosition)
        {
            Vector3 l = transform.InverseTransformPoint(worldPosition);
            Vector3 s = cellSize;
            int z = s.z == 0f ? 0 : Mathf.FloorToInt(l.z / s.z);
            if (cellLayout == CellLayout.Isometric || cellLayout == CellLayout.IsometricZAsY)
            {
                float a = s.x == 0f ? 0f : l.x / (s.x * 0.5f), b = s.y == 0f ? 0f : l.y / (s.y * 0.5f);
                return new Vector3Int(Mathf.FloorToInt((a + b) * 0.5f), Mathf.FloorToInt((b - a) * 0.5f), z);
            }
            return new Vector3Int(s.x == 0f ? 0 : Mathf.FloorToInt(l.x / s.x), s.y == 0f ? 0 : Mathf.FloorToInt(l.y / s.y), z);
        }
    }

    /// <summary>A rule tile from the 2D Tilemap Extras package: only its defaults are kept.</summary>
    public class RuleTile : TileBase
    {
        public GameObject m_DefaultGameObject;
    }
}

namespace UnityEngine.Tilemaps
{
    public abstract class TileBase : ScriptableObject { }

    public sealed class Tilemap : GridLayout
    {
        readonly Dictionary<Vector3Int, TileBase> m_Tiles = new Dictionary<Vector3Int, TileBase>();
        readonly Dictionary<Vector3Int, GameObject> m_Instances = new Dictionary<Vector3Int, GameObject>();

        public bool HasTile(Vector3Int position) { return m_Tiles.ContainsKey(position); }

        /// <summary>Replaces the cell's tile; the old tile's instance goes, and a RuleTile's default GameObject is spawned.</summary>
        public void SetTile(Vector3Int position, TileBase tile)
        {
            RemoveInstance(position);
            if (tile == null) { m_Tiles.Remove(position); return; }
            m_Tiles[position] = tile;
            var rule = tile as RuleTile;
            if (rule != null && rule.m_DefaultGameObject != null)
            {
                var go = Instantiate(rule.m_DefaultGameObject, transform);
                go.transform.position = GetCellCenterWorld(position);
                m_Instances[position] = go;
            }
        }

        public GameObject GetInstantiatedObject(Vector3Int position)
        {
            GameObject go;
            return m_Instances.TryGetValue(position, out go) && go != null ? go : null;
        }

        public void ClearAllTiles()
        {
            foreach (var p in new List<Vector3Int>(m_Instances.Keys)) RemoveInstance(p);
            m_Tiles.Clear();
        }

        void RemoveInstance(Vector3Int position)
        {
            GameObject go;
            if (!m_Instances.TryGetValue(position, out go)) return;
            m_Instances.Remove(position);
            if (go != null) Destroy(go);
        }
    }
}
