/*
 * Base component for pooled targets. It routes pool lifecycle hooks to its own virtual methods and
 * to every IInterfaceInitializable found in its children. On first enable it caches references and
 * lets the subcomponents cache; each spawn resets position and registers in SpawnedInterfaces;
 * each enable starts and activates; each disable stops; despawn resets and unregisters. The
 * lifecycle overrides are sealed, so subclasses extend Cache, Setup, OnStart, OnStop and Reset
 * instead. An OcclusionCullingDataComponent can also switch subcomponents on and off through
 * SetOcclusionActivated.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetInterface : PoolSpawnedMonoBehaviour, IOcclusionActivatable
{
	//Existing Instances
	public static HashSet<TargetInterface> SpawnedInterfaces = new HashSet<TargetInterface>();
	public static SafeEvent<TargetInterface> OnTargetInterfaceSpawned = new SafeEvent<TargetInterface>();
	public SafeEvent<TargetInterface, bool> OnOcclussionActivated = new SafeEvent<TargetInterface, bool>(); //bool == isActivated

	[ContextMenu("Print Target Interface Counts")]
	public void PrintTargetInterfaceCounts()
	{
		Debug.LogError("SpawnedInterfaces = " + SpawnedInterfaces.Count);
		Debug.LogError("OnTargetInterfaceSpawned = " + OnTargetInterfaceSpawned.GetListenerCount());
	}

	//Transforms
	protected Transform _interfaceTransform;
	public Transform InterfaceTransform {
		get {
			return _interfaceTransform;
		}
	}
	public Transform ObjectTransform; //Transform of the actual gameObject

	//Accesors
	public Vector3 Position {
		get {
			if (ObjectTransform) {
				return ObjectTransform.position;
			} else {
				return _interfaceTransform.position;
			}
		}
		set {
			if (ObjectTransform) {
				ObjectTransform.position = value;
			} else {
				_interfaceTransform.position = value;
			}
		}
	}
	public virtual Vector3 Facing {
		get {
			return ObjectTransform ? ObjectTransform.right : _interfaceTransform.right;
		}
	}
	[SerializeField] protected MovementBase _movementBase;
	public MovementBase MovementBase {
		get {
			return _movementBase;
		}
		set {
			_movementBase = value;
		}
	}
	public virtual EntityInterface AsEntityInterface {
		get {
			return null;
		}
	}

	//Other Generic Stuff
	public ScannerManager ScannerManager;
	public EntityDamageReceiver DamageReciever;
	private InterfaceEventManager _eventManager;
	/// <summary>
	/// Fetched on first access and cached. If the component is absent, the lookup repeats on every
	/// access.
	/// </summary>
	public InterfaceEventManager EventManager {
		get {
			if (_eventManager == null) {
				_eventManager = GetComponent<InterfaceEventManager>();
			}
			return _eventManager;
		}
	}

	//Spawn Values
	[Header("Set At Runtime")]
	public bool IsSpawned;
	/// <summary>
	/// Set once by StoreOffset, so later Cache calls keep the first recorded local position.
	/// </summary>
	bool _objectTransformOffsetIsSet;
	Vector3 _objectTransformOffset;
	/// <summary>
	/// Tracks membership in SpawnedInterfaces so OnDestroy removes the instance only if it is still
	/// registered.
	/// </summary>
	bool _inSpawnedInterfaces;

	//My internal stuff
	private OcclusionCullingDataComponent _cullingDataComponent;
	protected List<IInterfaceInitializable> _subComponents;

	public void ForceActivateOcclusion()
	{
		if (_cullingDataComponent) {
			_cullingDataComponent.ForceActivate();
		}
	}

	//Spawn Methods
	protected sealed override void OnFirstEnable()
	{
		base.OnFirstEnable();
		Cache();
		// Cache must run first because it creates the list that this call fills. Inactive children
		// are included.
		GetComponentsInChildren<IInterfaceInitializable>(true, _subComponents);
		for (int index = 0; index < _subComponents.Count; index++) {
			_subComponents[index].Cache(this);
		}
	}

	protected sealed override void OnSpawnEnable()
	{
		base.OnSpawnEnable();
		Setup();
		for (int index = 0; index < _subComponents.Count; index++) {
			_subComponents[index].OnSetup();
		}
	}

	/// <summary>
	/// Enabling calls OnStart on every subcomponent and disabling calls OnStop. Listeners are
	/// notified after that.
	/// </summary>
	public void SetOcclusionActivated(bool value)
	{
		if (value) {
			OnDelegatedEnable();
		} else {
			OnDelegatedDisable();
		}

		OnOcclussionActivated.Invoke(this, value);
	}

	protected void OnDelegatedEnable()
	{
		for (int index = 0; index < _subComponents.Count; index++) {
			_subComponents[index].OnStart();
		}
	}

	protected void OnDelegatedDisable()
	{
		for (int index = 0; index < _subComponents.Count; index++) {
			_subComponents[index].OnStop();
		}
	}

	public GameObject GetMyGameObject()
	{
		return gameObject;
	}

	/// <summary>
	/// Occlusion starts out activated on every enable. The culling data is reinitialised only when
	/// its reference transform is some other transform, the same case in which Cache registered
	/// this interface with it.
	/// </summary>
	protected sealed override void OnEachEnable()
	{
		base.OnEachEnable();
		IsSpawned = false;
		OnStart();

		SetOcclusionActivated(true);

		// occlusion. If the interface is not a child of the occlusion thing, but needs to have its data checked, we check it
		if (_cullingDataComponent != null && _cullingDataComponent.ReferenceTransform != null && _cullingDataComponent.ReferenceTransform != _interfaceTransform) {
			_cullingDataComponent.Initialize();
		}
	}

	protected sealed override void OnEachDisable()
	{
		base.OnEachDisable();
		OnStop();
		// Subcomponents are stopped on every disable, whatever their occlusion state.
		OnDelegatedDisable();
	}

	protected sealed override void OnDespawnDisable()
	{
		base.OnDespawnDisable();
		Reset();
		for (int index = 0; index < _subComponents.Count; index++) {
			_subComponents[index].OnReset();
		}
		
	}

	//Subclass-specific override stuff
	protected virtual void Cache()
	{
		_subComponents = new List<IInterfaceInitializable>();
		_cullingDataComponent = GetComponent<OcclusionCullingDataComponent>();
		_interfaceTransform = transform;
		// Registers with the culling component only when it tracks a different transform. The
		// culling component can then toggle this interface via SetOcclusionActivated.
		if (_cullingDataComponent != null && _cullingDataComponent.ReferenceTransform != null && _cullingDataComponent.ReferenceTransform != _interfaceTransform) {
			_cullingDataComponent.OcclusionActivatableInterfacesList.Add(this);
		}

		DamageReciever = GetComponentInChildren<EntityDamageReceiver>();

		StoreOffset();
	}

	protected virtual void Setup()
	{
		ResetPosition();
		OnTargetInterfaceSpawned.Invoke(this);
		SpawnedInterfaces.Add(this);
		_inSpawnedInterfaces = true;
	}

	protected virtual void OnStart()
	{

	}

	protected virtual void OnStop()
	{

	}

	/// <summary>
	/// Clears occlusion listeners so listeners from one spawn do not carry over to the next use of
	/// the pooled object.
	/// </summary>
	protected virtual void Reset()
	{
		_inSpawnedInterfaces = false;
		SpawnedInterfaces.Remove(this);
		OnOcclussionActivated.ClearDelegate();
	}

	protected virtual void OnDestroy()
	{
		_subComponents.Clear();
		OnOcclussionActivated.ClearDelegate();

		if (_inSpawnedInterfaces) {
			SpawnedInterfaces.Remove(this);
			_inSpawnedInterfaces = false;
		}
	}

	//Void
	protected void StoreOffset()
	{
		if (!_objectTransformOffsetIsSet && ObjectTransform) {
			_objectTransformOffsetIsSet = true;
			_objectTransformOffset = ObjectTransform.localPosition;
		}
	}

	/// <summary>
	/// Restores the local position recorded by StoreOffset. It does nothing when ObjectTransform is
	/// unset or is this object's own transform.
	/// </summary>
	protected void ResetPosition()
	{
		if (ObjectTransform && ObjectTransform != transform) {
			ObjectTransform.localPosition = _objectTransformOffset;
		}
	}

}
