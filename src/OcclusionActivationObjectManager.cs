/*
 * Turns registered OcclusionCullingDataComponent objects on and off depending on whether their XY
 * positions fall inside a buffered camera view rectangle. Each entry sits in VisibleComponents or
 * in a per-quadrant invisible list, keyed by a grid whose cell size equals the buffered view
 * width. Every UpdateInterval seconds, UpdateVisibility walks the visible list backwards within a
 * time budget and moves entries that left the view into a delay queue. Queued entries older than
 * TimeBeforeCheckInvisible are then rechecked, and either deactivated into a quadrant or returned
 * to the visible list. Finally the 3x3 quadrants around the camera are scanned to reactivate
 * entries now in view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OcclusionActivationObjectManager : MonoBehaviour, IDrawGizmoControl
{
	[Header("Properties")]
    public float UpdateInterval = 0.5f;
	
	/// <summary>
	/// Added in world units after the relative scaling. For example, a 20x10 view with a 50x50
	/// buffer becomes 70x60.
	/// </summary>
	public Vector2 AbsoluteRectangleBufferSize = new Vector2(50f, 50f);
	/// <summary>
	/// Multiplies the camera view size before the absolute buffer is added; (1,1) leaves it
	/// unchanged.
	/// </summary>
	public Vector2 RelativeRectangleBufferOffset = new Vector2(1f, 1f);
	
	private static OcclusionActivationObjectManager _instance;
	public static OcclusionActivationObjectManager Instance
	{
		get
		{
			// On first access, reuses a manager already in the scene or creates one on a new
			// GameObject, and in either case runs InitialSetup.
			if (_instance == null)
			{
				_instance = FindObjectOfType<OcclusionActivationObjectManager>();
				if (_instance == null)
				{
					GameObject newInstance = new GameObject("OcclusionActivationObjectManager_FORCED");
					_instance = newInstance.AddComponent<OcclusionActivationObjectManager>();
					Debug.LogWarning("Forcefully created OcclusionActivationObjectManager_FORCED", newInstance);
				}
				
				_instance.InitialSetup();
			}

			return _instance;
		}
	}
	
	[Header("Edit-time camera")]
	public Camera MainCamera;
	public Transform CameraTransform;
	
	private float _currentUpdateInterval = 0f;
	
	#region New implemenation
	[Header("New Implementation")]
	Dictionary<Vector2Int, List<OcclusionCullingDataComponent>> InvisiblePerQuadrantDictionary = new Dictionary<Vector2Int, List<OcclusionCullingDataComponent>>();
	/// <summary>
	/// Entries that left the view, stamped with InvisibleEnqueueTime as they are queued. Stamps
	/// rise in queue order, so the dequeue loop can stop at the first entry that is not yet due.
	/// </summary>
	Queue<OcclusionCullingDataComponent> VisibleDeactivationQueue = new Queue<OcclusionCullingDataComponent>();
	
	public List<OcclusionCullingDataComponent> VisibleComponents = new List<OcclusionCullingDataComponent>();
	
	/// <summary>
	/// Real-time seconds each loop in UpdateVisibility may spend before it stops for this update.
	/// </summary>
	public float AllowedFrameTimeForVisibleCheck = 0.005f;
	public float AllowedFrameTimeForDequeueCheck = 0.005f;
	public float TimeBeforeCheckInvisible = 0.5f;
	/// <summary>
	/// Persistent backward cursor into VisibleComponents, so a scan cut short by the time budget
	/// resumes on the next update.
	/// </summary>
	public int CurrentVisibleIndex = -1;

	private void OnDestroy()
	{
		foreach (KeyValuePair<Vector2Int, List<OcclusionCullingDataComponent>> keyValuePair in InvisiblePerQuadrantDictionary)
		{
			keyValuePair.Value.Clear();
		}
		
		InvisiblePerQuadrantDictionary.Clear();
		VisibleDeactivationQueue.Clear();
		VisibleComponents.Clear();
			
		MainCamera = null;
		CameraTransform = null;
		
		// Clearing the static reference makes the next Instance access search or create again.
		_instance = null;
	}
	
	[Header("Runtime-assigned")]
	public float QuadrantSize = 10f;

	public bool IsVisible(OcclusionCullingDataComponent data)
	{
		// Rect.Contains with a Vector3 tests only x and y, so depth is ignored. The occlusion
		// radius widens the rectangle by that amount on every side.
		Vector3 dataPosition = data.GetTransformPosition();
		Rect bufferView = GetBufferViewRectangle();

		if (data.UseOcclusionRadius)
		{
			bufferView.max += data.OcclusionRadius * Vector2.one;
			bufferView.min -= data.OcclusionRadius * Vector2.one;
		}
		
		return bufferView.Contains(dataPosition);
	}
	
	/*
	 * View rectangle of camera plus buffer
	 */
	public Rect GetBufferViewRectangle()
	{
		Vector2 center = CameraTransform.position;
		// Visible height at a plane equals 2 * tan(fov / 2) * distance, with the distance taken as
		// |camera z|. For example, fov 60 at z = -10 gives about 11.55, and aspect 16/9 gives a
		// width of about 20.5.
		float cacheHeight = 2.0f * Mathf.Abs(Mathf.Tan(Mathf.Deg2Rad * MainCamera.fieldOfView * 0.5f) * CameraTransform.position.z);
		float cacheWidth = cacheHeight * MainCamera.aspect;
		Vector2 size = new Vector2(cacheWidth, cacheHeight);

		size.x *= RelativeRectangleBufferOffset.x;
		size.y *= RelativeRectangleBufferOffset.y;

		size += AbsoluteRectangleBufferSize;

		// A Rect's position is its minimum corner, hence center minus half the size.
		return new Rect(center - size * 0.5f, size);
	}
	
	/*
	 * View rectangle of camera without added buffer
	 */
	private Rect GetPureCameraViewRectangle()
	{
		// The same view size without the relative or absolute buffer, used for the white gizmo
		// outline.
		Vector2 center = CameraTransform.position;
		float cacheHeight = 2.0f * Mathf.Abs(Mathf.Tan(Mathf.Deg2Rad * MainCamera.fieldOfView * 0.5f) * CameraTransform.position.z);
		float cacheWidth = cacheHeight * MainCamera.aspect;
		Vector2 size = new Vector2(cacheWidth, cacheHeight);

		return new Rect(center - size * 0.5f, size);
	}
	
	public bool CanDrawGizmos()
	{
		// Returning false keeps the gizmo drawing body from running.
		return false;
	}

	[Header("Gizmos")]
	public bool AlwaysDrawGizmos = true;
	
    private void OnDrawGizmos()
    {
		// Reuses the selected-only drawing so the gizmos also show when the object is not
		// selected.
		if (AlwaysDrawGizmos)
		{
            OnDrawGizmosSelected();
		}
    }

    private void OnDrawGizmosSelected()
    {
		if (CanDrawGizmos())
		{
			#region To copy
			if (CameraManager.Instance != null)
			{
				if (CameraManager.Instance.MyCamera != null)
				{
					MainCamera = CameraManager.Instance.MyCamera;
				}
				else
				{
					Debug.LogError("No camera on camera manager!", gameObject);
					return;
				}
			}
			else
			{
				Debug.LogError("No camera manager!", gameObject);
				return;
			}
            #endregion
        
			// Recomputes the camera transform and QuadrantSize so the drawn quadrants match what
			// runtime would use.
			InitialSetup();
			
			Vector2 cameraPosition = MainCamera.transform.position;
			
			Rect bufferView = GetBufferViewRectangle();
			Vector2 halfQuadrantSize = QuadrantSize * 0.5f * Vector2.one;
			
			Vector2Int currentQuadrant = GetQuadrantIDFromPosition(cameraPosition);
			// Outlines the camera's quadrant and its eight neighbours, the same block
			// UpdateVisibility scans.
			for (int x = currentQuadrant.x - 1; x <= currentQuadrant.x + 1; x++)
			{
				for (int y = currentQuadrant.y - 1; y <= currentQuadrant.y + 1; y++)
				{
					Vector2 quadrantCenterPosition = GetQuadrantCenterPositionFromQuadrantID(new Vector2Int(x, y));
					
					GizmoUtilities.DrawRect(quadrantCenterPosition - halfQuadrantSize, quadrantCenterPosition + halfQuadrantSize, Color.yellow);
				}
			}
			
			GizmoUtilities.DrawRect(bufferView.min, bufferView.max, Color.red);
			bufferView = GetPureCameraViewRectangle();
			GizmoUtilities.DrawRect(bufferView.min, bufferView.max, Color.white);
		}
    }

	public Vector2Int GetQuadrantIDFromPosition(Vector3 position)
	{
		// The half-cell offset centres quadrant (0,0) on the origin, matching
		// GetQuadrantCenterPositionFromQuadrantID. With size 10, x = 4.9 gives 0, x = 5 gives 1,
		// and x = -5.1 gives -1.
		float offset = QuadrantSize * 0.5f;
		return new Vector2Int(Mathf.FloorToInt((position.x + offset) / QuadrantSize), Mathf.FloorToInt((position.y + offset) / QuadrantSize));
	}
	
	public Vector2 GetQuadrantCenterPositionFromQuadrantID(Vector2Int id)
	{
		return new Vector2(id.x * QuadrantSize, id.y * QuadrantSize);
	}
	
	[Header("Edit Time Test Quadrants")]
	public Vector2 test = new Vector2(0.5f, 0.5f);
	[ContextMenu("Test")]
	private void Test()
	{
		// Logs which quadrant the test vector falls into.
		Debug.Log(test.ToString() + " " + GetQuadrantIDFromPosition(test).ToString());
	}

	public void Register(OcclusionCullingDataComponent data)
	{
		// An entry already inactive goes straight into a bucket without being toggled. An active
		// one outside the view has its components told first, then its object disabled.
		if(data.ReferenceGameObject.activeSelf == false)
		{
			AddDataToInvisible(data);
		}
		else if (!IsVisible(data))
		{
			AddDataToInvisible(data);
			data.SetOcclusionActivatedToComponents(false);
			data.ReferenceGameObject.SetActive(false);
		}
		else
		{
			VisibleComponents.Add(data);
		}
	}

	private void AddDataToInvisible(OcclusionCullingDataComponent data)
	{
		Vector2Int quadrant = GetQuadrantIDFromPosition(data.GetTransformPosition());
		
		// Stored so RemoveDataFromInvisible can find the bucket without recomputing it from a
		// position that may since have moved.
		data.QuadrantID = quadrant;
		
		if (!InvisiblePerQuadrantDictionary.ContainsKey(quadrant))
		{
			InvisiblePerQuadrantDictionary.Add(quadrant, new List<OcclusionCullingDataComponent>());
		}
		
		InvisiblePerQuadrantDictionary[quadrant].Add(data);
	}
	
	private bool RemoveDataFromInvisible(OcclusionCullingDataComponent data)
	{
		// Returns false when the bucket is missing or does not hold the entry.
		if (InvisiblePerQuadrantDictionary.ContainsKey(data.QuadrantID))
		{
			return InvisiblePerQuadrantDictionary[data.QuadrantID].Remove(data);
		}
		
		return false;
	}

	public bool Unregister(OcclusionCullingDataComponent data)
	{
		// The visible list is searched only when no bucket held the entry. An entry waiting in
		// VisibleDeactivationQueue is in neither place, so this returns false for it.
		return RemoveDataFromInvisible(data) || VisibleComponents.Remove(data);
	}

	public void ForceActivateData(OcclusionCullingDataComponent data)
	{
		// Acts only on an inactive object, notifying its components before SetActive so they see
		// the flag when enabled.
		if (data.ReferenceGameObject.activeSelf == false)
		{
			RemoveDataFromInvisible(data);
			VisibleComponents.Add(data);
			data.SetOcclusionActivatedToComponents(true);
			data.ReferenceGameObject.SetActive(true);
		}
	}

	public void ForceUpdateVisibility()
	{
		UpdateVisibility();
	}
	
	private void UpdateVisibility()
	{
		Rect bufferView = GetBufferViewRectangle();

		Rect radiusBufferView;
		float allowedTime = Time.realtimeSinceStartup + AllowedFrameTimeForVisibleCheck;
		// An out-of-range cursor restarts at the last index. Walking backwards lets RemoveAt drop
		// items without skipping any.
		if (CurrentVisibleIndex < 0 || CurrentVisibleIndex >= VisibleComponents.Count)
		{
			CurrentVisibleIndex = VisibleComponents.Count - 1;
		}
		while (allowedTime > Time.realtimeSinceStartup)
		{
			int index = CurrentVisibleIndex;
			// A negative cursor means the list was walked to its start or is empty. The cursor
			// stays negative, so the next update restarts from the end.
			if (CurrentVisibleIndex < 0)
			{
				break;
			}
			
			OcclusionCullingDataComponent currentVisible = VisibleComponents[index];
			if (currentVisible == null)
			{
				// Destroyed components compare equal to null in Unity and are dropped here.
				VisibleComponents.RemoveAt(index);
			}
			else
			{
				Vector3 position = currentVisible.GetTransformPosition();
				radiusBufferView = bufferView;
				if (currentVisible.UseOcclusionRadius)
				{
					radiusBufferView.min -= Vector2.one * currentVisible.OcclusionRadius;
					radiusBufferView.max += Vector2.one * currentVisible.OcclusionRadius;
				}
				if (!radiusBufferView.Contains(position))
				{
					VisibleComponents.RemoveAt(index);
					currentVisible.InvisibleEnqueueTime = Time.realtimeSinceStartup;
					VisibleDeactivationQueue.Enqueue(currentVisible);
				}
			}
			
			CurrentVisibleIndex--;
		}
		
		allowedTime = Time.realtimeSinceStartup + AllowedFrameTimeForDequeueCheck;
		while (allowedTime > Time.realtimeSinceStartup)
		{
			if (VisibleDeactivationQueue.Count == 0)
			{
				break;
			}
			
			OcclusionCullingDataComponent check = VisibleDeactivationQueue.Peek();
			// Destroyed entries are discarded without waiting out the delay.
			if (check == null)
			{
				VisibleDeactivationQueue.Dequeue();
				continue;
			}
			// For example, an entry queued at 10.0 with TimeBeforeCheckInvisible 0.5 is rechecked
			// only after real time passes 10.5. Until then it blocks the entries behind it, which
			// were stamped later.
			if (check.InvisibleEnqueueTime + TimeBeforeCheckInvisible < Time.realtimeSinceStartup)
			{
				VisibleDeactivationQueue.Dequeue();
				
				radiusBufferView = bufferView;
				if (check.UseOcclusionRadius)
				{
					radiusBufferView.min -= Vector2.one * check.OcclusionRadius;
					radiusBufferView.max += Vector2.one * check.OcclusionRadius;
				}
				
				// Still outside after the delay means the entry is deactivated into the quadrant
				// of its current position. Back inside returns it to the visible list without
				// toggling.
				if (!radiusBufferView.Contains(check.GetTransformPosition()))
				{
					AddDataToInvisible(check);
					if (check.ReferenceGameObject != null)
					{
						check.SetOcclusionActivatedToComponents(false);
						check.ReferenceGameObject.SetActive(false);
					}
					else
					{
						Debug.LogError("OcclusionActivationObjectManager -- Missing gameobject reference on data " + check, check);
					}
				}
				else
				{
					VisibleComponents.Add(check);
				}
			}
			else
			{
				break;
			}
		}
		
		Vector2 cameraPosition = CameraTransform.position;
		// Only the camera's quadrant and its eight neighbours are searched for entries to
		// reactivate.
		Vector2Int currentQuadrant = GetQuadrantIDFromPosition(cameraPosition);
		for (int x = currentQuadrant.x - 1; x <= currentQuadrant.x + 1; x++)
		{
			for (int y = currentQuadrant.y - 1; y <= currentQuadrant.y + 1; y++)
			{
				Vector2Int createdQuadrantHash = new Vector2Int(x, y);
				if (InvisiblePerQuadrantDictionary.ContainsKey(createdQuadrantHash))
				{
					List<OcclusionCullingDataComponent> queryList = InvisiblePerQuadrantDictionary[createdQuadrantHash];
					// Backward iteration keeps the unvisited indices valid after RemoveAt.
					for (int i = queryList.Count - 1; i >= 0; i--)
					{
						OcclusionCullingDataComponent data = queryList[i];
                        
						radiusBufferView = bufferView;
						if (data.UseOcclusionRadius)
						{
							radiusBufferView.min -= Vector2.one * data.OcclusionRadius;
							radiusBufferView.max += Vector2.one * data.OcclusionRadius;
						}
						
						if (data == null)
						{
							queryList.RemoveAt(i);
							continue;
						}
						else if (radiusBufferView.Contains(data.GetTransformPosition()))
						{
							queryList.RemoveAt(i);
							VisibleComponents.Add(data);
							// Entries registered while already inactive are switched on here once
							// they come into view.
							if (!data.ReferenceGameObject.activeSelf)
							{
								data.SetOcclusionActivatedToComponents(true);
								data.ReferenceGameObject.SetActive(true);
							}
						}
					}
				}
			}
		}
	}
	#endregion
	
	public void InitialSetup()
	{
		#region Find Camera
		// Keeps an assigned camera, otherwise takes CameraManager's. With no camera it logs and
		// returns, leaving CameraTransform and QuadrantSize unchanged.
		if (MainCamera == null)
		{
			if (CameraManager.Instance != null)
			{
				if (CameraManager.Instance.MyCamera != null)
				{
					MainCamera = CameraManager.Instance.MyCamera;
				}
				else
				{
					Debug.LogError("No camera on camera manager!", gameObject);
					return;
				}
			}
			else
			{
				Debug.LogError("No camera manager!", gameObject);
				return;
			}
		}
		#endregion
		
		CameraTransform = MainCamera.transform;
		// QuadrantSize depends on the camera's z and field of view at setup time, since it is the
		// buffered view width.
		QuadrantSize = GetBufferViewRectangle().width;
		CurrentVisibleIndex = -1;
	}
	
	private void OnEnable()
	{
		_currentUpdateInterval = 0f;
		
		InitialSetup();
	}
	
    void Update()
    {
        _currentUpdateInterval += Time.deltaTime;
        
        if (_currentUpdateInterval >= UpdateInterval)
        {
            // Subtracting keeps the leftover time instead of zeroing it, though a long frame still
            // runs only one update.
            _currentUpdateInterval -= UpdateInterval;
            
            UpdateVisibility();
        }
    }
}
