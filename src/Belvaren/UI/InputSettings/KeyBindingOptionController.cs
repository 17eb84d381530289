/*
 * Drives one row of an input-settings list: the row shows the keyboard and gamepad entries of one
 * binding and captures a new key or gamepad control for them. Setup ties the row to a player, a
 * definition and its parent substate, then calls Refresh, which reads the current bindings from
 * InputRebindingManager into the two toggles' text, colours and navigation. While a listening flag
 * is set, Update polls for the next pressed key or control and writes it as the first entry of the
 * binding. It then hides the mouse blocker and re-enables InputManager. After each rebind the row
 * raises OnRebind and asks the parent substate to refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

namespace Belvaren.UI.InputSettings
{
    public class KeyBindingOptionController : MonoBehaviour
    {
        public Text Label;

        /// <summary>
        /// Applied to a toggle whose binding array is null or empty; DefaultColors is used once at
        /// least one entry exists.
        /// </summary>
        public ColorBlock UnboundColors;
        public ColorBlock DefaultColors;

        public UnityEvent OnRebind = new UnityEvent();

        /// <summary>
        /// Guards the one-time wiring in Setup, so a row that is set up again for another player or
        /// definition does not add the toggle listeners twice.
        /// </summary>
        private bool _isFirstSetup = true;

        /// <summary>
        /// Assigned by the first Setup call; Update deactivates it once a key or control has been
        /// captured.
        /// </summary>
        private RectTransform _mouseBlocker;

        public Toggle Keyboard;
        public Toggle Joystick;
        public Text JoystickText;
        public Text KeyboardText;

        private int _playerIndex;
        private KeyBindingDefinition _definition;
        private InputSettingsSubstate _parentSubstate;

        private Toggle _toHighlight;

        private bool _isListeningToJoystick;

        private bool _isListeningToKeyboard;

        private const bool IS_REBIND_DISABLED = true;

        private void Update()
        {
            if (_isListeningToJoystick)
            {
                GamepadInputType anyGamepad = InputRebindingManager.AnyGamepadControlDown();
                // A gamepad control is accepted only when its directional flag matches the flag of
                // the context being bound. Both tables are indexed by the enum value cast to int.
                // A directional control pressed for a non-directional context, or the reverse, is
                // ignored, and listening continues.
                if (anyGamepad != GamepadInputType.None && (GamepadInputTypeHelper.InputTypeIsDirectional[(int)anyGamepad] == ContextActionHelper.IsDirectional[(int)_definition.Context]))
                {
                    RebindJoystick(anyGamepad);
                    // Resets the input axes so the press just captured is not read again as
                    // ordinary input once InputManager is enabled.
                    AInput.ResetInputAxes();
                    _mouseBlocker.gameObject.SetActive(false);
                    InputManager.IsEnabled = true;
                }
            }
            if (_isListeningToKeyboard)
            {
                KeyCode anyKeyboard = InputRebindingManager.AnyKeyboardKeyDown();
                if (anyKeyboard != KeyCode.None)
                {
                    RebindKeyboard(anyKeyboard);
                    Input.ResetInputAxes();
                    _mouseBlocker.gameObject.SetActive(false);
                    InputManager.IsEnabled = true;
                }
            }
        }

        #region SetupInitialVisuals
        /// <summary>
        /// Later calls keep the toggle, substate and blocker from the first call and only replace
        /// the player, definition, toggle group and label.
        /// </summary>
        public void Setup(int player, ToggleGroup toggleGroup, RectTransform blocker, KeyBindingDefinition definition, InputSettingsSubstate substate)
        {
            if (_isFirstSetup)
            {
                _toHighlight = GetComponent<Toggle>();
                _parentSubstate = substate;
                _mouseBlocker = blocker;

                Joystick.onValueChanged.AddListener(JoystickToggleClick);
                Keyboard.onValueChanged.AddListener(KeyboardToggleClick);

                _isFirstSetup = false;
            }

            _playerIndex = player;
            _definition = definition;

            // Both toggles share the passed group, so turning one on turns the other off.
            Keyboard.group = Joystick.group = toggleGroup;

            Label.text = definition.KeyBindingName;

            Refresh();
        }

        public void Refresh()
        {
            // Button and Joystick subcontexts show the gamepad toggle. Every subcontext except
            // Joystick shows the keyboard toggle, so a Button row shows both.
            if (_definition.Sub == SubcontextAction.Button || _definition.Sub == SubcontextAction.Joystick)
            {
                Joystick.interactable = true;
                JoystickText.gameObject.SetActive(true);
                var curBinding = InputRebindingManager.GetGamepadBinding(_playerIndex, _definition.Context);
                if (curBinding != null && curBinding.Length > 0)
                {
                    Joystick.colors = DefaultColors;
                    // Only the first bound entry is shown; any further entries in the array stay
                    // bound but are not displayed.
                    JoystickText.text = curBinding[0].ToString();
                }
                else
                {
                    Joystick.colors = UnboundColors;
                    JoystickText.text = "None";
                }
            }
            else
            {
                // Mode None stops controller navigation from landing on the disabled toggle.
                Joystick.interactable = false;
                Navigation nav = Joystick.navigation;
                nav.mode = Navigation.Mode.None;
                Joystick.navigation = nav;
                JoystickText.gameObject.SetActive(false);
            }

            if (_definition.Sub != SubcontextAction.Joystick)
            {
                Keyboard.interactable = true;
                Navigation nav = Keyboard.navigation;
                nav.mode = Navigation.Mode.Explicit;
                Keyboard.navigation = nav;
                KeyboardText.gameObject.SetActive(true);
                var curBinding = InputRebindingManager.GetKeyboardBinding(_playerIndex, _definition.Context, _definition.Sub);
                if (curBinding != null && curBinding.Length > 0)
                {
                    Keyboard.colors = DefaultColors;
                    KeyboardText.text = curBinding[0].Readable();
                }
                else
                {
                    Keyboard.colors = UnboundColors;
                    KeyboardText.text = "None";
                }
            }
            else
            {
                Keyboard.interactable = false;
                Navigation nav = Keyboard.navigation;
                nav.mode = Navigation.Mode.None;
                Keyboard.navigation = nav;
                KeyboardText.gameObject.SetActive(false);
            }

            // When both toggles are usable, Right from the keyboard toggle reaches the gamepad
            // toggle and Left returns. Other directions keep the targets the navigation already
            // held.
            if (Joystick.interactable && Keyboard.interactable)
            {
                Navigation nav = Keyboard.navigation;
                nav.mode = Navigation.Mode.Explicit;
                nav.selectOnRight = Joystick;
                Keyboard.navigation = nav;

                nav = Joystick.navigation;
                nav.mode = Navigation.Mode.Explicit;
                nav.selectOnLeft = Keyboard;
                Joystick.navigation = nav;

                Navigation thisOption = Joystick.navigation;
                thisOption.mode = Navigation.Mode.Explicit;
                Joystick.navigation = thisOption;
            }
        }
        #endregion

        private void JoystickToggleClick(bool value)
        {
        }

        private void KeyboardToggleClick(bool value)
        {
        }

        /// <summary>
        /// Replaces only the first entry of the current binding and keeps the rest. A null or empty
        /// binding yields an array holding just the input. For example, current {A, B} with input X
        /// gives {X, B}.
        /// </summary>
        private void RebindJoystick(GamepadInputType input)
        {
            GamepadInputType[] currentbinding = InputRebindingManager.GetGamepadBinding(_playerIndex, _definition.Context);
            List<GamepadInputType> newBinding;
            if (currentbinding != null)
            {
                newBinding = new List<GamepadInputType>(currentbinding);
            }
            else
            {
                newBinding = new List<GamepadInputType>();
            }
            if (newBinding.Count > 0)
            {
                newBinding[0] = input;
            }
            else
            {
                newBinding.Add(input);
            }


            // The toggle is turned off and the binding stored before OnRebind and the substate
            // refresh run, so both see the new binding.
            Joystick.isOn = false;
            InputRebindingManager.RebindGamepadAction(_playerIndex, _definition.Context, newBinding.ToArray());
            OnRebind.Invoke();
            _parentSubstate.RefreshCurrentInput();
        }
        /// <summary>
        /// Uses the same first-entry replacement as RebindJoystick, but reads and stores the
        /// binding per context and subcontext, so one context can hold different keys for each
        /// subcontext.
        /// </summary>
        private void RebindKeyboard(KeyCode input)
        {

            KeyCode[] currentbinding = InputRebindingManager.GetKeyboardBinding(_playerIndex, _definition.Context, _definition.Sub);
            
            List<KeyCode> newBinding;
            if (currentbinding != null)
            {
                newBinding = new List<KeyCode>(currentbinding);
            }
            else
            {
                newBinding = new List<KeyCode>();
            }
            if (newBinding.Count > 0)
            {
                newBinding[0] = input;
            }
            else
            {
                newBinding.Add(input);
            }

            Keyboard.isOn = false;
            InputRebindingManager.RebindKeyboardAction(_playerIndex, _definition.Context, _definition.Sub, newBinding.ToArray());
            OnRebind.Invoke();
            _parentSubstate.RefreshCurrentInput();
        }
    }
}
