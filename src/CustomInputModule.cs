using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Event system input read from the game's actions instead of Unity's axes: UIMovement moves the
/// selection, Accept submits and Cancel cancels, from the keyboard and every pad. While
/// AcceptAnyInput is off only devices bound to players drive the menus. Moves repeat through the
/// standalone module's SendMoveWhenDue.
/// </summary>
public class CustomInputModule : StandaloneInputModule
{
    /// <summary>
    /// Set by every game state on start; false where only the players' own UI takes input.
    /// </summary>
    public static bool AcceptAnyInput = true;

    /// <summary>
    /// Raised after a move event reached the selected object, so listeners see the new selection.
    /// </summary>
    public static UnityEvent OnMoveEventUsed = new UnityEvent();

    private int _lastGamepadSubmitPressed = -1;

    /// <summary>
    /// Device whose Accept submitted last: 0 the keyboard, 1 to 4 a pad, -1 none known.
    /// </summary>
    public int LastGamepadSubmitPressed
    {
        get { return _lastGamepadSubmitPressed; }
    }

    public override void Process()
    {
        bool used = SendUpdateEventToSelectedObject();
        if (eventSystem.sendNavigationEvents)
        {
            if (!used) used |= SendActionMoveEvent();
            if (!used) SendActionSubmitEvent();
        }
    }

    private bool ActionDown(ContextAction action)
    {
        return AcceptAnyInput ? InputManager.GetButtonDown(action) : InputManager.GetPlayerButtonDown(action);
    }

    /// <summary>
    /// Zero inside the global dead zone.
    /// </summary>
    private Vector2 ActionMoveVector()
    {
        Vector2 move = AcceptAnyInput ? InputManager.GetVector(ContextAction.UIMovement) : InputManager.GetPlayerVector(ContextAction.UIMovement);
        if (move.sqrMagnitude < InputManager.GlobalAxisDeadAmount * InputManager.GlobalAxisDeadAmount)
        {
            return Vector2.zero;
        }
        return move;
    }

    private bool SendActionMoveEvent()
    {
        AxisEventData data = SendMoveWhenDue(ActionMoveVector(), ActionDown(ContextAction.UIMovement));
        if (data == null) return false;
        if (eventSystem.currentSelectedGameObject != null)
        {
            OnMoveEventUsed.Invoke();
        }
        return data.used;
    }

    /// <summary>
    /// The submitting device is recorded before the submit, so a button's listener can read it.
    /// </summary>
    private bool SendActionSubmitEvent()
    {
        GameObject selected = eventSystem.currentSelectedGameObject;
        if (selected == null) return false;

        BaseEventData data = GetBaseEventData();
        if (ActionDown(ContextAction.Accept))
        {
            _lastGamepadSubmitPressed = InputManager.GetDeviceButtonDown(ContextAction.Accept);
            ExecuteEvents.Execute(selected, data, ExecuteEvents.submitHandler);
        }
        if (ActionDown(ContextAction.Cancel))
        {
            ExecuteEvents.Execute(selected, data, ExecuteEvents.cancelHandler);
        }
        return data.used;
    }
}
