using System.Collections;
using System.Collections.Generic;
using StatSystem;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities;


public abstract class BaseWeaponPart : ScriptableObject
{
    /// <summary>
    ///     Image that is displayed next to the weapon parts in the pickup/upgrade screen
    /// </summary>
    public Sprite DisplayIconSprite;

    [Header("Display Data")]
    /// <summary>
    ///     Internal reference ID so it can be looked up by whichever is serializing this ScriptableObject.
    /// </summary>
    public string ID = string.Empty;

    /// <summary>
    ///     Name used for display purposes.
    /// </summary>
    public string DisplayName = string.Empty;

    /// <summary>
    ///     Description of weapon used for display purposes.
    /// </summary>
    public string DisplayDescription = string.Empty;

    [Header("Functional Data")]
    /// <summary>
    ///     Initial required component count to unlock this component
    /// </summary>
    public int RequiredComponentsToUnlock = 10;

    /// <summary>
    ///     Health of this component.
    /// </summary>
    public int Durability = 100;
}

public class BulletFactory : MonoBehaviour
{
    private static BulletFactory _instance = null;
    private const string RESOURCE_PATH = "BulletFactory";

    private Transform _transform;

    [FormerlySerializedAs("ShapeFirePrefab")]
    public Transform ProjectileShapeFirePrefab;
    public Transform BeamShapeFirePrefab;

    /// <summary>
    ///     I want a bullet pool to be created per weapon set of bullet 'production'.
    ///     The BulletPool allows creation and despawning of bullet instances, which handles the
    ///     pooling detail.
    /// </summary>
    public class BulletPool
    {
        /// <summary>
        ///     Check to ID this pool if we generate a log.
        /// </summary>
        private static int _current_debug_id = 0;

        private AbstractBullet _prefab = null;

        /// <summary>
        ///     The set of stats for the bullets of this instance.
        /// </summary>
        public ModifiedBulletStats Stats;

        private Queue<AbstractBullet> _despawnedInstances;
        private HashSet<AbstractBullet> _spawnedInstances;

        public HashSet<string> ComponentIDs = new HashSet<string>();

        private int _debug_id;
        private bool _isValid = true;


        /// <summary>
        /// Builds the main stats plus a sub pool with the same modifiers but splitting disabled,
        /// which is the pool split bullets are drawn from.
        /// </summary>
        public BulletPool(AbstractBullet prefab, ComponentWeaponSystem cws, params BulletModifier[] modifiers)
        {
            if (cws != null)
            {
                var c = cws.Components;
                for (int i = 0; i < c.Count; i++)
                {
                    this.ComponentIDs.Add(c[i].ID);
                }
            }

            // Each pool, sub pools included, takes the next number from a shared counter.
            _debug_id = _current_debug_id;
            _current_debug_id++;

            _spawnedInstances = new HashSet<AbstractBullet>();
            _despawnedInstances = new Queue<AbstractBullet>();

            this.Stats = new ModifiedBulletStats(prefab.BaseStats, modifiers);

            var modifiersForSubInstances = new BulletModifier[modifiers.Length];
            for (int i = 0; i < modifiersForSubInstances.Length; i++)
            {
                // BulletModifier is copied here only if it is a struct; if it is a class, this
                // also clears DoSplit on the modifiers the main stats read.
                BulletModifier modifier = modifiers[i];
                modifier.DoSplit = false; //Can't split a split.
                modifiersForSubInstances[i] = modifier;
            }

            var subInstanceStats = new ModifiedBulletStats(prefab.BaseStats, modifiersForSubInstances);

            // The sub pool is built through the private constructor, which makes no sub pool of
            // its own, so the chain stops one level down.
            SubPool = new BulletPool(prefab, subInstanceStats);

            _prefab = prefab;
        }

        /// <summary>
        ///     Generally, pools are generated from ComponentWeaponSystem based on an AbstractBullet and any modifiers.
        ///     However, this pool is used for the sub-bullet pool. It's done slightly differently, because we need to re-use the
        ///     same ModifiedBulletStat for the main pool... not exactly ideal, but it works for the moment.
        /// </summary>
        /// <param name="prefab"></param>
        /// <param name="stats"></param>
        private BulletPool(AbstractBullet prefab, ModifiedBulletStats stats)
        {
            _debug_id = _current_debug_id;
            _current_debug_id++;

            _spawnedInstances = new HashSet<AbstractBullet>();
            _despawnedInstances = new Queue<AbstractBullet>();

            this.Stats = stats;

            _prefab = prefab;
        }

