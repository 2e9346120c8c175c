// Stand-in for Optimized ScrollView Adapter's grid (outside library, not served by NuGet):
// Com.TheFallenGames.OSA.CustomAdapters.GridView GridAdapter<TParams, TCellVH>, GridParams and CellViewsHolder.
// No virtualization: ResetItems(n) makes one cell per item from the cell prefab under Content (reusing the
// cells it already made), calls CreateViewsHolder and UpdateCellViewsHolder for each, lays the cells out in
// rows that fit the viewport's width (each row a group object "<adapter's name>_CellGroupPrefab(Clone)" under Content,
// the cells in it, as OSA's groups), and ScrollTo/SmoothScrollTo move Content so an item sits at the
// viewport's start. Dragging moves Content when DragEnabled.
using System;
using System.Collections;
using System.Collections.Generic;
using Com.TheFallenGames.OSA.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Com.TheFallenGames.OSA.CustomAdapters.GridView
{
    [Serializable]
    public class GridConfig
    {
        public RectTransform cellPrefab;
    }

    [Serializable]
    public class GridParams : BaseParams
    {
        public GridConfig grid = new GridConfig();
    }

    /// <summary>One cell: root is the instantiated prefab, views the object holding its visuals.</summary>
    public class CellViewsHolder : AbstractViewsHolder
    {
        public RectTransform views;

        /// <summary>Finds the visuals: a child named "Views" when there is one, else the root itself.</summary>
        public virtual void CollectViews()
        {
            Transform v = root.Find("Views");
            views = v as RectTransform ?? root;
        }
    }

    public abstract class GridAdapter<TParams, TCellVH> : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
        where TParams : GridParams, new()
        where TCellVH : CellViewsHolder, new()
    {
        [SerializeField] protected TParams _Params = new TParams();

        readonly List<TCellVH> _cells = new List<TCellVH>();
        readonly List<RectTransform> _groups = new List<RectTransform>();
        int _count;
        bool _initialized;
        Coroutine _smooth;
        Action _smoothDone;

        public TParams Parameters { get { return _Params; } }

        protected virtual void Awake() { }

        protected virtual void Start()
        {
            if (!_initialized) Init();
        }

        /// <summary>Makes the Viewport (this object) and Content when missing and hides the cell template.</summary>
        public virtual void Init()
        {
            if (_initialized) return;
            if (_Params == null) _Params = new TParams();
            if (_Params.Viewport == null) _Params.Viewport = transform as RectTransform;
            if (_Params.Content == null)
            {
                _Params.Content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
                _Params.Content.SetParent(_Params.Viewport, false);
            }
            if (_Params.grid.cellPrefab == null)
            {
                _Params.grid.cellPrefab = new GameObject("CellPrefab", typeof(RectTransform)).GetComponent<RectTransform>();
                _Params.grid.cellPrefab.SetParent(transform, false);
            }
            _Params.grid.cellPrefab.gameObject.SetActive(false);
            _initialized = true;
        }

        public virtual int GetItemsCount() { return _count; }

        /// <summary>The holder of the n-th shown cell (here every item's cell is shown), or null.</summary>
        public virtual TCellVH GetCellViewsHolder(int cellViewsHolderIndex)
        {
            return cellViewsHolderIndex >= 0 && cellViewsHolderIndex < _count ? _cells[cellViewsHolderIndex] : null;
        }

        /// <summary>Shows itemsCount cells, each filled by UpdateCellViewsHolder.</summary>
        public virtual void ResetItems(int itemsCount, bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            if (!_initialized) Init();
            if (itemsCount < 0) itemsCount = 0;
            _count = itemsCount;
            for (int i = 0; i < itemsCount; i++)
            {
                if (i >= _cells.Count) _cells.Add(CreateViewsHolder(i));
                TCellVH vh = _cells[i];
                vh.ItemIndex = i;
                vh.root.gameObject.SetActive(true);
            }
            for (int i = itemsCount; i < _cells.Count; i++) _cells[i].root.gameObject.SetActive(false);
            int perRow = PerRow(CellSize());
            for (int g = 0; g < _groups.Count; g++) _groups[g].gameObject.SetActive(g * perRow < itemsCount);
            LayoutCells();
            for (int i = 0; i < itemsCount && i < _cells.Count; i++) UpdateCellViewsHolder(_cells[i]);
            if (!contentPanelEndEdgeStationary) SetScroll(GetScroll());
        }

        /// <summary>Fills every shown cell again for the same count.</summary>
        public virtual void Refresh(bool contentPanelEndEdgeStationary = false, bool keepVelocity = false)
        {
            ResetItems(_count, contentPanelEndEdgeStationary, keepVelocity);
        }

        /// <summary>Instantiates the cell prefab in its row's group and wraps it in a new holder.</summary>
        protected virtual TCellVH CreateViewsHolder(int itemIndex)
        {
            int row = itemIndex / PerRow(CellSize());
            while (_groups.Count <= row)
            {
                RectTransform g = new GameObject(name + "_CellGroupPrefab(Clone)", typeof(RectTransform)).GetComponent<RectTransform>();
                g.SetParent(_Params.Content, false);
                g.anchorMin = g.anchorMax = g.pivot = new Vector2(0f, 1f);
                _groups.Add(g);
            }
            RectTransform root = Instantiate(_Params.grid.cellPrefab.gameObject, _groups[row], false).GetComponent<RectTransform>();
            var vh = new TCellVH();
            vh.root = root;
            vh.ItemIndex = itemIndex;
            vh.CollectViews();
            return vh;
        }

        protected abstract void UpdateCellViewsHolder(TCellVH viewsHolder);

        /// <summary>Puts the item at normalizedOffsetFromViewportStart of the viewport (its own point at
        /// normalizedPositionOfItemPivotToUse), clamped to the content's range.</summary>
        public virtual void ScrollTo(int itemIndex, float normalizedOffsetFromViewportStart = 0f, float normalizedPositionOfItemPivotToUse = 0f)
        {
            StopSmooth(false);
            SetScroll(ScrollFor(itemIndex, normalizedOffsetFromViewportStart, normalizedPositionOfItemPivotToUse));
        }

        /// <summary>Scrolls there over duration seconds (unscaled); onProgress gets 0..1 and may return false to
        /// stop; onDone runs at the end. With another smooth scroll running, only an override replaces it.</summary>
        public virtual bool SmoothScrollTo(int itemIndex, float duration = 0.75f, float normalizedOffsetFromViewportStart = 0f,
            float normalizedPositionOfItemPivotToUse = 0f, Func<float, bool> onProgress = null,
            bool overrideCurrentScrollingAnimation = false, Action onDone = null)
        {
            if (_smooth != null)
            {
                if (!overrideCurrentScrollingAnimation) return false;
                StopSmooth(false);
            }
            float to = ScrollFor(itemIndex, normalizedOffsetFromViewportStart, normalizedPositionOfItemPivotToUse);
            if (!gameObject.activeInHierarchy || duration <= 0)
            {
                SetScroll(to);
                if (onProgress != null) onProgress(1f);
                if (onDone != null) onDone();
                return true;
            }
            _smoothDone = onDone;
            _smooth = StartCoroutine(Smooth(GetScroll(), to, duration, onProgress));
            return true;
        }

        IEnumerator Smooth(float from, float to, float duration, Func<float, bool> onProgress)
        {
            float t = 0;
            while (t < duration)
            {
                yield return null;
                t += Time.unscaledDeltaTime;
                float k = Mathf.Clamp01(t / duration);
                SetScroll(from + (to - from) * (1f - (1f - k) * (1f - k)));
                if (onProgress != null && !onProgress(k)) { StopSmooth(false); yield break; }
            }
            StopSmooth(true);
        }

        void StopSmooth(bool done)
        {
            if (_smooth != null) StopCoroutine(_smooth);
            _smooth = null;
            Action cb = _smoothDone;
            _smoothDone = null;
            if (done && cb != null) cb();
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (_Params.DragEnabled) StopSmooth(false);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_Params.DragEnabled || !_Params.ScrollEnabled) return;
            SetScroll(GetScroll() + eventData.delta.y);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        // ---- layout: rows top to bottom, as many cells a row as the viewport's width holds ----

        Vector2 CellSize()
        {
            RectTransform p = _Params.grid.cellPrefab;
            LayoutElement le = p.GetComponent<LayoutElement>();
            float w = le != null && le.preferredWidth > 0 ? le.preferredWidth : p.rect.width;
            float h = le != null && le.preferredHeight > 0 ? le.preferredHeight : p.rect.height;
            return new Vector2(Mathf.Max(w, 1f), Mathf.Max(h, 1f));
        }

        int PerRow(Vector2 cell)
        {
            float vw = _Params.Viewport.rect.width;
            return Mathf.Max(1, Mathf.FloorToInt(vw / cell.x));
        }

        void LayoutCells()
        {
            Vector2 cell = CellSize();
            int perRow = PerRow(cell);
            RectTransform content = _Params.Content;
            content.anchorMin = new Vector2(0f, 1f);
            content.anchorMax = new Vector2(1f, 1f);
            content.pivot = new Vector2(0.5f, 1f);
            int rows = (_count + perRow - 1) / perRow;
            content.sizeDelta = new Vector2(0f, rows * cell.y);
            for (int i = 0; i < _count; i++)
            {
                RectTransform r = _cells[i].root;
                r.anchorMin = r.anchorMax = new Vector2(0f, 1f);
                r.pivot = new Vector2(0f, 1f);
                r.anchoredPosition = new Vector2((i % perRow) * cell.x, 0f);
                ((RectTransform)r.parent).anchoredPosition = new Vector2(0f, -(i / perRow) * cell.y);
            }
        }

        float MaxScroll()
        {
            return Mathf.Max(0f, _Params.Content.rect.height - _Params.Viewport.rect.height);
        }

        float GetScroll() { return _Params.Content.anchoredPosition.y; }

        void SetScroll(float y)
        {
            RectTransform c = _Params.Content;
            c.anchoredPosition = new Vector2(c.anchoredPosition.x, Mathf.Clamp(y, 0f, MaxScroll()));
        }

        float ScrollFor(int itemIndex, float offset, float pivot)
        {
            if (!_initialized) Init();
            Vector2 cell = CellSize();
            int row = Mathf.Max(0, itemIndex) / PerRow(cell);
            return row * cell.y + pivot * cell.y - offset * _Params.Viewport.rect.height;
        }
    }
}

