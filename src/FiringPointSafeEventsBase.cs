/*
 * Base for components that react to a firing point's events: on first enable it finds the
 * FiringPointBase among its parents when none is assigned, logging an error if there is none.
 */
using UnityEngine;

public abstract class FiringPointSafeEventsBase : PoolSpawnedMonoBehaviour
{
    [Header("Edit Or Runtime")]
    public FiringPointBase FiringPoint;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        if (FiringPoint == null)
        {
            FiringPoint = GetComponentInParent<FiringPointBase>();
            if (FiringPoint == null)
            {
                Debug.LogError("FiringPoint not found on " + gameObject.name, gameObject);
            }
        }
    }
}
