/*
 * Initializes the inherited weapon system in Start with the inspector-set Owner and
 * EditTimeDefinition.
 */
using UnityEngine;

public class SelfFireComponentWeaponSystem : ComponentWeaponSystem
{
    public TargetInterface Owner;
    [SerializeField]
    public WeaponDefinition EditTimeDefinition;

    private void Start()
    {
        Initialize(Owner, EditTimeDefinition);
    }
}
