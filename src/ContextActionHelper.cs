/// <summary>
/// Per-action facts, indexed by the ContextAction value.
/// </summary>
public static class ContextActionHelper
{
    /// <summary>
    /// True for actions read as a direction (sticks, DPad, key axes), in ContextAction order.
    /// </summary>
    public static readonly bool[] IsDirectional = new bool[] {
        false,  // Fire
        false,  // Special
        false,  // SwitchWeapon

        true,   // Movement
        true,   // Aim
        false,  // Interact
        false,  // Nitro

        false,  // Minimap

        false,  // Accept
        false,  // Cancel
        true,   // UIMovement
        false,  // UITabSwitchPositive
        false,  // UITabSwitchNegative
        false,  // Menu

        true    // ComponentSwitching
    };

    /// <summary>
    /// The name shown to players, e.g. "Switch weapon" for SwitchWeapon.
    /// </summary>
    public static string Name(this ContextAction action)
    {
        switch (action)
        {
            case ContextAction.Fire: return "Fire";
            case ContextAction.Special: return "Special ability";
            case ContextAction.SwitchWeapon: return "Switch weapon";
            case ContextAction.Movement: return "Move";
            case ContextAction.Aim: return "Aim";
            case ContextAction.Interact: return "Interact";
            case ContextAction.Nitro: return "Boost";
            case ContextAction.Minimap: return "Map";
            case ContextAction.Accept: return "Accept";
            case ContextAction.Cancel: return "Cancel";
            case ContextAction.UIMovement: return "Navigate";
            case ContextAction.UITabSwitchPositive: return "Next tab";
            case ContextAction.UITabSwitchNegative: return "Previous tab";
            case ContextAction.Menu: return "Menu";
            case ContextAction.ComponentSwitching: return "Switch component";
            default: return action.ToString();
        }
    }
}
