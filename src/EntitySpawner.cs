using UnityEngine;
using System.Collections.Generic;
using Belvaren.Systems;
using Belvaren.Systems.TriggerEffect;
using Utilities;
using UnityEngine.Serialization;
using Belvaren.Data.GameObjectTheme;
using DallaTec;
using Belvaren.Data;

/// <summary>
/// Used to spawn and keep track of spawned objects
/// </summary>
public class EntitySpawner : AbstractTrigger, IDamageCarrier
{
	public enum TriggerType
	{
		OnSpawn,
		OnSpawnDied,
		OnAllSpawnsDied,
	}

	public TriggerType TriggerEventType;
	public Transform ParentTransform;

	[IDString("GameObjectThemeDataManager", GroupIDPropertyPath = "ThemeDataID")]
	public string ToSpawnID;

	[Header("Positioner")]
	public PositionerAbstract Positioner;
	public SafeEvent<EntityInterface> OnSpawn = new SafeEvent<EntityInterface>();

	[Header("Basic parameters")]
	[FormerlySerializedAs("SpawnBullet")]
	public Transform SpawnBulletPrefab;
	public int MaxSpawned;

	[Header("Visuals")]
	public Transform SpawnerSpawnEffect;
	public Transform ConnectionPermanentEffectForPoint;
	public Transform SpawneeBehindEffect;
	public SpriteRenderer SpawneeDisplayRenderer;

	[Header("Entity parameters")]
	public BDTreeEntityDescriptor SpawnedEntityDescriptor;
				 
	private bool _isCached;
	private Transform _myTransform;

	protected int _currentSpawnedCount;
	private bool _isApplicationQuitting;
	private GameObject _gameobject;

	// Tracking lists
	private EntityCollection<EntityInterface> _trackedSpawnList = new EntityCollection<EntityInterface>();
	private List<Transform> _connectionPermanentEffectInstances = new List<Transform>();
	private List<Transform> _spawneeBehindEffectInstances = new List<Transform>();
	private HashSet<SpawnEffect> _queuedEffects = new HashSet<SpawnEffect>();

	[Header("Testing")]
	public List<GameObject> BulletObjects = new List<GameObject>();

	/// <summary>
	/// How many spawns are currently active
	/// </summary>
	public int SpawnedCount { get { return _currentSpawnedCount; } }

	private EntityCollection<EntityInterface> TrackedSpawnList { get { return _trackedSpawnList; } set { _trackedSpawnList = value; } }

	/// <summary>
	/// Whether to instantly spawn the enemies, or wait for trigger.
	/// </summary>
	[FormerlySerializedAs("SpawnWhenSpawned")]
	public bool Prewarmed = true;

	[IDString("GameObjectThemeDataManager", IsGroupID = true)]
	public string ThemeDataID = "Enemies";

	public float SpawnEffectTime = 1f;

	protected override void OnFirstEnable()
	{
		base.OnFirstEnable();
		Cache();
	}

	protected override void OnSpawnEnable()
	{
		base.OnSpawnEnable();
		// Tracking restarts on each spawn from the pool; earlier spawns are no longer counted.
		TrackedSpawnList.Clear();
		// Do nothing until a trigger.
		if(Prewarmed) { SpawnAll(); }

		// Spawn extras
		if(!ReferenceEquals(Positioner, null) && Positioner is PositionerPoint)
		{
			var posPoint = Positioner as PositionerPoint;
			for (int i = 0; i < posPoint.Points.Length; i++)
			{
				if(ConnectionPermanentEffectForPoint != null)
				{
					var effect = Pool.Instance.Spawn(ConnectionPermanentEffectForPoint, _myTransform.position, Quaternion.identity, _myTransform);
					var lineRenderer = effect.GetComponent<LineRendererTilePan>();
					lineRenderer.Setup(_myTransform.position, posPoint.Points[i].position);
					_connectionPermanentEffectInstances.Add(effect);
				}

				if(SpawneeBehindEffect != null)
				{
					var effect = Pool.Instance.Spawn(SpawneeBehindEffect, posPoint.Points[i].position, Quaternion.identity, _myTransform);
					_spawneeBehindEffectInstances.Add(effect);
				}
			}
		}
	}

