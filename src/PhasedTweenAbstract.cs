/*
 * Base for phased tweens: subclasses supply reset, start and stop, while Cache is optional and
 * gizmos stay disabled.
 */
using UnityEngine;
public abstract class PhasedTweenAbstract : PoolSpawnedMonoBehaviour, IDrawGizmoControl {
    [Header("Inner State - DO NOT CHANGE!")]
    public bool IsExecuting;

    public abstract void ResetExecution();
    public abstract void StartExecution();
    public abstract void StopExecution();

    public virtual void Cache() { }

    public bool CanDrawGizmos()
    {
        return false;
    }

}
