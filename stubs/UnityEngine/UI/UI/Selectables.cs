// Stand-in for Unity's UnityEngine.UI controls (uGUI package, not rebuilt): Selectable, Button, Toggle,
// ToggleGroup, Slider, InputField, ScrollRect. They hold their state; a click on a Button runs onClick's listeners,
// a press or drag on a Slider sets its value from the pointer's place along it, and Toggle/Slider/InputField/ScrollRect
// fire their events when their value changes. The host's touches and typing
// reach them through the event system (UnityEngine/Core/TouchScreen.cs).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;

        /// <summary>Its events' persistent calls run on the components up from it.</summary>
        protected override void Awake() { base.Awake(); UnityEventBase.SetOwner(this); }

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        /// <summary>Unset, it is the object's own graphic, as the editor sets it when the component is added.</summary>
        public Graphic targetGraphic { get { return m_TargetGraphic != null ? m_TargetGraphic : GetComponent<Graphic>(); } set { m_TargetGraphic = value; } }
        public Image image { get { return targetGraphic as Image; } set { m_TargetGraphic = value; } }

        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            foreach (var g in GetComponentsInParent<CanvasGroup>())
                if (!g.interactable) return false;
            return true;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        /// <summary>A click on an active, interactable button runs onClick's listeners.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        // Not serialized-filled (a toggle starts with no group, as in Unity): the group the editor set is written in a
        // prefab file as a ToggleGroup on the toggle's parent, which the toggle joins as it wakes.
        ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        /// <summary>A group that allows no switch-off keeps its last toggle on; turning one on turns the others off.</summary>
        void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group == null && transform.parent != null) m_Group = transform.parent.GetComponent<ToggleGroup>();
            if (m_Group != null) m_Group.RegisterToggle(this);
        }

        protected override void OnDisable()
        {
            if (m_Group != null) m_Group.UnregisterToggle(this);
            base.OnDisable();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        protected readonly List<Toggle> m_Toggles = new List<Toggle>();

        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in m_Toggles.ToArray())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false);
            }
        }

        public bool AnyTogglesOn() { return m_Toggles.Find(t => t.isOn) != null; }
    }

    /// <summary>As in Unity, a press or drag on an interactable slider selects it and sets its value from where the
    /// pointer is along its fill area (the fill's parent, else the slider), left to right.</summary>
    public class Slider : Selectable, IPointerDownHandler, IInitializePotentialDragHandler, IDragHandler
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        public RectTransform fillRect;

        public virtual float value { get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; } set { Set(value, true); } }

        protected virtual void Set(float input, bool sendCallback)
        {
            float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            if (m_WholeNumbers) v = Mathf.Round(v);
            if (m_Value == v) return;
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        void UpdateDrag(PointerEventData eventData)
        {
            RectTransform area = fillRect != null ? fillRect.parent as RectTransform : null;
            if (area == null) area = transform as RectTransform;
            Vector2 local;
            if (area == null || area.rect.width <= 0f || !RectTransformUtility.ScreenPointToLocalPointInRectangle(area, eventData.position, eventData.pressEventCamera, out local)) return;
            value = Mathf.Lerp(m_MinValue, m_MaxValue, Mathf.Clamp01((local.x - area.rect.xMin) / area.rect.width));
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) return;
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
            UpdateDrag(eventData);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) UpdateDrag(eventData);
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] protected string m_Text = "";
        [SerializeField] protected Text m_TextComponent;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

        public bool isFocused { get; private set; }

        /// <summary>A new text is shown on the text component and fires onValueChanged.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (m_TextComponent != null) m_TextComponent.text = v;
                if (m_Text == v) return;
                m_Text = v;
                m_OnValueChanged.Invoke(v);
            }
        }

        public void ActivateInputField() { if (IsInteractable()) isFocused = true; }

        /// <summary>Leaving the field ends the edit and fires onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            m_OnEndEdit.Invoke(m_Text);
        }
    }

    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public bool inertia { get; set; } = true;
        public Vector2 velocity { get; set; }

        RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        // The content is taken as anchored at the viewport's top-left: x = 0 is the left end, y = 0 the top end.
        float HiddenWidth { get { return m_Content == null ? 0f : m_Content.rect.width - viewRect.rect.width; } }
        float HiddenHeight { get { return m_Content == null ? 0f : m_Content.rect.height - viewRect.rect.height; } }

        public float horizontalNormalizedPosition
        {
            get { float h = HiddenWidth; return h <= 0f ? 0f : Mathf.Clamp01(-m_Content.anchoredPosition.x / h); }
            set { if (m_Content == null) return; float h = Mathf.Max(0f, HiddenWidth); var p = m_Content.anchoredPosition; p.x = -Mathf.Clamp01(value) * h; SetContentPosition(p); }
        }

        public float verticalNormalizedPosition
        {
            get { float h = HiddenHeight; return h <= 0f ? 1f : Mathf.Clamp01(1f - m_Content.anchoredPosition.y / h); }
            set { if (m_Content == null) return; float h = Mathf.Max(0f, HiddenHeight); var p = m_Content.anchoredPosition; p.y = (1f - Mathf.Clamp01(value)) * h; SetContentPosition(p); }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }

        void SetContentPosition(Vector2 p)
        {
            if (m_Content.anchoredPosition == p) return;
            m_Content.anchoredPosition = p;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData) { }

        /// <summary>Moves the content by the pointer's delta along the enabled axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (m_Content == null || !IsActive()) return;
            var p = m_Content.anchoredPosition;
            if (m_Horizontal) p.x += eventData.delta.x;
            if (m_Vertical) p.y += eventData.delta.y;
            SetContentPosition(p);
        }

        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
