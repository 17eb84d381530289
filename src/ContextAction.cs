/// <summary>
/// Input actions grouped as combat, movement and interaction, minimap, UI navigation and menu, and
/// component switching.
/// </summary>
public enum ContextAction
{
    Fire,
    Special,
    SwitchWeapon,

    Movement,
    Aim,
    Interact,
    Nitro,

    Minimap,

    Accept,
    Cancel,
    UIMovement,
    UITabSwitchPositive,
    UITabSwitchNegative,
    Menu,

    ComponentSwitching
}
