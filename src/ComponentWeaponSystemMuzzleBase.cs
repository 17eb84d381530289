/*
 * Hooks for attaching to and detaching from a weapon system. Subclasses override them.
 */
using UnityEngine;

public class ComponentWeaponSystemMuzzleBase : PoolSpawnedMonoBehaviour
{
    public virtual void Setup(ComponentWeaponSystem ws)
    {

    }

    public virtual void Unsetup(ComponentWeaponSystem ws)
    {

    }
}
