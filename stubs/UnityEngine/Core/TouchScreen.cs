// Stand-in for the device's touch screen and keyboard (the Unity player's part, not rebuilt): the host hands it
// a player's finger and typing - tap an object, hold a finger on one and lift it, drag one object onto another
// (or along itself, as along a slider), type into a field - and it plays them over the next frames as Unity delivers them: Input's pointer (position,
// button down/held/up), the event system's pointer events to the first handler up from the touched object, and
// EasyTouch's gestures with the touched object picked. A world object is touched at its screen point through the
// main camera, a UI object at its rect's centre. Describe() tells what the screen shows: the active objects by
// path, with their text, sprite (a world sprite's and the camera's with where they lie; a mark on a slider: the
// stretch it covers) and control state. A path is object names from a scene root joined by '/'; "Name#N" is the
// N-th (from 0) of the active siblings of that name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HedgehogTeam.EasyTouch;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class TouchScreen
    {
        const int DragFrames = 5;

        static readonly Queue<Action> s_Steps = new Queue<Action>();
        internal static bool s_Held, s_Down, s_Up;
        static GameObject s_Touched;
        static GameObject s_HoldTarget, s_HoldPress;
        static PointerEventData s_HoldData;
        static float s_HoldSince;
        static bool s_LongTap;

        /// <summary>Touches are still being played.</summary>
        public static bool Busy { get { return s_Steps.Count > 0; } }

        /// <summary>The finger is on a UI object.</summary>
        internal static bool OverUI { get { return s_Held && s_Touched != null && s_Touched.transform is RectTransform; } }

        /// <summary>Called by the player loop at the start of each frame: plays the next step of the touches.</summary>
        internal static void NextFrame()
        {
            s_Down = s_Up = false;
            if (s_Steps.Count == 0)
            {
                // A finger held still for EasyTouch's long tap time: its long tap starts on what it holds.
                if (s_HoldTarget != null && !s_LongTap && Time.realtimeSinceStartup - s_HoldSince >= EasyTouch.instance.longTapTime)
                {
                    s_LongTap = true;
                    Gesture(EasyTouch.EvtType.On_LongTapStart, s_HoldTarget, Vector2.zero);
                }
                return;
            }
            // As the player's input module does, a handler's exception is logged and the frame goes on.
            try { s_Steps.Dequeue()(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>A finger's tap: down (this frame), up and click (next frame), EasyTouch's touch start, simple tap, touch up.</summary>
        public static void Tap(GameObject target)
        {
            Vector2 at = ScreenPoint(target);
            PointerEventData data = null;
            GameObject press = null;
            s_Steps.Enqueue(() =>
            {
                data = Press(target, at);
                press = PointerDown(target, data);
                ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IDragHandler>(target), data, ExecuteEvents.initializePotentialDrag);
                Gesture(EasyTouch.EvtType.On_TouchStart, target, Vector2.zero);
            });
            s_Steps.Enqueue(() =>
            {
                Release();
                PointerUp(target, press, data);
                Gesture(EasyTouch.EvtType.On_SimpleTap, target, Vector2.zero);
            });
            s_Steps.Enqueue(() => Gesture(EasyTouch.EvtType.On_TouchUp, target, Vector2.zero));
        }

        /// <summary>A finger put down on the object and left there until Lift (e.g. on a button that acts while pressed):
        /// down, EasyTouch's touch start, and its long tap start once held for EasyTouch's long tap time.</summary>
        public static void Hold(GameObject target)
        {
            Vector2 at = ScreenPoint(target);
            s_Steps.Enqueue(() =>
            {
                s_HoldData = Press(target, at);
                s_HoldTarget = target;
                s_HoldPress = PointerDown(target, s_HoldData);
                s_HoldSince = Time.realtimeSinceStartup;
                s_LongTap = false;
                Gesture(EasyTouch.EvtType.On_TouchStart, target, Vector2.zero);
            });
        }

        /// <summary>The finger that Hold put down lifted: up and click, EasyTouch's touch up (after its long tap end when
        /// a long tap had started).</summary>
        public static void Lift()
        {
            GameObject longTapped = null;
            s_Steps.Enqueue(() =>
            {
                if (s_HoldTarget == null) return;
                Release();
                PointerUp(s_HoldTarget, s_HoldPress, s_HoldData);
                if (s_LongTap) longTapped = s_HoldTarget;
                Gesture(s_LongTap ? EasyTouch.EvtType.On_LongTapEnd : EasyTouch.EvtType.On_TouchUp, s_HoldTarget, Vector2.zero);
                s_HoldTarget = s_HoldPress = null;
                s_HoldData = null;
                s_LongTap = false;
            });
            s_Steps.Enqueue(() => { if (longTapped != null) Gesture(EasyTouch.EvtType.On_TouchUp, longTapped, Vector2.zero); });
        }

        /// <summary>Press on one object, move over a few frames to the other's screen point (begin drag, drag,
        /// EasyTouch's drag start and drag, the other's pointer enter), release there (end drag, its pointer exit,
        /// drag end, touch up). The finger aims at where the other is on the screen now, as the view may scroll
        /// under it.</summary>
        public static void Drag(GameObject from, GameObject to) { Drag(from, () => ScreenPoint(to), to); }

        /// <summary>A drag from a UI object to the point that far along its own rect (0 its left end, 1 its right, at
        /// its middle height), e.g. a slider's handle moved along it.</summary>
        public static void Drag(GameObject from, float along)
        {
            var rect = (RectTransform)from.transform;
            Drag(from, () => RectTransformUtility.WorldToScreenPoint(CanvasCamera(from), rect.TransformPoint(new Vector2(Mathf.Lerp(rect.rect.xMin, rect.rect.xMax, along), rect.rect.center.y))), from);
        }

        static void Drag(GameObject from, Func<Vector2> point, GameObject to)
        {
            Vector2 start = Vector2.zero;
            PointerEventData data = null;
            GameObject press = null, drag = ExecuteEvents.GetEventHandler<IDragHandler>(from);
            s_Steps.Enqueue(() =>
            {
                start = ScreenPoint(from);
                data = Press(from, start);
                press = PointerDown(from, data);
                ExecuteEvents.Execute(drag, data, ExecuteEvents.initializePotentialDrag);
                Gesture(EasyTouch.EvtType.On_TouchStart, from, Vector2.zero);
            });
            for (int i = 1; i <= DragFrames; i++)
            {
                int step = i;
                s_Steps.Enqueue(() =>
                {
                    Vector2 before = Input.mousePosition, now = Vector2.Lerp(start, point(), (float)step / DragFrames);
                    Input.mousePosition = now;
                    data.position = now;
                    data.delta = now - before;
                    if (step == 1)
                    {
                        ExecuteEvents.Execute(drag, data, ExecuteEvents.beginDragHandler);
                        // Once dragging, the press gets its pointer up and no click follows.
                        if (press != drag) ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
                    }
                    ExecuteEvents.Execute(drag, data, ExecuteEvents.dragHandler);
                    // The finger has come over the other object: it gets its pointer enter.
                    if (step == DragFrames) ExecuteEvents.ExecuteHierarchy(to, data, ExecuteEvents.pointerEnterHandler);
                    Gesture(step == 1 ? EasyTouch.EvtType.On_DragStart : EasyTouch.EvtType.On_Drag, from, data.delta);
                });
            }
            s_Steps.Enqueue(() =>
            {
                Release();
                data.delta = Vector2.zero;
                if (press == drag) ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
                ExecuteEvents.Execute(drag, data, ExecuteEvents.endDragHandler);
                // A lifted finger leaves what it was over.
                ExecuteEvents.ExecuteHierarchy(to, data, ExecuteEvents.pointerExitHandler);
                Gesture(EasyTouch.EvtType.On_DragEnd, from, Vector2.zero);
            });
            s_Steps.Enqueue(() => Gesture(EasyTouch.EvtType.On_TouchUp, from, Vector2.zero));
        }

        /// <summary>The keyboard's text into a field: focus (its text selected), one change per character, end edit.</summary>
        public static void Type(InputField field, string text)
        {
            s_Steps.Enqueue(() =>
            {
                field.ActivateInputField();
                for (int i = 1; i <= text.Length; i++) field.text = text.Substring(0, i);
                if (text.Length == 0) field.text = "";
                field.DeactivateInputField();
            });
        }

        static PointerEventData Press(GameObject target, Vector2 at)
        {
            s_Touched = target;
            s_Held = s_Down = true;
            Input.mousePosition = at;
            Camera cam = target.transform is RectTransform ? CanvasCamera(target) : Camera.main;
            return new PointerEventData(EventSystem.current) { position = at, pressPosition = at, pressEventCamera = cam, enterEventCamera = cam };
        }

        /// <summary>The pointer down on the target, to the first handler up from it; returns the object pressed (the
        /// down's handler, else the click's).</summary>
        static GameObject PointerDown(GameObject target, PointerEventData data)
        {
            return ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
        }

        /// <summary>The pointer up on what was pressed, and the click on the target's click handler (as Unity's input
        /// modules do, even when a pointer-down handler above it took the press).</summary>
        static void PointerUp(GameObject target, GameObject press, PointerEventData data)
        {
            ExecuteEvents.Execute(press, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
        }

        static void Release()
        {
            s_Held = false;
            s_Up = true;
        }

        static void Gesture(EasyTouch.EvtType type, GameObject picked, Vector2 delta)
        {
            EasyTouch.RaiseEvent(type, new Gesture { pickedUIElement = picked, deltaPosition = delta });
        }

        static Camera CanvasCamera(GameObject go)
        {
            Canvas canvas = go.GetComponentInParent<Canvas>();
            if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay) return null;
            return canvas.worldCamera != null ? canvas.worldCamera : Camera.main;
        }

        /// <summary>A UI object's rect centre on the screen; a world object's position through the main camera.</summary>
        public static Vector2 ScreenPoint(GameObject go)
        {
            var rect = go.transform as RectTransform;
            if (rect != null) return RectTransformUtility.WorldToScreenPoint(CanvasCamera(go), rect.TransformPoint(rect.rect.center));
            Camera main = Camera.main;
            if (main == null) return new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            Vector3 s = main.WorldToScreenPoint(go.transform.position);
            return new Vector2(s.x, s.y);
        }

        // ---- paths and the screen ----

        /// <summary>The active object at a path, or null.</summary>
        public static GameObject Find(string path)
        {
            GameObject found = null;
            IEnumerable<GameObject> level = Roots();
            foreach (string part in path.Trim().Trim('/').Split('/'))
            {
                string name = part;
                int index = 0, hash = part.LastIndexOf('#');
                if (hash > 0 && int.TryParse(part.Substring(hash + 1), out index)) name = part.Substring(0, hash);
                found = level.Where(g => g.name == name).Skip(index).FirstOrDefault();
                if (found == null) return null;
                level = Children(found);
            }
            return found;
        }

        /// <summary>What the screen shows under the object at path (all scene roots when null), one active object a line.</summary>
        public static string Describe(GameObject root = null)
        {
            var text = new StringBuilder();
            if (root != null) Write(text, root, PathOf(root), 0);
            else Write(text, Roots(), "", 0);
            return text.ToString();
        }

        public static string PathOf(GameObject go)
        {
            Transform parent = go.transform.parent;
            string name = Name(go, parent == null ? Roots() : Children(parent.gameObject));
            return parent == null ? name : PathOf(parent.gameObject) + "/" + name;
        }

        static IEnumerable<GameObject> Roots()
        {
            return EngineHost.Roots().Where(g => g != null && g.activeSelf).Distinct();
        }

        static IEnumerable<GameObject> Children(GameObject go)
        {
            foreach (Transform t in go.transform)
            {
                if (t != null && t.gameObject.activeSelf) yield return t.gameObject;
            }
        }

        static string Name(GameObject go, IEnumerable<GameObject> siblings)
        {
            var same = siblings.Where(g => g.name == go.name).ToList();
            return same.Count > 1 ? go.name + "#" + same.IndexOf(go) : go.name;
        }

        static void Write(StringBuilder text, IEnumerable<GameObject> level, string parentPath, int depth)
        {
            var list = level.ToList();
            foreach (GameObject go in list)
            {
                Write(text, go, (parentPath.Length == 0 ? "" : parentPath + "/") + Name(go, list), depth);
            }
        }

        static void Write(StringBuilder text, GameObject go, string path, int depth)
        {
            text.Append(' ', depth * 2).Append(path).Append(Shows(go)).Append('\n');
            Write(text, Children(go), path, depth + 1);
        }

        /// <summary>What a player sees of the object: its text, sprite, control and state.</summary>
        static string Shows(GameObject go)
        {
            var s = new StringBuilder();
            foreach (Component c in go.GetComponents<Component>())
            {
                var b = c as Behaviour;
                if (b != null && !b.enabled) continue;
                if (c is Text) s.Append("  \"").Append(Escape(((Text)c).text)).Append('"');
                else if (c is TMPro.TMP_Text) s.Append("  \"").Append(Escape(((TMPro.TMP_Text)c).text)).Append('"');
                else if (c is Image && ((Image)c).sprite != null) s.Append("  image:").Append(((Image)c).sprite.name);
                else if (c is SpriteRenderer && ((SpriteRenderer)c).sprite != null) s.Append("  sprite:").Append(((SpriteRenderer)c).sprite.name).Append(At(go));
                else if (c is Camera) s.Append("  camera").Append(At(go));
                else if (c is Button) s.Append(((Button)c).IsInteractable() ? "  [button]" : "  [button disabled]");
                else if (c is Toggle) s.Append("  [toggle ").Append(((Toggle)c).isOn ? "on" : "off").Append(((Toggle)c).IsInteractable() ? "]" : " disabled]");
                else if (c is InputField) s.Append("  [input \"").Append(Escape(((InputField)c).text)).Append("\"]");
                else if (c is Slider) s.Append("  [slider ").Append(((Slider)c).value.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append(']');
            }
            // A mark drawn on a slider (the safe zone on the fishing float's gauge): the stretch of the slider's length it
            // covers, in the slider's values.
            Slider gauge = go.transform.parent != null ? go.transform.parent.GetComponent<Slider>() : null;
            if (gauge != null && go.GetComponent<Graphic>() != null && go.transform is RectTransform mark)
            {
                float length = ((RectTransform)gauge.transform).sizeDelta.y;
                float from = (mark.anchoredPosition.y - mark.sizeDelta.y / 2) / length, to = (mark.anchoredPosition.y + mark.sizeDelta.y / 2) / length;
                s.Append("  [on the slider ").Append(from.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)).Append(" to ").Append(to.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)).Append(']');
            }
            return s.ToString();
        }

        /// <summary>Where a world object lies.</summary>
        static string At(GameObject go)
        {
            Vector3 p = go.transform.position;
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, " at ({0:0.##}, {1:0.##})", p.x, p.y);
        }

        static string Escape(string text)
        {
            return (text ?? "").Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"");
        }
    }
}