	protected override void OnEachEnable()
	{
		base.OnEachEnable();
		_currentSpawnedCount = TrackedSpawnList.Count;
	}

	void OnApplicationQuit()
	{
		_isApplicationQuitting = true;
	}

	protected override void OnEachDisable()
	{
		base.OnEachDisable();
		if(_isApplicationQuitting) { return; }
	}

	/// <summary>
	/// Cleanup
	/// </summary>
	protected override void OnEachDespawn()
	{
		base.OnEachDespawn();
		StopAllCoroutines();

		// Remove listeners from uncompleted effects spawning
		foreach (var item in _queuedEffects)
		{
			item.OnSpawned.RemoveListener(OnSpawnedListener);
		}
		_queuedEffects.Clear();

		// Remove listeners from objects we own
		for (int i = 0; i < TrackedSpawnList.Count; i++)
		{
			TrackedSpawnList[i].AsEntityInterface.OnEntityDied.RemoveListener(EntityDiedListener);
		}

		// Have to pool and despawn these manually
		for(int i = 0; i < _connectionPermanentEffectInstances.Count; i++) { Pool.Instance.Despawn(_connectionPermanentEffectInstances[i]); }
		for(int i = 0; i < _spawneeBehindEffectInstances.Count; i++) { Pool.Instance.Despawn(_spawneeBehindEffectInstances[i]); }
		_connectionPermanentEffectInstances.Clear();
		_spawneeBehindEffectInstances.Clear();
	}

	protected override void OnDestroy()
	{
		// Remove listeners from uncompleted effects spawning
		foreach (var item in _queuedEffects)
		{
			item.OnSpawned.RemoveListener(OnSpawnedListener);
		}
		_queuedEffects.Clear();

		// Remove listeners from objects we own
		for (int i = 0; i < TrackedSpawnList.Count; i++)
		{
			TrackedSpawnList[i].AsEntityInterface.OnEntityDied.RemoveListener(EntityDiedListener);
		}

		base.OnDestroy();
	}

	/// <summary>
	/// Cache some stuff
	/// </summary>
	protected void Cache()
	{
		if(_isCached) { return; }
		_gameobject = this.gameObject;
		_myTransform = this.transform;

		// This looks for the renderer that exists on the object we're supposed to spawn, takes its sprite, and applies it to something else
		if(SpawneeDisplayRenderer)
		{
			var toSpawn = GameObjectThemeDataManager.Instance.GetByID(ThemeDataID, ToSpawnID);

			EntityRepresentationController obj = toSpawn.GetComponentInChildren<EntityRepresentationController>();
			SpriteRenderer srenderer = null;

			if(obj != null)
			{
				srenderer = obj.Renderer;
			}
			else
			{
				srenderer = toSpawn.GetComponentInChildren<SpriteRenderer>();
			}

			if(srenderer != null)
			{
				SpawneeDisplayRenderer.sprite = srenderer.sprite;
			}

		}
	}

	/// <summary>
	/// Prewarm everything. Note that it does not check the interval it's supposed to wait, so it(depending on the interval) will instantly spawn maxed out again after this.
	/// </summary>
	private void SpawnAll()
	{
		// Each pass fills up to the cap, so this loop stops once the cap is reached, the prefab is
		// missing, the positioner returns no points or a pass tracks nothing.
		while(SpawnInFrame()) { continue; }
	}

	/// <summary>
	/// Spawn as many as you can in this frame.
	/// </summary>
	public bool SpawnInFrame()
	{
		// Recounted from the tracked list each time, because the running counter is adjusted
		// separately by spawning and deaths.
		_currentSpawnedCount = TrackedSpawnList.Count;
		if(MaxSpawned > _currentSpawnedCount) // we're not capped
		{
			var prefab = GameObjectThemeDataManager.Instance.GetByID(ThemeDataID, ToSpawnID);
			if(prefab == null) { return false; }

			var points = Positioner.GetPositions();
			int maxSpawn = points.Count;
			if(maxSpawn > 0)
			{
				// The batch is capped by both the free slots and the available points, e.g.
				// MaxSpawned 5 with 3 tracked and 4 points spawns 2; shuffling picks which points
				// get used.
				maxSpawn = Mathf.Min(MaxSpawned - _currentSpawnedCount, maxSpawn);
				points.Shuffle();
				for (int i = 0; i < maxSpawn; i++)
				{
					var point = points[i];
					Transform spawnObject = Pool.Instance.Spawn(prefab.transform, point, Quaternion.identity);
					var parents = spawnObject.GetComponentsInChildren<IDamageCarrier>();
					foreach (var parent in parents)
					{
						parent.Setup(_owner, this);
					}
					OnSpawnedListener(null, spawnObject);
				}
				// The count is raised by the whole batch even though tracking happens per spawn,
				// so it can run ahead of TrackedSpawnList until the next recount.
				_currentSpawnedCount += maxSpawn;
				return TrackedSpawnList.Count > _currentSpawnedCount - maxSpawn;
			}
			return false;
		}
		return false;
	}

