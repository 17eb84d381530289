/*
 * A Selectable that steps an integer state, stored in a UIStateDisplayBase, down or up through its
 * left and right buttons or through input while selected. Changes made through CurrentState or
 * either button raise OnStateChange with the display's resulting state. The display's own external
 * changes are forwarded to the same event, while RawCurrentState and SetCurrentStateNoEvent change
 * the state without it. _isSelected is set by selection and cleared on deselect or disable, and it
 * decides whether Update reacts to input.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIHorizontalSelector : Selectable
{
    public Button LeftButton;
    public Button RightButton;
    public UIStateDisplayBase BaseStateDisplay;
    public bool AllowStackedInputs;

    public bool IsSelectable = true;

    public int RawCurrentState
    {
        set { BaseStateDisplay.SetState(value); }
    }
    public void SetCurrentStateNoEvent(int state)
    {
        BaseStateDisplay.SetState(state);
    }
    public int CurrentState
    {
        get { return BaseStateDisplay.CurrentState; }
        // The event carries the display's CurrentState as read back after SetState, not the
        // requested value.
        set
        {
            BaseStateDisplay.SetState(value);
            OnStateChange.Invoke(BaseStateDisplay.CurrentState);
        }
    }

    public SafeEvent<int> OnStateChange = new SafeEvent<int>();
    public ContextAction SwitchAction = ContextAction.UIMovement;
    public ContextAction[] NextStateActions = new[] { ContextAction.Accept };

    private bool _isSelected;
    private float _lastNavigatedTime;

    protected override void OnDisable()
    {
        base.OnDisable();
        _isSelected = false;
    }

    /// <summary>
    /// When IsSelectable is false, neither this method nor OnSelect marks the control as selected,
    /// so Update ignores input.
    /// </summary>
    public override void Select()
    {
        if (IsSelectable)
        {
            base.Select();
            _isSelected = true;
        }
    }

    public override void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        if (IsSelectable)
        {
            base.OnSelect(eventData);
            Select();
        }
    }


    public override void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        _isSelected = false;
    }

    protected override void Start()
    {
        if (LeftButton != null)
            LeftButton.onClick.AddListener(LeftClickListener);

        if (RightButton != null)
            RightButton.onClick.AddListener(RightClickListener);

        if (BaseStateDisplay != null)
        {
            BaseStateDisplay.OnExternalStateChange.AddListener(i => OnStateChange.Invoke(i));
        }
    }

    private void Update()
    {
        // Check if each button is pressed and then call corresponding function
        if (InputManager.GetButton(SwitchAction))
        {
            Vector2 inputVector = InputManager.GetVector(SwitchAction);

            if (_isSelected && inputVector != Vector2.zero)
            {
                // Acts on the press itself. With AllowStackedInputs, a held direction repeats once
                // more than 0.2 s of real time has passed since the last step: a press at 1.0 s
                // steps again on the first frame after 1.2 s. Because real time is used, a zero
                // timeScale does not stop the repeats.
                if (InputManager.GetButtonDown(SwitchAction) || (AllowStackedInputs && Time.realtimeSinceStartup - _lastNavigatedTime > 0.2f))
                {
                    _lastNavigatedTime = Time.realtimeSinceStartup;
                    // Only mostly horizontal input steps the state; mostly vertical or exactly
                    // diagonal input is ignored here.
                    if (Mathf.Abs(inputVector.y) < Mathf.Abs(inputVector.x))
                    {
                        float xAxisValue = inputVector.x;
                        if (xAxisValue != 0)
                        {
                            if (xAxisValue > 0)
                            {
                                RightClickListener();
                            }
                            else
                            {
                                LeftClickListener();
                            }
                        }
                    }
                }
            }
        }
        else if (_isSelected)
        {
            // Each listed action pressed this frame advances the state by one, so two actions
            // pressed together step it twice.
            for (int i = 0; i < NextStateActions.Length; i++)
            {            
                if (InputManager.GetButtonDown(NextStateActions[i]))
                {
                    RightClickListener();
                }
            }
        }
    }

    private void LeftClickListener()
    {
        CurrentState = CurrentState - 1;
    }

    private void RightClickListener()
    {
        CurrentState = CurrentState + 1;
    }
}
