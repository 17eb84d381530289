// Stand-in for uGUI's Button, Toggle, ToggleGroup, Slider and ScrollRect: click/submit, on/off with
// groups, clamped values moved by navigation, and normalized scroll positions from the content and
// viewport rects. Pointer dragging is not simulated.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        private void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_OnClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            Press();
        }

        /// <summary>Invokes onClick, shows the pressed state and fades back after colors.fadeDuration (unscaled).</summary>
        public virtual void OnSubmit(BaseEventData eventData)
        {
            Press();
            if (!IsActive() || !IsInteractable()) return;
            DoStateTransition(SelectionState.Pressed, false);
            StartCoroutine(OnFinishSubmit());
        }

        private IEnumerator OnFinishSubmit()
        {
            float fade = colors.fadeDuration, elapsed = 0f;
            while (elapsed < fade)
            {
                elapsed += Time.unscaledDeltaTime;
                yield return null;
            }
            DoStateTransition(currentSelectionState, false);
        }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public enum ToggleTransition { None = 0, Fade = 1 }

        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleTransition toggleTransition = ToggleTransition.Fade;
        public Graphic graphic;
        [SerializeField] private ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        [NonSerialized] private ToggleGroup m_Registered;

        /// <summary>Leaves the old group, joins the new one while active; an on toggle turns the group's others off.</summary>
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                Unregister();
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    Register();
                    if (m_IsOn) m_Group.NotifyToggleOn(this);
                }
                PlayEffect(true);
            }
        }

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        private void Register() { m_Registered = m_Group; m_Group.RegisterToggle(this); }
        private void Unregister()
        {
            if (m_Registered != null) m_Registered.UnregisterToggle(this);
            m_Registered = null;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Only registers here: an on toggle does not turn its group's others off, unlike
            // uGUI's Toggle, whose OnEnable also notifies the group when the toggle is on.
            if (m_Group != null) Register();
            PlayEffect(true);
        }

        protected override void OnDisable()
        {
            Unregister();
            base.OnDisable();
        }

        /// <summary>In a group that forbids switching off, the last on toggle stays on (the callback still runs).</summary>
        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            // Only this toggle's own IsActive is checked, unlike uGUI, which also requires the
            // group to be active and enabled before it enforces the group's rules.
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            PlayEffect(toggleTransition == ToggleTransition.None);
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        private void PlayEffect(bool instant)
        {
            if (graphic == null) return;
            graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, instant ? 0f : 0.1f, true);
        }

        private void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    /// <summary>
    /// Unlike uGUI's ToggleGroup, nothing here switches a toggle on at enable or start when
    /// allowSwitchOff is false and no toggle is on.
    /// </summary>
    [DisallowMultipleComponent]
    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        [NonSerialized] private List<Toggle> m_Toggles = new List<Toggle>();

        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }

        /// <summary>Turns every other toggle of the group off.</summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            if (toggle == null || !m_Toggles.Contains(toggle))
                throw new ArgumentException("Toggle " + toggle + " is not part of ToggleGroup " + this);
            // The other toggles are turned off through isOn, so their onValueChanged always runs;
            // uGUI's NotifyToggleOn takes a sendCallback flag and can switch them off without
            // notifying.
            foreach (Toggle t in m_Toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }

        public void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
        public void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        public bool AnyTogglesOn() { return m_Toggles.Any(t => t.isOn); }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private Direction m_Direction = Direction.LeftToRight;
        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] private SliderEvent m_OnValueChanged = new SliderEvent();

        public Direction direction { get { return m_Direction; } set { m_Direction = value; } }
        public float minValue { get { return m_MinValue; } set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value, true); } }
        public float maxValue { get { return m_MaxValue; } set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value, true); } }
        public bool wholeNumbers { get { return m_WholeNumbers; } set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value, true); } }
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value, true); }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(m_MinValue, m_MaxValue) ? 0f : Mathf.InverseLerp(m_MinValue, m_MaxValue, value); }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        private float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        /// <summary>Clamps (and rounds for whole numbers); onValueChanged runs only when the value changes.</summary>
        protected virtual void Set(float input, bool sendCallback)
        {
            float v = ClampValue(input);
            if (m_Value == v) return;
            // No fill or handle rect is moved when the value changes, unlike uGUI's Slider, which
            // updates its visuals on each change.
            m_Value = v;
            if (sendCallback) m_OnValueChanged.Invoke(v);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
        }

        private bool Horizontal { get { return m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft; } }
        private bool Reverse { get { return m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom; } }
        private float StepSize { get { return m_WholeNumbers ? 1f : (m_MaxValue - m_MinValue) * 0.1f; } }

        /// <summary>Along the slider's axis a move changes the value by a step (10% of the range, or 1 for whole numbers) unless navigation leads elsewhere.</summary>
        public override void OnMove(AxisEventData eventData)
        {
            if (!IsActive() || !IsInteractable()) { base.OnMove(eventData); return; }
            switch (eventData.moveDir)
            {
                case MoveDirection.Left:
                    if (Horizontal && FindSelectableOnLeft() == null) Set(Reverse ? value + StepSize : value - StepSize, true);
                    else base.OnMove(eventData);
                    break;
                case MoveDirection.Right:
                    if (Horizontal && FindSelectableOnRight() == null) Set(Reverse ? value - StepSize : value + StepSize, true);
                    else base.OnMove(eventData);
                    break;
                case MoveDirection.Up:
                    if (!Horizontal && FindSelectableOnUp() == null) Set(Reverse ? value - StepSize : value + StepSize, true);
                    else base.OnMove(eventData);
                    break;
                case MoveDirection.Down:
                    if (!Horizontal && FindSelectableOnDown() == null) Set(Reverse ? value + StepSize : value - StepSize, true);
                    else base.OnMove(eventData);
                    break;
            }
        }

        public override Selectable FindSelectableOnLeft()
        {
            if (navigation.mode == Navigation.Mode.Automatic && Horizontal) return null;
            return base.FindSelectableOnLeft();
        }
        public override Selectable FindSelectableOnRight()
        {
            if (navigation.mode == Navigation.Mode.Automatic && Horizontal) return null;
            return base.FindSelectableOnRight();
        }
        public override Selectable FindSelectableOnUp()
        {
            if (navigation.mode == Navigation.Mode.Automatic && !Horizontal) return null;
            return base.FindSelectableOnUp();
        }
        public override Selectable FindSelectableOnDown()
        {
            if (navigation.mode == Navigation.Mode.Automatic && !Horizontal) return null;
            return base.FindSelectableOnDown();
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] private Vector2 m_Velocity;
        [NonSerialized] private bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        private RectTransform ViewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

        /// <summary>The view rect and the content's corners, both in the view rect's local space.</summary>
        private bool GetBounds(out Rect view, out Rect content)
        {
            view = content = new Rect(0f, 0f, 0f, 0f);
            RectTransform vr = ViewRect;
            if (m_Content == null || vr == null) return false;
            view = vr.rect;
            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
            foreach (Vector3 c in corners)
            {
                Vector2 p = vr.InverseTransformPoint(c);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            content = Rect.MinMaxRect(min.x, min.y, max.x, max.y);
            return true;
        }

        /// <summary>0 when the content's start edge meets the view's, 1 at the far end.</summary>
        private float GetNormalized(int axis)
        {
            Rect view, content;
            if (!GetBounds(out view, out content)) return 0f;
            float hidden = content.size[axis] - view.size[axis];
            if (hidden <= 0f) return view.min[axis] > content.min[axis] ? 1f : 0f;
            return (view.min[axis] - content.min[axis]) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            Rect view, content;
            if (!GetBounds(out view, out content)) return;
            float hidden = content.size[axis] - view.size[axis];
            float wantedMin = view.min[axis] - value * hidden;
            Vector3 delta = Vector3.zero;
            delta[axis] = wantedMin - content.min[axis];
            if (Mathf.Abs(delta[axis]) <= 0.01f) return;
            m_Content.position += ViewRect.TransformVector(delta);
            m_Velocity[axis] = 0f;
            // onValueChanged runs at once on each set in this stub, whereas uGUI's ScrollRect
            // invokes it from LateUpdate once the content or bounds have moved.
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_Velocity = Vector2.zero;
            m_Dragging = true;
        }

        /// <summary>Moves the content by the pointer's delta along the enabled axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || m_Content == null || !IsActive()) return;
            Vector2 d = eventData.delta;
            if (!m_Horizontal) d.x = 0f;
            if (!m_Vertical) d.y = 0f;
            // The content moves by the raw pointer delta, with no clamping, elasticity or recorded
            // velocity for inertia; uGUI instead maps pointer positions into the view's local
            // space and applies its movement type.
            m_Content.anchoredPosition += d;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }
    }
}