	public void Spawn()
	{
		_currentSpawnedCount = TrackedSpawnList.Count + _queuedEffects.Count;
		if(MaxSpawned > _currentSpawnedCount) // we're not capped
		{
			var points = Positioner.GetPositions();
			SpawnAtPositions(points);
		}
	}

	/// <summary>
	/// Spawn every position in the list
	/// </summary>
	public void SpawnAtPositions(List<Vector3> positions)
	{
		int maxSpawn = positions.Count;
		if(maxSpawn > 0)
		{
			var prefab = GameObjectThemeDataManager.Instance.GetByID(ThemeDataID, ToSpawnID);
			if(prefab == null) { return; }

			_currentSpawnedCount = TrackedSpawnList.Count + _queuedEffects.Count;
			// If the spawner is already at or over the cap this goes to zero or below and the loop
			// spawns nothing.
			maxSpawn = Mathf.Min(MaxSpawned - _currentSpawnedCount, maxSpawn);
			positions.Shuffle();

			if(SpawnerSpawnEffect != null)
			{
				Pool.Instance.Spawn(SpawnerSpawnEffect, _myTransform.position, _myTransform.rotation);
			}

			for (int i = 0; i < maxSpawn; i++)
			{
				var position = positions[i];
				// Spawn without the movement effect
				if(SpawnBulletPrefab == null)
				{
					var go = Pool.Instance.Spawn(prefab.transform, position, Quaternion.identity);
					var parents = go.GetComponentsInChildren<IDamageCarrier>();
					foreach (var parent in parents)
					{
						parent.Setup(_owner, this);
					}
					OnSpawnedListener(null, go);
				}
				// Spawn using the movement effect
				else
				{
					// With a bullet prefab the entity is not created here; the SpawnEffect creates
					// it later and calls back through OnSpawnedListener.
					var projectileObject = Pool.Instance.Spawn(SpawnBulletPrefab, _myTransform.position, Quaternion.identity);
					BulletObjects.Add(projectileObject.gameObject);

					// setup the tween
					var tween = projectileObject.GetComponent<SimplePositionTween>();
					tween.EndPosition = position;
					tween.TotalTime = tween.TimeBase = SpawnEffectTime;

					// Set the thing to spawn and listen for when the effect finishes and the gameobject can be "spawned"
					var moveSpawnEffect = projectileObject.GetComponent<SpawnEffect>();
					// Queued so the listener can be removed if the spawner despawns or is
					// destroyed before the effect finishes.
					_queuedEffects.Add(moveSpawnEffect);
					moveSpawnEffect.OnSpawned.AddListener(OnSpawnedListener);
					moveSpawnEffect.Prefab = prefab.transform;
				}
			}
			// Bullet spawns are counted here immediately, before their effect finishes and the
			// entity is tracked.
			_currentSpawnedCount += maxSpawn;
		}
	}

	/// <summary>
	/// Looked up lazily from the parent chain and cached after the first non-null result.
	/// </summary>
	private EntityInterface _myInterface { get { if(m_myInterface == null) { m_myInterface = GetComponentInParent<EntityInterface>(); } return m_myInterface; } }
	private EntityInterface m_myInterface;