namespace Com.TheFallenGames.OSA.Core
{
    /// <summary>What every list's parameters hold: the viewport, the content moved in it, and the switches.</summary>
    [Serializable]
    public class BaseParams
    {
        public RectTransform Content;
        public RectTransform Viewport;
        public bool DragEnabled = true;
        public bool ScrollEnabled = true;
    }

    public abstract class AbstractViewsHolder
    {
        public RectTransform root;
        public int ItemIndex;
    }

    /// <summary>Named by the project only in `using` aliases; it holds nothing the project calls.</summary>
    public class BaseItemViewsHolder : AbstractViewsHolder { }

    /// <summary>Named by the project only in `using` aliases; it holds nothing the project calls.</summary>
    public static class Layout { }
}

namespace Com.TheFallenGames.OSA.Util
{
    /// <summary>Marks the namespace the project imports; it holds nothing the project calls.</summary>
    public static class OSAUtilNamespace { }
}

namespace Com.TheFallenGames.OSA.DataHelpers
{
    /// <summary>Marks the namespace the project imports; it holds nothing the project calls.</summary>
    public static class OSADataHelpersNamespace { }
}

namespace frame8.Logic.Misc.Other.Extensions
{
    public static class RectTransformExtensions
    {
        /// <summary>Stretches the rect over its whole parent: anchors 0..1, no offsets.</summary>
        public static void MatchParentSize(this RectTransform rt)
        {
            rt.anchorMin = new Vector2(0f, 0f);
            rt.anchorMax = new Vector2(1f, 1f);
            rt.offsetMin = new Vector2(0f, 0f);
            rt.offsetMax = new Vector2(0f, 0f);
        }
    }
}
