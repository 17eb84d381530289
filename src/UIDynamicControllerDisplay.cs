/*
 * Labels each gamepad key graphic with the allowed action bound to it and hides the graphics that
 * receive no action. A negative player index reads the default gamepad mapping; any other index
 * reads that player's mapping. OnEnable runs this automatically when DoAutoInitialize is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIDynamicControllerDisplay : MonoBehaviour
{
    public bool DoAutoInitialize;
    public List<ContextAction> AllowedActions = new List<ContextAction>();
    public List<UIDynamicControllerDisplayKey> Keys = new List<UIDynamicControllerDisplayKey>();

    public int AutoInitializePlayer = -1;

    void OnEnable()
    {
        if (DoAutoInitialize)
        {
            RefreshDisplay(AutoInitializePlayer);
        }
    }

    public void RefreshDisplay(int player)
    {
        // Starts with every key and removes each one that receives an action, so whatever remains
        // at the end gets hidden.
        HashSet<UIDynamicControllerDisplayKey> keysLeft = new HashSet<UIDynamicControllerDisplayKey>(Keys);

        List<GamepadInputActionMapping.GamepadInputActionBinding> bindings = null;
        if (player < 0)
        {
            bindings = DefaultGamepadActionMapping.Instance.Mapping.Bindings;
        }
        else
        {
            bindings = InputManager.GetGamepadPlayerMapping(player).Bindings;
        }

        foreach (var binding in bindings)
        {
            if (AllowedActions.Contains(binding.Type) == false)
                continue;

            if (binding.InputTypes == null || binding.InputTypes.Length == 0)
                continue;

            for (int i = 0; i < Keys.Count; i++)
            {
                // Only the first input of a binding is matched. When two allowed actions share
                // that input, the later binding in the list sets the label.
                if (Keys[i].MyType == binding.InputTypes[0])
                {
                    Keys[i].gameObject.SetActive(true);
                    keysLeft.Remove(Keys[i]);
                    Keys[i].SetAction(binding.Type);
                }
            }
        }

        foreach (var key in keysLeft)
        {
            key.gameObject.SetActive(false);
        }
    }
}
