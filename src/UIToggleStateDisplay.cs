/*
 * Presents a list of toggles as one state, the index of the toggle that is on, with optional
 * status text taken from that entry. Switching an interactable toggle on sets the state and raises
 * OnExternalStateChange. SetState, NextState and PreviousState wrap around the list, so stepping
 * past the last toggle returns to the first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class UIToggleStateDisplay : UIStateDisplayBase
{
    [Serializable]
    public struct ToggleDefinition
    {
        public string Text;
        public Toggle StateToggle;
    }

    public Text StatusText;

    public List<ToggleDefinition> Toggles = new List<ToggleDefinition>();

    private void Start()
    {
        for (int i = 0; i < Toggles.Count; ++i)
        {
            ToggleDefinition td = Toggles[i];
            // Non-interactable toggles get no listener, so switching them on never changes the
            // state.
            if (td.StateToggle.IsInteractable())
                td.StateToggle.onValueChanged.AddListener((bool b) => { OnToggleValueChanged(td, b); });
        }
    }

    void OnToggleValueChanged(ToggleDefinition td, bool on)
    {
        if (on)
        {
            // IndexOf compares the structs by value, so two entries with equal text and toggle
            // both yield the first entry's index.
            int idx = Toggles.IndexOf(td);
            // When the index already equals the state, only the base is updated, which avoids
            // switching the same toggle off and on again inside its own change callback.
            if (idx != _state)
                SetState(idx);
            else
                base.SetState(idx);
            OnExternalStateChange.Invoke(idx);
        }
    }

    public override void SetState(int state)
	{
        // Switches the previous toggle off before the new one goes on.
        Toggles[_state].StateToggle.isOn = false;

        // Wraps states that are negative or too large: with 3 toggles, -1 becomes 2 and 4 becomes
        // 1. The list must not be empty, because the modulo divides by its count.
        state = (state + Toggles.Count) % Toggles.Count;

        base.SetState(state);

        var toggle = Toggles[_state];
        toggle.StateToggle.isOn = true;
        if (StatusText != null)
        {
            StatusText.text = toggle.Text;
        }
	}

    public override void NextState()
    {
        int newState = _state + 1;
        newState %= Toggles.Count;
        SetState(newState);
    }

    public override void PreviousState()
    {
        int newState = _state - 1;
        newState = (newState + Toggles.Count) % Toggles.Count;
        SetState(newState);
    }
}
