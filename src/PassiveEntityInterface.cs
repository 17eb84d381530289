/*
 * Entity interface backed by serialized references. Liveness and invulnerability come from the
 * assigned stat entity and read false when none is set, and the entity never reports hidden.
 */
using StatSystem;
using UnityEngine;

public class PassiveEntityInterface : EntityInterface
{
    [SerializeField]
    private DestroyableStatEntity _statEntity;
    public override DestroyableStatEntity DestroyableStatEntity => _statEntity;

    public override bool IsAlive => _statEntity != null && _statEntity.IsAlive;

    public override bool IsHidden => false;

    public override bool IsInvulnerable => _statEntity != null && _statEntity.IsInvulnerable;

    [SerializeField]
    private EntityWeaponSystemManager _weaponSystem;
    public override EntityWeaponSystemManager WeaponSystemManager => _weaponSystem;
}
