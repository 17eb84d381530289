/*
 * When the DestroyableStatEntity on this object or its children dies, triggers every
 * AbstractEffect on this GameObject and returns to the pool the nearest TargetInterface's
 * transform among the parents, or this transform when there is none.
 */
using UnityEngine;
using StatSystem;
using Utilities;
using Belvaren.Systems.TriggerEffect;

public class EnemyOnDieDespawn : MonoBehaviour
{
    private Transform _toDespawn;

    private void Start()
    {
        TargetInterface ti = GetComponentInParent<TargetInterface>();
        if (ti != null)
        {
            _toDespawn = ti.transform;
        }
        else
        {
            _toDespawn = transform;
        }

        DestroyableStatEntity dse = GetComponentInChildren<DestroyableStatEntity>();
        // Start runs once per component lifetime, so the subscription is made once even when the
        // object is reused from the pool.
        dse.OnDied.AddListener(
            delegate(DestroyableStatEntity t)
            {
                Despawn();
            });
    }

    private void Despawn()
    {
        AbstractEffect[] effects = GetComponents<AbstractEffect>();

        for (int i = 0; i < effects.Length; i++)
        {
            effects[i].Trigger(gameObject);
        }

        Pool.Instance.Despawn(_toDespawn, true);
    }
}