        /// <summary>
        ///     Gets the sub pool, if any... may be null, in which case do nothing.
        /// </summary>
        public BulletPool SubPool { get; protected set; }

        /// <summary>
        /// Assigning a prefab, null included, first invalidates the pool, so queued instances are
        /// released and later despawns leave the pool.
        /// </summary>
        public AbstractBullet Prefab
        {
            get { return _prefab; }
            set
            {
                InvalidatePrefab();
                _prefab = value;
            }
        }


        /// <summary>
        ///     Spawns (or re-spawn) a bullet.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="orientation"></param>
        /// <param name="owner"></param>
        /// <param name="parent"></param>
        /// <returns></returns>
        public AbstractBullet Spawn(Vector2 position, Vector2 orientation, TargetInterface owner = null, IDamageCarrier parent = null)
        {
            return Spawn(position, orientation.ToAngleDegrees(), owner, parent);
        }

        public AbstractBullet Spawn(Vector2 position, float angle, TargetInterface owner = null, IDamageCarrier parent = null)
        {
            if (_prefab == null)
            {
                Debug.LogError("Discarding attempt to spawn null prefab instance!");
                return null;
            }

            AbstractBullet instance = null;
            // Skips queued entries that compare equal to null, such as Unity objects destroyed
            // while they sat in the queue.
            while (_despawnedInstances.Count > 0 && instance == null)
            {
                instance = _despawnedInstances.Dequeue();
            }

            if (instance != null)
            {
                instance.transform.position = position;
                instance.transform.rotation = Quaternion.Euler(0f, 0f, angle);
                instance.gameObject.SetActive(true);
                // Reused instances get OnSpawned broadcast here; fresh ones come from
                // Pool.Instance.Spawn instead.
                instance.BroadcastMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
            }
            else
            {
                var spawned = Pool.Instance.Spawn(Prefab.transform, position, Quaternion.Euler(0f, 0f, angle));
                instance = spawned.GetComponent<AbstractBullet>();

                if (instance == null)
                {
                    Debug.LogError("What? no abstract bullet for " + spawned, spawned);
                }

                //Apparently doen't work unless the object active? 
                if (!instance.gameObject.activeSelf)
                {
                    instance.gameObject.SetActive(true);
                }
            }

            // Every spawned bullet records this pool so it can hand itself back on despawn.
            instance.MyPool = this;

            _spawnedInstances.Add(instance);
            // All bullets sit under the factory's transform; reading Instance may create the
            // factory.
            instance.transform.SetParent(Instance._transform);
            instance.Setup(owner, parent);
            return instance;
        }

        /// <summary>
        /// Only instances tracked by a valid pool go back into the queue; anything else is passed
        /// to the global Pool.
        /// </summary>
        public void Despawn(AbstractBullet instance)
        {
            // An invalid pool stops tracking the instance and drops its pool reference, then falls
            // through to the global despawn below.
            if (!_isValid)
            {
                //Prefab was unassigned, so we're not performing any despawn operations, simply leaking.
                _spawnedInstances.Remove(instance);
                instance.MyPool = null;
            }


            if (_isValid && _spawnedInstances.Remove(instance))
            {
                //Allow the bullet to despawn itself... no telling what it will need
                instance.gameObject.BroadcastMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
                instance.gameObject.SetActive(false);
                _despawnedInstances.Enqueue(instance);
            }
            else
            {
                Pool.Instance.Despawn(instance.transform, true);
            }
        }

        /// <summary>
        ///     This callback indicates that any bullets that are not attached to the scene need to be despawned. 
        ///     Usage of this method indicates that (1) the weapon prefab has been invalidated (2) our application
        ///     believes (1) will not cause a massive memory leak.
        /// </summary>
        public void InvalidatePrefab()
        {
            _isValid = false;

            while (_despawnedInstances.Count > 0)
            {
                AbstractBullet instance = _despawnedInstances.Dequeue();

                instance.MyPool = null;

                if (instance.MyTransform == null)
                {
                    Debug.LogError("Despawned bullet instance isn't initialized!");
                }
                Pool.Instance.Despawn(instance.transform, true);
            }

            _spawnedInstances.Clear();

            // The sub pool shares the prefab, so it is invalidated with its parent.
            if (SubPool != null)
            {
                SubPool.InvalidatePrefab();
            }
        }
    }

#region FactoryBoilerplate