	/// <summary>
	/// After spawning is finished
	/// </summary>
	/// <param name="spawned"></param>
	public void OnSpawnedListener(SpawnEffect spawnEffect, Transform spawned)
	{
		// If effect is available, remove listeners
		if(spawnEffect && _queuedEffects.Remove(spawnEffect))
		{
			BulletObjects.Remove(spawnEffect.gameObject);
			spawnEffect.OnSpawned.RemoveListener(OnSpawnedListener);
		}

		// Do spawn tracking
		var interfaceBlock = spawned.GetComponent<EntityInterface>();
		if(interfaceBlock == null)
		{
			Debug.LogWarning("EntitySpawner :: I'm spawning gameobjects that have no interface on them!", this);
			return;
		}

		// Mark as spawned
		interfaceBlock.IsSpawned = true;

		// Prevent loot on spawns, generally
		var loot = spawned.GetComponentInChildren<EntityLootDropEffect>(true);
		if(loot != null)
		{
			loot.OverridePreventNextSpawn = true;
		}

		// Share aggro
		if(_myInterface != null && _myInterface.EntityAggroManager != null && interfaceBlock.EntityAggroManager != null)
		{
			var targetedAggroManager = interfaceBlock.EntityAggroManager;
			var targetList = new List<TargetInterface>();
			targetList.Add(_myInterface.EntityAggroManager.LastTarget);
			targetedAggroManager.TryAggro(targetList);
		}

		// Apply descriptor
		if(SpawnedEntityDescriptor != null)
		{
			var enemy = interfaceBlock as EnemyInterface;
			if(enemy != null && enemy.BehaviorTree != null)
			{
				SpawnedEntityDescriptor.ApplyTo(enemy.BehaviorTree);
			}
		}

		// Don't track it if there's no living interface to the spawner
		if(_myInterface == null || !_myInterface.IsAlive) { return; }

		// Call trigger effect on entity spawning
		if(TriggerEventType == TriggerType.OnSpawn)
		{
			this.Trigger(spawned.gameObject);
		}

		// Listen for "death"
		interfaceBlock.OnEntityDied.AddListener(EntityDiedListener);

		// Fire spawn
		OnSpawn.Invoke(interfaceBlock);

		// Track it
		TrackedSpawnList.Add(interfaceBlock);
	}

	/// <summary>
	/// Used for death event
	/// </summary>
	protected void EntityDiedListener(EntityInterface entity)
	{
		// The death listener can outlive this object; a destroyed spawner must not touch its
		// state.
		if(_gameobject == null)
		{
			Debug.LogError("Spawner destroyed! Pool flush?");
			return;
		}
		// Triggers only fire while the spawner is active, but the counter and list are always
		// updated.
		bool isActive = _gameobject.activeInHierarchy;
		if(isActive)
		{
			if(TriggerEventType == TriggerType.OnSpawnDied)
			{
				this.Trigger(entity.gameObject);
			}
		}

		entity.OnEntityDied.RemoveListener(EntityDiedListener);
		_currentSpawnedCount--;

		TrackedSpawnList.Remove(entity);

		// Call trigger effect when all spawns died
		if(isActive && _currentSpawnedCount <= 0 && TriggerEventType == TriggerType.OnAllSpawnsDied)
		{
			this.Trigger(entity.gameObject);
		}
	}

	public void DespawnAllSpawns()
	{
		for(int i = 0; i < TrackedSpawnList.Count; i++)
		{
			DespawnSpawn(i);
		}
	}

	public void DespawnSpawn(int index)
	{
		Pool.Instance.Despawn(TrackedSpawnList[index].InterfaceTransform);
	}

	public void ClearAllBullets()
	{
		for (int i = 0; i < BulletObjects.Count; i++)
		{
			// If we already despawned it, skip it
			if(BulletObjects[i] == null || !BulletObjects[i].activeSelf) { continue; }
			Pool.Instance.Despawn(BulletObjects[i].transform);
		}
		BulletObjects.Clear();
	}

	protected override void OnDespawnDisable()
	{
		base.OnDespawnDisable();
		ClearAllBullets();
	}

	TargetInterface _owner;

	public void Setup(TargetInterface owner, IDamageCarrier parent)
	{
		_owner = owner;
	}

	public void SetDamageModifier(float damageModifier)
	{
	}

	public TargetInterface Owner { get { return _owner; } }

	public Vector2 Position { get { return _myInterface.Position; } }
}
