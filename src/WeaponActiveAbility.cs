/*
 * Ability that fires a weapon system once per Apply. Initialize spawns the weapon from
 * WeaponDefinition as a child with infinite ammo and gives it the owner. A missing definition is
 * logged and leaves Apply doing nothing. Each LateUpdate turns this object, and the weapon with
 * it, to the owner's facing about the Z axis.
 */
using StatSystem;
using UnityEngine;

public class WeaponActiveAbility : AbstractActiveAbility
{
    public WeaponId WeaponSystemID;
    public WeaponDefinition WeaponDefinition;

    private BaseWeaponSystem _spawnedWeaponSystem;
    
    public override void Initialize(EntityInterface ownerInterface)
    {
        base.Initialize(ownerInterface);

        _myTransform = transform;
        var definition = WeaponDefinition;
        if (definition == null)
        {
            Debug.LogError($"Weapon definition is null on {gameObject.name}",gameObject);
            _spawnedWeaponSystem = null;
            return;
        }

        _spawnedWeaponSystem = WeaponComponentManager.Spawn(definition);
        var spawnedWeaponSystemTransform = _spawnedWeaponSystem.transform;
        spawnedWeaponSystemTransform.SetParent(transform);
        spawnedWeaponSystemTransform.localPosition=Vector3.zero;
        _spawnedWeaponSystem.InfiniteAmmo = true;
        _spawnedWeaponSystem.Initialize(ownerInterface);
    }

    public override void Apply()
    {
        if (_spawnedWeaponSystem!=null)
        {
            _spawnedWeaponSystem.ShootOnce();
        }
    }

    private Transform _myTransform;
    /// <summary>
    /// Relies on Initialize having set _myTransform and the owner before the first LateUpdate runs.
    /// </summary>
    private void LateUpdate()
    {
        _myTransform.rotation = Quaternion.Euler(0,0,_ownerInterface.Facing.ToAngleDegrees());
    }
}
