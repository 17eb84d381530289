using UnityEngine;

/// <summary>
/// Modifier is 0 here but 1 in WeaponPartType, so don't cast between them.
/// </summary>
public enum WeaponComponentType {
	Modifier, // Generic modifiers, such as damage, firerate, spread etc
	Special, //Special components, such as lightnings, tracking, homing, etc
}
