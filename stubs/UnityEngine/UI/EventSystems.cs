// Stand-in for Unity's UnityEngine.EventSystems (uGUI event system, engine host, not rebuilt): the handler
// interfaces, event data, ExecuteEvents (really calls the handlers on the target's components), EventSystem
// (current, selection, RaycastAll over the live raycasters), EventTrigger and the raycasters. The host's touches
// (UnityEngine/Core/TouchScreen.cs) are delivered through ExecuteEvents to the first handler up from the touched object.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Gives the pointer handler interfaces and ExecuteEvents, which calls a handler on the first
    /// object up from a given one. EventSystem keeps the current system and the selection, and
    /// casts the pointer against the enabled raycasters; Physics2DRaycaster fills its results from
    /// the 2D colliders under the pointer. EventTrigger passes pointer down, up and click to its
    /// wired entries.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        /// <summary>Unity calls it when the rect's size changes; no screen resizes here.</summary>
        protected virtual void OnRectTransformDimensionsChange() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is ignored here, unlike Unity's BaseEventData, which keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Camera pressEventCamera { get; set; }
        public Camera enterEventCamera { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float index;
        public int depth;
        public Vector2 screenPosition;
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        static T P<T>(BaseEventData d) where T : BaseEventData { return d as T; }

        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter(P<PointerEventData>(d));
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit(P<PointerEventData>(d));
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown(P<PointerEventData>(d));
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp(P<PointerEventData>(d));
        public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick(P<PointerEventData>(d));
        public static readonly EventFunction<IInitializePotentialDragHandler> initializePotentialDrag = (h, d) => h.OnInitializePotentialDrag(P<PointerEventData>(d));
        public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag(P<PointerEventData>(d));
        public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag(P<PointerEventData>(d));
        public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag(P<PointerEventData>(d));

        /// <summary>Calls the function on every active, enabled component of target implementing T; true if any did.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = new List<T>();
            foreach (var c in target.GetComponents<Component>())
            {
                if (!(c is T)) continue;
                var b = c as Behaviour;
                if (b != null && !b.isActiveAndEnabled) continue;
                handlers.Add((T)(object)c);
            }
            foreach (var h in handlers)
            {
                try { functor(h, eventData); }
                catch (System.Exception e) { Debug.LogException(e); }
            }
            return handlers.Count > 0;
        }

        /// <summary>The object itself or the first one up from it with a live handler of T.</summary>
        internal static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                foreach (var c in t.GetComponents<Component>())
                {
                    var b = c as Behaviour;
                    if (c is T && (b == null || b.isActiveAndEnabled)) return t.gameObject;
                }
            return null;
        }

        /// <summary>Runs the function on the first handler up from root; that handler's object, or null.</summary>
        internal static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            GameObject target = GetEventHandler<T>(root);
            Execute(target, eventData, functor);
            return target;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public virtual Camera eventCamera { get { return null; } }
        protected override void OnEnable() { base.OnEnable(); if (!s_Raycasters.Contains(this)) s_Raycasters.Add(this); }
        protected override void OnDisable() { s_Raycasters.Remove(this); base.OnDisable(); }
    }

    /// <summary>Hits the 2D colliders under the pointer, seen through the camera on the same object.</summary>
    public class Physics2DRaycaster : BaseRaycaster
    {
        public override Camera eventCamera { get { var c = GetComponent<Camera>(); return c != null ? c : Camera.main; } }
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var cam = eventCamera;
            if (cam == null) return;
            Vector3 w = cam.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0f));
            // Hits come from the single point under the pointer on the default layers, with no
            // distance or sorting data. Unity's Physics2DRaycaster casts the camera's ray and
            // applies the raycaster's event mask instead.
            var hits = Physics2D.OverlapPointAll(new Vector2(w.x, w.y));
            foreach (var h in hits)
                resultAppendList.Add(new RaycastResult { gameObject = h.gameObject, module = this, screenPosition = eventData.position, index = resultAppendList.Count });
        }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;
        public static EventSystem current { get { return s_Current; } set { s_Current = value; } }

        public GameObject currentSelectedGameObject { get; private set; }

        protected override void OnEnable() { base.OnEnable(); if (s_Current == null) s_Current = this; }
        protected override void OnDisable() { if (s_Current == this) s_Current = null; base.OnDisable(); }

        /// <summary>
        /// This stub only stores the object, unlike Unity's, which also sends deselect and select
        /// events to the old and new selection.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        /// <summary>Whether the finger is on a UI object.</summary>
        public bool IsPointerOverGameObject(int pointerId) { return TouchScreen.OverUI; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            // Results stay in the order the raycasters append them, unlike Unity's RaycastAll,
            // which sorts them after casting.
            foreach (var r in BaseRaycaster.s_Raycasters.ToArray())
                if (r != null && r.IsActive()) r.Raycast(eventData, raycastResults);
        }
    }

    public enum EventTriggerType { PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4 }

    /// <summary>Runs its editor-wired entries (a prefab file's `m_Delegates[1]:`, `m_Delegates/eventID = PointerClick`,
    /// `m_Delegates/callback = Method`) on the pointer events delivered to its object, while enabled.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        [System.Serializable]
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        [System.Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates;

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (Entry e in m_Delegates ?? new List<Entry>())
            {
                if (e.eventID != id) continue;
                // The entries' calls run on this trigger's object (a clone's own, not its prefab's).
                Events.UnityEventBase.SetOwner(e.callback, this);
                e.callback.Invoke(data);
            }
        }

        public void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
    }
}
