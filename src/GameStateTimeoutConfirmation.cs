/*
 * Asks the player to keep or revert settings that were just applied, counting down from
 * TimeoutTime in unscaled time and reverting when the count reaches 0. Keeping or discarding
 * returns to the state that opened this one. OnStateEnd then calls AcceptAppliedSettings or
 * DiscardAppliedSettings on that state when it is a BaseSettingsSubstate. The countdown pauses
 * while the application is unfocused, unless PreventCountdownOutOfFocus is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameStateTimeoutConfirmation : BackableGameState
{
    public GameObject ActiveObject;

    public Text TimeoutTimerText;

    public Button AcceptChangesButton;

    public Button DiscardChangesButton;

    public float TimeoutTime = 10;

    public bool PreventCountdownOutOfFocus = true;

    AbstractMachineState _lastGameState;

    float _currentTimeoutTimeValue;

    bool _applySettings;

    /// <summary>
    /// Updated by the application focus listener registered in Awake; it starts as true.
    /// </summary>
    bool _hasFocus = true;

    protected override void Back()
    {
        // Revert settings
        DiscardChanges();
    }

    void Awake()
    {
        ActiveObject.SetActive(false);

        ApplicationManager.Instance.OnApplicationFocusChange.AddListener(OnApplicationFocusChangedListener);
    }

    private void OnApplicationFocusChangedListener(bool value)
    {
        _hasFocus = value;
    }

    public override void StateUpdate()
    {
        base.StateUpdate();

        // While focus is lost and PreventCountdownOutOfFocus is set, neither the timer nor the
        // input checks run.
        if (_hasFocus || !PreventCountdownOutOfFocus)
        {
            // Clamped at 0, so the display never goes negative. A frame that reaches 0 reverts in
            // the same update.
            _currentTimeoutTimeValue = Mathf.Max(0, _currentTimeoutTimeValue - Time.unscaledDeltaTime);
            SetTimerText();

            // Cancel is checked first, so a timeout or a held Cancel wins over Accept in the same
            // frame.
            if (_currentTimeoutTimeValue <= 0 || InputManager.GetButton(ContextAction.Cancel))
            {
                // Revert settings
                DiscardChanges();
            }
            else if (InputManager.GetButton(ContextAction.Accept))
            {
                AcceptChanges();
            }
        }
    }

    void DiscardChanges()
    {
        // This only records the choice; OnStateEnd acts on it while the state change runs.
        _applySettings = false;
        GameLogic.Instance.ChangeState(_lastGameState);
    }

    void AcceptChanges()
    {
        _applySettings = true;
        GameLogic.Instance.ChangeState(_lastGameState);
    }

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);

        _lastGameState = lastState;
        ActiveObject.SetActive(true);

        // Listeners are added on each start and removed in OnStateEnd, so they do not stack across
        // visits.
        if (AcceptChangesButton)
		{
            AcceptChangesButton.onClick.AddListener(AcceptChanges);
        }

        if (DiscardChangesButton)
		{
            DiscardChangesButton.onClick.AddListener(DiscardChanges);
        }

        // Each visit restarts the full countdown.
        _currentTimeoutTimeValue = TimeoutTime;
        SetTimerText();
    }

    public override void OnStateEnd(AbstractMachineState nextState)
    {
        base.OnStateEnd(nextState);

        if (AcceptChangesButton)
        {
            AcceptChangesButton.onClick.RemoveListener(AcceptChanges);
        }

        if (DiscardChangesButton)
        {
            DiscardChangesButton.onClick.RemoveListener(DiscardChanges);
        }

        ActiveObject.SetActive(false);

        // The choice goes to the state being returned to, which is the one that opened this
        // confirmation.
        if (nextState is BaseSettingsSubstate)
        {
            if(_applySettings)
            {
                ((BaseSettingsSubstate)nextState).AcceptAppliedSettings();
            }
            else
            {
                ((BaseSettingsSubstate)nextState).DiscardAppliedSettings();
            }
        }
    }

    void SetTimerText()
    {
        if (TimeoutTimerText != null)
        {
            // The "0" format rounds to a whole number, so 9.6 seconds shows as 10.
            TimeoutTimerText.text = Mathf.Max(0, _currentTimeoutTimeValue).ToString("0");
        }
    }
}
