using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// Event system input read from the game's actions instead of Unity's axes: UIMovement moves the
/// selection, Accept submits and Cancel cancels, from the keyboard and every pad. While
/// AcceptAnyInput is off only devices bound to players drive the menus. Moves repeat like the
/// standalone module's: at once on a press, after repeatDelay, then inputActionsPerSecond.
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

    private float _prevActionTime;
    private Vector2 _lastMoveVector;
    private int _consecutiveMoveCount;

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
        float time = Time.unscaledTime;
        Vector2 move = ActionMoveVector();
        if (move == Vector2.zero)
        {
            _consecutiveMoveCount = 0;
            return false;
        }

        bool similarDir = Vector2.Dot(move, _lastMoveVector) > 0f;
        bool allow = ActionDown(ContextAction.UIMovement);
        if (!allow)
        {
            if (similarDir && _consecutiveMoveCount == 1)
                allow = time > _prevActionTime + repeatDelay;
            else
                allow = time > _prevActionTime + 1f / inputActionsPerSecond;
        }
        if (!allow) return false;

        AxisEventData data = GetAxisEventData(move.x, move.y, 0.6f);
        if (data.moveDir != MoveDirection.None)
        {
            ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, data, ExecuteEvents.moveHandler);
            if (!similarDir) _consecutiveMoveCount = 0;
            _consecutiveMoveCount++;
            _prevActionTime = time;
            _lastMoveVector = move;
            if (eventSystem.currentSelectedGameObject != null)
            {
                OnMoveEventUsed.Invoke();
            }
        }
        else
        {
            _consecutiveMoveCount = 0;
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
