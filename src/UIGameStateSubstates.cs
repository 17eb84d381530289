/*
 * Tabbed container of game substates, driven by toggles, a horizontal selector and tab-switch
 * input. Every path ends in ChangeState, which resets input axes, switches the substate and points
 * the selector's down navigation at the new page's top element; the change listener then syncs the
 * icon and the toggles. Subclasses supply CustomBack, which runs after the base back handling.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public abstract class UIGameStateSubstates : AbstractGameStateSubstates
{
    [Header("Abstract Game State Substates")]
    public UIHorizontalSelector SubstateSelector;
    public SettingSubtateButton[] SubstateButton;

    [Serializable]
    public class SettingSubtateButton
    {
        public Toggle ToggleButton;
        public BaseGameSubstate SettingsSubstate;
    }

    [Header("Substate Icon - optional null")]
    public Image SubstateIconImage;
    public List<Sprite> SubstateIconSpriteList = new List<Sprite>();

    protected override void Awake()
    {
        if (SubstateSelector)
        {
            SubstateSelector.OnStateChange.AddListener(OnTabChanged);
        }

        base.Awake();

        OnSubstateChanged.AddListener(OnSubstateChangedListener);

        if (SubstateButton != null)
        {
            for (int i = 0; i < SubstateButton.Length; i++)
            {
                // Copies the loop counter so each lambda keeps its own index; capturing i directly
                // would give every toggle the value i has after the loop ends.
                var index = i;
                SubstateButton[i].ToggleButton.onValueChanged.AddListener((value) =>
                {
                    if (value)
                        ChangeState(SubstateButton[index].SettingsSubstate);
                });
            }
        }
    }

    public override bool ChangeState(BaseGameSubstate newState)
    {
        AInput.ResetInputAxes();

        bool value = base.ChangeState(newState);

        if (SubstateSelector)
        {
            var nav = new Navigation();

            if (newState.MainNavigationGroup != null)
            {
                nav.mode = Navigation.Mode.Explicit;
                // With a navigation group, pressing down from the selector moves to its UpMost
                // element; without one, plain vertical navigation is used and nothing is selected.
                nav.selectOnDown = newState.MainNavigationGroup.UpMost;
            }
            else
            {
                nav.mode = Navigation.Mode.Vertical;
            }

            SubstateSelector.navigation = nav;

            if (nav.selectOnDown != null)
            {
                EventSystem.current.SetSelectedGameObject(nav.selectOnDown.gameObject);
            }
        }

        return value;
    }

    private void OnSubstateChangedListener(BaseGameSubstate oldState, BaseGameSubstate newState)
    {
        if (SubstateIconImage != null)
        {
            if (newState != null)
            {
                // The icon list is indexed by state index, so it needs an entry for each state;
                // the toggles are synced only when an icon image is assigned.
                SubstateIconImage.sprite = SubstateIconSpriteList[GetCurrentStateIndex()];

                for (int i = 0; i < SubstateButton.Length; i++)
                {
                    SubstateButton[i].ToggleButton.isOn = SubstateButton[i].SettingsSubstate == newState;
                }
            }
            else
            {
                SubstateIconImage.sprite = null;
            }
        }
    }

    private void OnTabChanged(int state)
    {
        ChangeState(States[state]);
    }

    protected override void Back()
    {
        base.Back();

        CustomBack();
    }

    public override void StateUpdate()
    {
        base.StateUpdate();

        BaseGameSubstate unselected = null;
        if (InputManager.GetButtonDown(ContextAction.UITabSwitchPositive))
        {
            // Wraps around: with 3 states at index 2, positive gives (2+1)%3 = 0; at index 0,
            // negative gives (0+3-1)%3 = 2, where adding Count first keeps % from seeing a
            // negative number.
            unselected = States[(States.IndexOf(CurrentState) + 1) % States.Count];
        }
        else if (InputManager.GetButtonDown(ContextAction.UITabSwitchNegative))
        {
            unselected = States[(States.IndexOf(CurrentState) + States.Count - 1) % States.Count];
        }

        // The selector index is set to the button's position, while OnTabChanged reads it as a
        // States index, so the two agree only when SubstateButton follows the order of States.
        for (int i = 0; i < SubstateButton.Length; i++)
        {
            if (SubstateButton[i].SettingsSubstate == unselected)
            {
                SubstateSelector.CurrentState = i;
                SubstateSelector.Select();
                break;
            }
        }
    }

    protected abstract void CustomBack();

}
