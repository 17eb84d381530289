/// <summary>
/// Weapon part kinds: definition, modifier or special.
/// </summary>
public enum WeaponPartType {
	Definition,
	Modifier,
	Special,
}
