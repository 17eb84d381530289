/*
 * Registers a pooled occludable object with its sector on enable or spawn and unregisters it on
 * despawn, with _isRegistered making repeated enables register only once.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class OcclusionObjectSectorRegistration : SectorRegistrationBase
{
    private bool _isRegistered;
    private OcclusionCullingDataComponent _occlusion;
    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        _occlusion = GetComponent<OcclusionCullingDataComponent>();
    }

    /// <summary>
    /// Calls ForceActivate on the occlusion component, when there is one, before the object goes
    /// back to the pool.
    /// </summary>
    public void ForceDespawn()
    {
        if(_occlusion)
        {
            _occlusion.ForceActivate();
        }
        Utilities.Pool.Instance.Despawn(MyTransform, true);
    }

    protected override void OnEachEnable()
    {
        base.OnEachEnable();
        if (!_isRegistered)
        {
            Register();
        }
    }

    protected override void OnSpawnEnable()
    {
        if (!_isRegistered)
        {
            Register();
        }
    }

    protected override void OnDespawnDisable()
    {
        if (_isRegistered)
        {
            Unregister();
        }
    }

    protected override void Register()
    {
        // The flag is set before the base call, so it turns true even when CanRegister rejects;
        // the base class's own flag then decides whether the manager is called.
        _isRegistered = true;
        base.Register();
    }

    protected override void Unregister()
    {
        _isRegistered = false;
        base.Unregister();
    }
}
