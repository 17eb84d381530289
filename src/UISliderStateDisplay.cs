/*
 * Maps a UI Slider onto a whole-number state counted in Step units and shows the value as a
 * percentage. Dragging updates the state as the value moves, and releasing the pointer snaps the
 * slider to the nearest step. NextState, PreviousState and SetState write the stepped value back
 * to the slider. Value holds the last stepped value; comparing it with incoming slider values
 * skips the changes this component made itself.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Text;
using System.Collections.Generic;

public class UISliderStateDisplay : UIStateDisplayBase
{
    public Text StatusText;
    public Slider DisplaySlider;

    [HideInInspector]
    public float Value = 0f;

    public float Step = 0.1f;

    private const string _stringFormat = "0";
    private const string _stringSuffix = " %";

    private StringBuilder _builder;

    private void UpdateText(float value)
    {
        if (StatusText != null)
        {
            if (_builder == null)
                _builder = new StringBuilder();
            else
                _builder.Remove(0, _builder.Length);
            // The value is shown times 100 with no decimals, so 0.5 becomes "50 %".
            _builder.Append((value * 100f).ToString(_stringFormat));
            _builder.Append(_stringSuffix);
            StatusText.text = _builder.ToString();
        }
    }

    protected override void OnEnable()
    {
        DisplaySlider.onValueChanged.AddListener(OnValueChanged);
        EventTrigger trigger = DisplaySlider.gameObject.GetOrAddComponent<EventTrigger>();
        UnityEventTriggerUtilities.AddTrigger(trigger, EventTriggerType.PointerUp, OnSliderPointerUp);

        // Takes the state from the slider's current value without moving the slider. CeilToInt
        // rounds up: value 0.25 with Step 0.1 gives 3. The top of the range is ceil((max - min) /
        // Step), which is 10 for a 0 to 1 slider.
        SetStateRaw(Mathf.Clamp(Mathf.CeilToInt( DisplaySlider.value / Step), 0, Mathf.CeilToInt((DisplaySlider.maxValue - DisplaySlider.minValue) / Step)), false);
    }

    void OnSliderPointerUp(BaseEventData data)
    {
        // Snaps to the nearest step on release. With Step 0.1 and min 0, a value of 0.34 rounds to
        // state 3 and sets 0.3, which raises OnValueChanged again.
        int steppedState = Mathf.Clamp(Mathf.RoundToInt(DisplaySlider.value / Step), 0, Mathf.CeilToInt((DisplaySlider.maxValue - DisplaySlider.minValue) / Step));
        float changedValueStep = DisplaySlider.minValue + steppedState * Step;
        if (changedValueStep != DisplaySlider.value)
        {
            DisplaySlider.value = changedValueStep;
        }
    }

    void OnValueChanged(float value)
    {
        //during silent change
        if (value == Value)
            return;

        int steppedState = Mathf.Clamp(Mathf.RoundToInt(value / Step), 0, Mathf.CeilToInt((DisplaySlider.maxValue - DisplaySlider.minValue) / Step));

        // Calls the base directly so the slider is not written back in the middle of a drag; only
        // the state and the text follow the value.
        base.SetState(steppedState);


        //only update the value if it's stepped
        float changedValueStep = DisplaySlider.minValue + steppedState * Step;
        //during silent change
        if (changedValueStep == Value)
            return;

        Value = changedValueStep;
        UpdateText(Value);
    }

    protected virtual void SetStateRaw(int state, bool changeValue)
    {
        state = Mathf.Clamp(state, 0, Mathf.CeilToInt((DisplaySlider.maxValue - DisplaySlider.minValue) / Step));

        base.SetState(state);


        // With changeValue false, the slider stays put and only its current value is shown. With
        // true, the slider moves to the stepped value, and the change callback then returns early
        // because the new value equals Value.
        if (changeValue)
        {
            Value = DisplaySlider.minValue + state * Step;
            DisplaySlider.value = Value;
            UpdateText(Value);
        }
        else
        {
            UpdateText(DisplaySlider.value);
        }
    }

    /// <summary>
    /// Always moves the slider. Out-of-range states are clamped, not wrapped, so NextState at the
    /// top stays at the top.
    /// </summary>
    public override void SetState(int state)
    {
        SetStateRaw(state, true);
    }

    public override void NextState()
    {
        SetState(_state + 1);
    }

    public override void PreviousState()
    {
        SetState(_state - 1);
    }
}
