/*
 * Initializes from its inspector Parent and WeaponDefinition whenever enabled.
 */
using UnityEngine;

public class StandaloneWeaponSystem : ComponentWeaponSystem
{
	[Header("Standalone")]
	public TargetInterface Parent;
	public WeaponDefinition WeaponDefinition;

	void OnEnable()
	{
		Initialize(Parent, WeaponDefinition);
	}
}
