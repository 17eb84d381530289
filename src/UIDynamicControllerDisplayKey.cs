/*
 * Labels one gamepad control graphic with an action's name, finding a child Text on first use when
 * none is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDynamicControllerDisplayKey : MonoBehaviour
{
    public GamepadInputType MyType;
    public Text DisplayText;

    public void SetAction(ContextAction contextAction)
    {
        if (DisplayText == null)
        {
            DisplayText = GetComponentInChildren<Text>();
        }
        DisplayText.text = contextAction.Name();
    }
}
