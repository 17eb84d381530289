/*
 * Per-object record the occlusion manager uses to switch a tracked GameObject on and off. Through
 * the pool lifecycle overrides it registers with the manager on spawn when DoRegisterOnEnable is
 * set, and unregisters on despawn. It caches the tracked position while disabled so the manager
 * can still test it. On first Initialize, interface references are copied from the serialized
 * Component list, and SetOcclusionActivatedToComponents passes the manager's on/off decision to
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

public class OcclusionCullingDataComponent : PoolSpawnedMonoBehaviour, IDrawGizmoControl
{
	private bool _isInitialized = false;
	
	[Header("Which transform position to track? Use this if null")]
	public Transform ReferenceTransform;
	[HideInInspector]
	public GameObject ReferenceGameObject;
	
	public bool UseOcclusionRadius = false;
	public float OcclusionRadius = 0f;
	
	[Header("Runtime-assigned")]
    public Vector2Int QuadrantID;
	
	/// <summary>
	/// Real-time stamp written by the manager when this entry is queued for deactivation.
	/// </summary>
	public float InvisibleEnqueueTime = 0f;
	
	private bool isActive = false;

	public bool DoRegisterOnEnable = true;
	
    private void OnDrawGizmosSelected()
    {
		if (CanDrawGizmos() && UseOcclusionRadius)
		{
			GizmoUtilities.DrawCircle(transform.position, this.OcclusionRadius, Color.cyan);
		}
    }
	
	public bool CanDrawGizmos()
	{
		return false;
	}
	
	/// <summary>
	/// Unity's serializer does not store interface-typed lists, so this list is filled at runtime
	/// from OcclusionActivatableComponentsList.
	/// </summary>
	public List<IOcclusionActivatable> OcclusionActivatableInterfacesList = new List<IOcclusionActivatable>();
	
	public List<Component> OcclusionActivatableComponentsList = new List<Component>();
	
	public bool TranscribeListOnFirstEnable = true;
	private bool _didTranscribeList;
	
	[ContextMenu("Get All Occlusion Activatable Components")]
	public void GetAllOcclusionActivatableComponents()
	{
		// Replaces the serialized list with every IOcclusionActivatable found on this object and
		// its active children.
		IOcclusionActivatable[] iComponents = GetComponentsInChildren<IOcclusionActivatable>();
		OcclusionActivatableComponentsList = new List<Component>();
		for (int i = 0; i < iComponents.Length; i++)
		{
			if (iComponents[i] is Component)
			{
				OcclusionActivatableComponentsList.Add((Component)iComponents[i]);
			}
		}
	}
	
	[ContextMenu("Print All Occlusion Activatable Interfaces")]
	public void PrintAllOcclusionActivatableComponents()
	{
		IOcclusionActivatable comp;
		GameObject compGO;
		for (int i = 0; i < OcclusionActivatableInterfacesList.Count; i++)
		{
			comp = OcclusionActivatableInterfacesList[i];
			compGO = comp.GetMyGameObject();
			Debug.Log(comp.GetType().ToString() + " on " + compGO.name, compGO);
		}
	}

	public void SetOcclusionActivatedToComponents(bool value)
	{
		for (int i = 0; i < OcclusionActivatableInterfacesList.Count; i++)
		{
			OcclusionActivatableInterfacesList[i].SetOcclusionActivated(value);
		}
	}
	
	private Vector3 _cachedPosition = Vector3.zero;
    public Vector3 GetTransformPosition()
	{
		// While inactive, returns the position captured in OnEachDisable.
		return isActive ? ReferenceTransform.position : _cachedPosition;
	}
	
	protected override void OnEachDisable()
	{
		base.OnEachDisable();
		isActive = false;
		// Snapshots the tracked position so GetTransformPosition has a value while disabled.
		_cachedPosition = ReferenceTransform.position;
	}
	
	protected override void OnSpawnEnable()
	{
		base.OnSpawnEnable();
		
		if (DoRegisterOnEnable)
		{
			Initialize();
		}
	}
	
	public void Initialize()
	{
		// Guards against a second registration. The flag is cleared again in OnDespawnDisable.
		if (_isInitialized)
		{
			Debug.LogError("Someone's trying to initialize this data component twice!", this);
			return;
		}
		
		_isInitialized = true;
		
		if (ReferenceTransform == null)
		{
			ReferenceTransform = transform;
			ReferenceGameObject = gameObject;
		}
		// Always reassigned so the GameObject matches ReferenceTransform, even when the transform
		// was set in the inspector.
		ReferenceGameObject = ReferenceTransform.gameObject;
		
		if (TranscribeListOnFirstEnable && !_didTranscribeList)
		{
			// Never reset on despawn, so a pooled instance transcribes its list once and keeps it
			// across reuse.
			_didTranscribeList = true;
			for (int i = 0; i < OcclusionActivatableComponentsList.Count; i++)
			{
				Component comp = OcclusionActivatableComponentsList[i];
				if (comp is IOcclusionActivatable)
				{
					OcclusionActivatableInterfacesList.Add((IOcclusionActivatable)comp);
				}
				else
				{
					Debug.LogError("Component at index " + i + " is not of type IOcclusionActivatable, but of " + comp.GetType().ToString(), gameObject);
				}
			}
		}
		
		// Set before Register, because Register reads GetTransformPosition.
		isActive = true;
		OcclusionActivationObjectManager.Instance.Register(this);
	}
	
	public void ForceActivate()
	{
		OcclusionActivationObjectManager.Instance.ForceActivateData(this);
	}
	
	protected override void OnEachEnable()
	{
		base.OnEachEnable();
		
		isActive = true;
	}
	
	protected override void OnDespawnDisable()
	{
		base.OnDespawnDisable();
		
		_isInitialized = false;
		
		// False when the entry was in neither the visible list nor its bucket, such as while
		// waiting in the manager's deactivation queue.
		if (!OcclusionActivationObjectManager.Instance.Unregister(this))
		{
			Debug.LogWarning("OcclusionCullingDataComponent only now despawned but wasn't registered in the manager!", this);
		}
	}
}
