/*
 * Tracks which target interfaces have a collider inside this circular trigger. The set is shared
 * by reference with the end-bullet effect as its ignored owners, so its contents change live. Each
 * interface is registered through the first of its colliders to enter. It is removed only when
 * that same collider exits or that collider's object becomes inactive.
 */
using System.Collections.Generic;
using Belvaren.Systems.TriggerEffect;
using UnityEngine;
using Utilities;

[RequireComponent(typeof(CircleCollider2D))]
public class BulletShieldBehavior : PoolSpawnedMonoBehaviour
{
    public EndBulletEffect EndBulletEffect;
    
    CircleCollider2D _collider;
    private List<Collider2D> _mapKeys = new List<Collider2D>();

    private Dictionary<Collider2D, TargetInterface> _interfaceMap =
        new Dictionary<Collider2D, TargetInterface>();

    private HashSet<TargetInterface> _interfacesInsideSet = new HashSet<TargetInterface>();
    
    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        _collider = GetComponent<CircleCollider2D>();
        EndBulletEffect.IgnoredOwners = _interfacesInsideSet;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        var iface = collision.GetComponentInParent<TargetInterface>();
        // A second collider of an interface that is already tracked is not mapped.
        if (_interfacesInsideSet.Add(iface))
        {
            _mapKeys.Add(collision);
            _interfaceMap.Add(collision,iface);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        var iface = collision.GetComponentInParent<TargetInterface>();
        if (_interfaceMap.Remove(collision))
        {
            _mapKeys.Remove(collision);
            _interfacesInsideSet.Remove(iface);
        }
    }

    private void FixedUpdate()
    {
        // Stepping i back after RemoveAt keeps the next element from being skipped.
        for (int i = 0; i < _mapKeys.Count; i++)
        {
            if (!_mapKeys[i].gameObject.activeInHierarchy)
            {
                _interfacesInsideSet.Remove(_interfaceMap[_mapKeys[i]]);
                _interfaceMap.Remove(_mapKeys[i]);
                _mapKeys.RemoveAt(i);
                i--;
            }
        }
    }

    protected override void OnDespawnDisable()
    {
        base.OnDespawnDisable();
        
        // Clearing the set rather than replacing it keeps the reference held by the effect valid.
        _mapKeys.Clear();
        _interfaceMap.Clear();
        _interfacesInsideSet.Clear();
    }
}
