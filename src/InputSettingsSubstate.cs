/*
 * Controls settings page that builds one category controller per CategoryDefinitions entry the
 * first time it opens, and rebuilds their bindings when the player selector changes. Each change
 * or reset refreshes the controller display for the current player and rebakes MainNavigationGroup
 * so that navigation covers the new widgets.
 */
using Belvaren.UI.InputSettings;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InputSettingsSubstate : BaseSettingsSubstate
{
    [Serializable]
    public struct ControlsCategoryDefinition
    {
        public string CategoryName;
        public KeyBindingDefinition[] KeyBindingDefinitions;
    }

    [Header("Input Settings Substate Properties")]
    public Transform ControlsCategoriesParent;
    public ControlsCategoryController ControlsCategoryPrefab;
    public UIHorizontalSelector PlayerSelector;
    public RectTransform MouseBlocker;

    public List<ControlsCategoryDefinition> CategoryDefinitions = new List<ControlsCategoryDefinition>();

    private List<ControlsCategoryController> _controllers = new List<ControlsCategoryController>();
    private bool _controllersInstantiated;
    /// <summary>
    /// Player whose bindings are shown; starts at 0 and changes only through RefreshInputSettings.
    /// </summary>
    private int _currentPlayer;

    public UIDynamicControllerDisplay ControllerDisplay;

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);

        var toggleGroup = ControlsCategoriesParent.GetComponent<ToggleGroup>();

        // The controllers and the selector listener are created once; later openings only refresh
        // the controller display.
        if (!_controllersInstantiated)
        {

            _controllersInstantiated = true;
            for (int i = 0; i < CategoryDefinitions.Count; i++)
            {
                var def = CategoryDefinitions[i];

                var inst = Instantiate<ControlsCategoryController>(ControlsCategoryPrefab, ControlsCategoriesParent);
                inst.transform.localScale = Vector3.one;
                // All category toggles share the parent's ToggleGroup.
                inst.Group = toggleGroup;
                inst.Setup(def.CategoryName, PlayerSelector.CurrentState, MouseBlocker, this, def.KeyBindingDefinitions);
                _controllers.Add(inst);
            }
            PlayerSelector.OnStateChange.AddListener(RefreshInputSettings);
        }

        ControllerDisplay.RefreshDisplay(_currentPlayer);
    }
    private void Start()
    {
        CollectAndBakeAfterFrame();
    }
    public void CollectAndBakeAfterFrame()
    {
        // Baking waits one frame, because the coroutine yields null once before running it.
        StartCoroutine(WaitForFrameAnd(MainNavigationGroup.CollectAndBake));
    }
    private IEnumerator WaitForFrameAnd(Action a)
    {
        yield return null;
        a();
    }
    public void ResetAllInput()
    {
        // Both the keyboard and the gamepad mapping of the current player are replaced with
        // DeepCopy results of the default mappings, and then the UI is refreshed.
        InputManager.SetKeyboardPlayerMapping(_currentPlayer, DefaultKeyboardActionMapping.Instance.Mapping.DeepCopy());
        InputManager.SetGamepadPlayerMapping(_currentPlayer, DefaultGamepadActionMapping.Instance.Mapping.DeepCopy());

        RefreshCurrentInput();
    }

    public void RefreshCurrentInput()
    {
        for (int i = 0; i < _controllers.Count; i++)
            _controllers[i].Refresh();

        ControllerDisplay.RefreshDisplay(_currentPlayer);
        MainNavigationGroup.CollectAndBake();
    }
    public void RefreshInputSettings(int player)
    {
        _currentPlayer = player;

        for (int i = 0; i < CategoryDefinitions.Count; i++)
        {
            // Indexes _controllers by definition index; this holds because the controllers were
            // created in CategoryDefinitions order, one per entry.
            _controllers[i].Setup(CategoryDefinitions[i].CategoryName, player, MouseBlocker, this, CategoryDefinitions[i].KeyBindingDefinitions);
        }

        ControllerDisplay.RefreshDisplay(_currentPlayer);
        MainNavigationGroup.CollectAndBake();
    }

    public override void OnBack()
    {
    }
}