    /// <summary>
    /// Lazily finds a factory in the scene or instantiates the Resources prefab, and runs
    /// Initialize only on that first lookup.
    /// </summary>
    public static BulletFactory Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<BulletFactory>();
                if (_instance == null)
                {
                    GameObject prefab = Resources.Load<GameObject>(RESOURCE_PATH);
                    _instance = GameObject.Instantiate(prefab).GetComponent<BulletFactory>();
                }

                _instance.Initialize();
            }
            return _instance;
        }

    }

    private Dictionary<AbstractBullet, BulletPool> _pools = new Dictionary<AbstractBullet, BulletPool>();

    private void Initialize()
    {
        _transform = transform;
    }

    /// <summary>
    /// Prepools player bullets based on their identifiers.
    /// </summary>
    /// <param name="count"></param>
    /// <param name="definitionIds"></param>
    public void PrepoolPlayerBullets(int count, params string[] definitionIds)
    {
        // Each bullet prefab is prepooled once, even when several definitions share it.
        HashSet<Transform> prepopulateBullets = new HashSet<Transform>();
        for (int i = 0; i < definitionIds.Length; i++)
        {
            WeaponDefinition comp = WeaponComponentManager.Instance.GetDefinitionByID(definitionIds[i]);
            if (comp != null)
            {
                if (prepopulateBullets.Add(comp.Bullet.transform))
                {
                    Utilities.Pool.Instance.SpawnToDespawned(comp.Bullet.transform, count);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Always builds a new pool; nothing here caches it.
    /// </summary>
    public static BulletPool RequestPool(AbstractBullet prefab, ComponentWeaponSystem cws, params BulletModifier[] mods)
    {
        BulletPool pool = new BulletPool(prefab, cws, mods);

        return pool;
    }


    public void SpawnSingleShapePool(BulletPool pool, BaseFiringShapeDefinition shape, TargetInterface owner, IDamageCarrier parent, Vector2 position, Vector2 orientation, float damageModifier)
    {
        Transform spawned = null;
        BaseShapeRealiser realiser = null;
        // Beam prefabs use the beam realiser prefab; every other prefab uses the projectile one.
        if (pool.Prefab is BeamBehaviour)
        {
            spawned = Pool.Instance.Spawn(BeamShapeFirePrefab, position, Quaternion.Euler(0f, 0f, orientation.ToAngleDegrees()));
        }
        else
        {
            spawned = Pool.Instance.Spawn(ProjectileShapeFirePrefab, position, Quaternion.Euler(0f, 0f, orientation.ToAngleDegrees()));
        }

        realiser = spawned.GetComponent<BaseShapeRealiser>();
        realiser.DamageModifier = damageModifier;

        // No weapon system is passed, so the realiser makes its own empty OnShotFired event.
        realiser.Setup(pool, shape, owner, null, parent);

        // The realiser drives itself and is despawned by OnSelfShapeDone once its shape finishes.
        realiser.SetSelfUpdate(true, OnSelfShapeDone);
    }

    /// <summary>
    /// Spawns a single shape to the pool - this really needs to be refactored, but not in the middle of Alpha.
    /// </summary>
    /// <param name="shape"></param>
    /// <param name="prefab"></param>
    /// <param name="owner"></param>
    /// <param name="parent"></param>
    /// <param name="position"></param>
    /// <param name="orientation"></param>
    public void SpawnSingleShapePool(BaseFiringShapeDefinition shape, AbstractBullet prefab, TargetInterface owner, IDamageCarrier parent, Vector2 position, Vector2 orientation, float damageModifier)
    {
        BulletPool pool = null;
        // Shape pools are kept per prefab, with no modifiers, and live as long as the factory.
        if (!_pools.ContainsKey(prefab))
        {
            pool = RequestPool(prefab, null);
            _pools.Add(prefab, pool);
        }
        else
        {
            pool = _pools[prefab];
        }

        SpawnSingleShapePool(pool, shape, owner, parent, position, orientation, damageModifier);
    }

    /// <summary>
    ///     Callback for a spawned shape realiser that is set to auto update... basically, this means the
    ///     caller of SpawnPool doesn't have any behaviours to support the shape it was made to deal with... thus,
    ///     we clean it up once.
    /// </summary>
    /// <param name="obj"></param>
    private void OnSelfShapeDone(BaseShapeRealiser obj)
    {
        Utilities.Pool.Instance.Despawn(obj.MyTransform, true);
    }

    /// <summary>
    /// Clearing the prefab goes through the setter, which invalidates the pool and its sub pool.
    /// </summary>
    public static void DiscardPool(BulletPool pool)
    {
        pool.Prefab = null;
    }

    private void OnDestroy()
    {
        _instance = null;
    }
}
