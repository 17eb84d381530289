/*
 * Drives an enemy's engine particle effects. On first enable it can spawn an effect prefab from
 * the pool, initialize that prefab's ICustomInitializable components and cache every child
 * ParticleSystem; each later enable turns emission back on. When ShouldDisableWhileMoving is set,
 * LateUpdate compares this frame's EntityMovement velocity with the last one, switching emission
 * off when movement starts and on when it stops.
 */
using UnityEngine;

public class EnemyEngineController : PoolSpawnedMonoBehaviour
{
    [Header("Prepare")]
    public bool ShouldSpawnEffectPrefab;
    public GameObject EffectPrefabToSpawn;
    public Transform EffectInstanceParent;

    private EntityMovement _entityMovement;
    private ParticleSystem[] _systems;

    [Header("Runtime")]
    public bool ShouldDisableWhileMoving = true;
    private Vector3 _lastVelocity;
    private bool _areSystemsActive;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        if (ShouldSpawnEffectPrefab)
        {
            // The instance is spawned before _systems is gathered, so when it is parented under
            // this transform (the default when EffectInstanceParent is null) its particle systems
            // are cached too.
            Transform instance = Utilities.Pool.Instance.Spawn(EffectPrefabToSpawn.transform,
                    transform.position,
                    Quaternion.identity,
                    EffectInstanceParent == null ? transform : EffectInstanceParent);

            ICustomInitializable[] initiables = instance.GetComponentsInChildren<ICustomInitializable>();
            for (int i = 0; i < initiables.Length; i++)
            {
                initiables[i].Initialize();
            }
        }

        // The array is filled once, so particle systems added to the children later are neither
        // colored nor toggled.
        _systems = GetComponentsInChildren<ParticleSystem>();

        if (ShouldDisableWhileMoving)
        {
            _entityMovement = GetComponentInParent<EntityMovement>();
        }
    }

    protected override void OnEachEnable()
    {
        base.OnEachEnable();
        SetActiveSystems(true);

        // Resetting to zero makes the first moving frame after a respawn count as the start of
        // movement.
        _lastVelocity = Vector3.zero;
    }

    /// <summary>
    /// MainModule is a handle into the particle system, so writing startColor through the local
    /// copy still changes the system itself.
    /// </summary>
    public void SetColor(Color color)
    {
        for (int i = 0; i < _systems.Length; i++)
        {
            ParticleSystem ps = _systems[i];
            ParticleSystem.MainModule main = ps.main;
            main.startColor = color;
        }
    }

    private void SetActiveSystems(bool value)
    {
        _areSystemsActive = value;
        for (int i = 0; i < _systems.Length; i++)
        {
            _systems[i].SetEmissionActive(value);
        }
    }

    private void LateUpdate()
    {
        if (ShouldDisableWhileMoving)
        {
            Vector3 currentVelocity = _entityMovement.Velocity();

            // Only transitions act: last velocity (0,0) and current (1,0) with emission on turns
            // it off, and the reverse turns it back on; steady motion or steady rest changes
            // nothing.
            if (_areSystemsActive && _lastVelocity.sqrMagnitude <= 0 && currentVelocity.sqrMagnitude > 0)
            {
                SetActiveSystems(false);
            }
            if (!_areSystemsActive && _lastVelocity.sqrMagnitude > 0 && currentVelocity.sqrMagnitude <= 0)
            {
                SetActiveSystems(true);
            }
            _lastVelocity = currentVelocity;
        }
    }
}
