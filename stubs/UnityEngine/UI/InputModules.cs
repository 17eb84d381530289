// Stand-in for Unity's uGUI input modules: BaseInput, BaseInputModule, PointerInputModule and the
// StandaloneInputModule that moves the selection on the navigation axes and sends submit/cancel.
// There is no pointer raycasting in the stand-in, so the pointer is never over a UI object.
using System;

namespace UnityEngine.EventSystems
{
    /// <summary>The input a module reads; forwards to UnityEngine.Input.</summary>
    public class BaseInput : UIBehaviour
    {
        public virtual float GetAxisRaw(string axisName) { return Input.GetAxisRaw(axisName); }
        public virtual bool GetButtonDown(string buttonName) { return Input.GetButtonDown(buttonName); }
    }

    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        [NonSerialized] private AxisEventData m_AxisEventData;
        [NonSerialized] private BaseEventData m_BaseEventData;
        [NonSerialized] private EventSystem m_EventSystem;
        [NonSerialized] private BaseInput m_DefaultInput;

        public BaseInput input
        {
            get
            {
                if (m_DefaultInput == null)
                {
                    m_DefaultInput = GetComponent<BaseInput>();
                    if (m_DefaultInput == null) m_DefaultInput = gameObject.AddComponent<BaseInput>();
                }
                return m_DefaultInput;
            }
        }

        protected EventSystem eventSystem
        {
            get { if (m_EventSystem == null) m_EventSystem = GetComponent<EventSystem>(); return m_EventSystem; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_EventSystem = GetComponent<EventSystem>();
            if (m_EventSystem != null) m_EventSystem.UpdateModules();
        }

        protected override void OnDisable()
        {
            if (m_EventSystem != null) m_EventSystem.UpdateModules();
            base.OnDisable();
        }

        public abstract void Process();

        /// <summary>No pointer raycasting in the stand-in: the pointer is never over a UI object.</summary>
        public virtual bool IsPointerOverGameObject(int pointerId) { return false; }
        public virtual bool ShouldActivateModule() { return enabled && gameObject.activeInHierarchy; }
        public virtual void DeactivateModule() { }
        public virtual void ActivateModule() { }
        public virtual void UpdateModule() { }
        public virtual bool IsModuleSupported() { return true; }

        /// <summary>The larger axis of a move that is not zero.</summary>
        protected static MoveDirection DetermineMoveDirection(float x, float y)
        {
            // Unity returns MoveDirection.None when the move is shorter than a dead zone of 0.6,
            // but this stub has no dead zone. So a move of (0.3, 0.2) gives Right here and None in
            // Unity, and a move of exactly (0, 0) gives Down.
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0f ? MoveDirection.Right : MoveDirection.Left;
            return y > 0f ? MoveDirection.Up : MoveDirection.Down;
        }

        protected virtual AxisEventData GetAxisEventData(float x, float y)
        {
            if (m_AxisEventData == null) m_AxisEventData = new AxisEventData(eventSystem);
            m_AxisEventData.Reset();
            m_AxisEventData.moveVector = new Vector2(x, y);
            m_AxisEventData.moveDir = DetermineMoveDirection(x, y);
            return m_AxisEventData;
        }

        protected virtual BaseEventData GetBaseEventData()
        {
            if (m_BaseEventData == null) m_BaseEventData = new BaseEventData(eventSystem);
            m_BaseEventData.Reset();
            return m_BaseEventData;
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;

        protected void ClearSelection()
        {
            if (eventSystem != null) eventSystem.SetSelectedGameObject(null, GetBaseEventData());
        }
    }

    public class StandaloneInputModule : PointerInputModule
    {
        [SerializeField] private string m_HorizontalAxis = "Horizontal";
        [SerializeField] private string m_VerticalAxis = "Vertical";
        [SerializeField] private string m_SubmitButton = "Submit";
        [SerializeField] private string m_CancelButton = "Cancel";
        [SerializeField] private float m_InputActionsPerSecond = 10f;
        [SerializeField] private float m_RepeatDelay = 0.5f;

        [NonSerialized] private bool m_MoveHeld;
        [NonSerialized] private float m_NextMoveTime;

        public override bool ShouldActivateModule()
        {
            if (!base.ShouldActivateModule()) return false;
            // Unity's StandaloneInputModule also activates on its force-active flag, on mouse
            // movement, on a left mouse press or on any touch. This stub asks to activate only for
            // the submit and cancel buttons and the two navigation axes.
            return input.GetButtonDown(m_SubmitButton) || input.GetButtonDown(m_CancelButton)
                || !Mathf.Approximately(input.GetAxisRaw(m_HorizontalAxis), 0f)
                || !Mathf.Approximately(input.GetAxisRaw(m_VerticalAxis), 0f);
        }

        /// <summary>Keeps the current selection, or selects the EventSystem's first selected object.</summary>
        public override void ActivateModule()
        {
            base.ActivateModule();
            GameObject toSelect = eventSystem.currentSelectedGameObject;
            if (toSelect == null) toSelect = eventSystem.firstSelectedGameObject;
            eventSystem.SetSelectedGameObject(toSelect, GetBaseEventData());
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            ClearSelection();
        }

        /// <summary>Update-selected first; then, unless it was used, a move, and unless that was used, submit/cancel.</summary>
        public override void Process()
        {
            bool used = SendUpdateEventToSelectedObject();
            if (eventSystem.sendNavigationEvents)
            {
                if (!used) used |= SendMoveEventToSelectedObject();
                if (!used) SendSubmitEventToSelectedObject();
            }
        }

        protected virtual bool SendSubmitEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null) return false;
            BaseEventData data = GetBaseEventData();
            if (input.GetButtonDown(m_SubmitButton)) ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
            if (input.GetButtonDown(m_CancelButton)) ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
            return data.used;
        }

        protected virtual bool SendMoveEventToSelectedObject()
        {
            Vector2 move = new Vector2(input.GetAxisRaw(m_HorizontalAxis), input.GetAxisRaw(m_VerticalAxis));
            AxisEventData data = SendMoveWhenDue(move, input.GetButtonDown(m_HorizontalAxis) || input.GetButtonDown(m_VerticalAxis));
            return data != null && data.used;
        }

        /// <summary>
        /// Sends the held move to the selected object when it is due: at once when pressed or newly
        /// held, again after m_RepeatDelay, then every 1/m_InputActionsPerSecond (unscaled time). A
        /// zero move lets go. Returns the event sent, or null.
        /// </summary>
        protected AxisEventData SendMoveWhenDue(Vector2 move, bool pressed)
        {
            if (move == Vector2.zero)
            {
                m_MoveHeld = false;
                return null;
            }
            float now = Time.unscaledTime;
            bool repeat = m_MoveHeld && !pressed;
            if (repeat && now < m_NextMoveTime) return null;
            AxisEventData data = GetAxisEventData(move.x, move.y);
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.moveHandler);
            m_NextMoveTime = now + (repeat ? 1f / m_InputActionsPerSecond : m_RepeatDelay);
            m_MoveHeld = true;
            return data;
        }

        protected virtual bool SendUpdateEventToSelectedObject()
        {
            if (eventSystem.currentSelectedGameObject == null) return false;
            BaseEventData data = GetBaseEventData();
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.updateSelectedHandler);
            return data.used;
        }
    }
}
