// Stand-in for EasyTouch (HedgehogTeam.EasyTouch; outside library, not served by NuGet): the gesture the
// project polls each frame (EasyTouch.current: type, pickedUIElement, deltaPosition, deltaPinch), the event
// types it compares with, and the on/off switches. The engine's touch screen (UnityEngine/Core/TouchScreen.cs)
// raises the gestures of a tap, a drag or a held finger with the touched object picked: with nothing raised, current is an idle
// gesture (EvtType.None, nothing picked); RaiseEvent makes a gesture current until the end of the next frame.
// QuickTouch, QuickTap and QuickLongTap are the components a prefab wires to its own methods (onTouch, onTap, onLongTap
// at the long tap's start or end); a scene object's fire only for a touch on its own collider, as EasyTouch picks the object the touch hits.
using UnityEngine;
using UnityEngine.Events;

namespace HedgehogTeam.EasyTouch
{
    public class Gesture
    {
        public EasyTouch.EvtType type = EasyTouch.EvtType.None;
        public GameObject pickedUIElement;
        public Vector2 deltaPosition;
        public float deltaPinch;
    }

    public class EasyTouch : MonoBehaviour
    {
        public enum EvtType
        {
            None, On_TouchStart, On_TouchDown, On_TouchUp, On_SimpleTap, On_DragStart, On_Drag, On_DragEnd,
            On_SwipeStart, On_Swipe, On_SwipeEnd, On_TouchStart2Fingers, On_TouchDown2Fingers, On_TouchUp2Fingers,
            On_Pinch, On_PinchEnd, On_LongTapStart, On_LongTapEnd
        }

        /// <summary>How long a finger stays still on an object before its touch is a long tap (EasyTouch's default).</summary>
        public float longTapTime = 1f;

        static EasyTouch s_Instance;
        static readonly Gesture s_Idle = new Gesture();
        static Gesture s_Raised;
        static bool s_Armed;

        /// <summary>Whether gestures are raised at all.</summary>
        public bool enable = true;

        /// <summary>The scene's EasyTouch; one is made (kept across scenes) when the scene has none.</summary>
        public static EasyTouch instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = FindObjectOfType<EasyTouch>();
                    if (s_Instance == null)
                    {
                        var go = new GameObject("EasyTouch");
                        DontDestroyOnLoad(go);
                        s_Instance = go.AddComponent<EasyTouch>();
                    }
                }
                return s_Instance;
            }
        }

        /// <summary>The gesture of this frame, or an idle one.</summary>
        public static Gesture current { get { return s_Raised ?? s_Idle; } }

        public static void SetEnabled(bool enable) { instance.enable = enable; }

        /// <summary>Makes a gesture of the given type current (ignored while disabled).</summary>
        public static void RaiseEvent(EvtType type, Gesture gesture)
        {
            if (!instance.enable) return;
            gesture.type = type;
            s_Raised = gesture;
            s_Armed = false;
        }

        void Awake()
        {
            if (s_Instance == null) s_Instance = this;
        }

        /// <summary>Whether the touched object is a quick component's own: under a UI object, any of its children; a
        /// scene object is picked by the collider the touch hits (the nearest one up from the touched object), so a
        /// child with a collider of its own (a tip's button on a board piece) takes the touch alone, and a UI child
        /// (a bubble's button) none.</summary>
        internal static bool IsOverMe(Component quick, GameObject picked)
        {
            if (picked == null || !picked.transform.IsChildOf(quick.transform)) return false;
            if (quick.transform is RectTransform) return true;
            // A scene object takes no touch over a UI element (EasyTouch's pick over UI is off).
            if (picked.transform is RectTransform) return false;
            Transform hit = picked.transform;
            while (hit != quick.transform && hit.GetComponent<Collider2D>() == null) hit = hit.parent;
            return hit == quick.transform;
        }

        void Update()
        {
            if (s_Raised != null) s_Armed = true;
        }

        void LateUpdate()
        {
            if (s_Armed) { s_Raised = null; s_Armed = false; }
        }
    }

    /// <summary>Runs its onTouch calls when a touch starts on its object (or a child of it without a collider).</summary>
    public class QuickTouch : MonoBehaviour
    {
        [System.Serializable] public class OnTouch : UnityEvent<Gesture> { }

        public OnTouch onTouch = new OnTouch();

        void Awake() { UnityEventBase.SetOwner(this); }

        void Update()
        {
            Gesture g = EasyTouch.current;
            if (g.type == EasyTouch.EvtType.On_TouchStart && EasyTouch.IsOverMe(this, g.pickedUIElement)) onTouch.Invoke(g);
        }
    }

    /// <summary>Runs its onTap calls on a simple tap on its object (or a child of it without a collider).</summary>
    public class QuickTap : MonoBehaviour
    {
        [System.Serializable] public class OnTap : UnityEvent<Gesture> { }

        public OnTap onTap = new OnTap();

        void Awake() { UnityEventBase.SetOwner(this); }

        void Update()
        {
            Gesture g = EasyTouch.current;
            if (g.type == EasyTouch.EvtType.On_SimpleTap && EasyTouch.IsOverMe(this, g.pickedUIElement)) onTap.Invoke(g);
        }
    }

    /// <summary>Runs its onLongTap calls when a long tap on its object (or a child of it without a collider) starts or
    /// ends, as actionTriggering says.</summary>
    public class QuickLongTap : MonoBehaviour
    {
        [System.Serializable] public class OnLongTap : UnityEvent<Gesture> { }
        public enum ActionTriggering { Start, End }

        public OnLongTap onLongTap = new OnLongTap();
        public ActionTriggering actionTriggering;

        void Awake() { UnityEventBase.SetOwner(this); }

        void Update()
        {
            Gesture g = EasyTouch.current;
            EasyTouch.EvtType phase = actionTriggering == ActionTriggering.Start ? EasyTouch.EvtType.On_LongTapStart : EasyTouch.EvtType.On_LongTapEnd;
            if (g.type == phase && EasyTouch.IsOverMe(this, g.pickedUIElement)) onLongTap.Invoke(g);
        }
    }
}
