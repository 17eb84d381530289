using UnityEngine;

/// <summary>
/// Keeps a quad stretched between two points, tiles its UVs along that length and can fit a
/// BoxCollider2D to it. It runs in edit mode, so OnValidate and Update also fire outside play mode.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class TiledQuadMeshConnection : MonoBehaviour 
{
	[HideInInspector]
	public MeshFilter MyMeshFilter;
	[HideInInspector]
	public Mesh MyMesh;
	public bool FlipXYUV = false;
	public bool UpdateMeshInUpdatePlayMode = false;

	[Header("Positioning")]
	public bool UseTransformPoints = false;
	public Transform TransformStart;
	public Transform TransformEnd;
	public Vector3 StartPosition;
	public Vector3 EndPosition;

	[Header("Mesh Generation")]
	public float Thickness = 1.0f;
	public Vector2 LocalOffset = Vector2.zero;
	public Vector2 Tiling = Vector2.one;
	public bool TileByWorldSpaceY = true;
	public Color VertexColor = Color.white;

	[HideInInspector][SerializeField]
	Vector3[] vertices = new Vector3[4];
	[HideInInspector][SerializeField]
	Vector2[] uvsBase = new Vector2[4];
	/// <summary>
	/// This is not serialized; it is rebuilt from uvsBase plus the pan offset on every pan step.
	/// </summary>
	Vector2[] uvsFinal = new Vector2[4];
	[HideInInspector][SerializeField]
	Color[] colors = new Color[4];

	[Header("Update")]
	public bool UpdateMeshInUpdate = true;

	[Header("UV Pan")]
	public bool ShouldUVPan = false;
	public Vector2 UVPanOffset = Vector2.zero;
	public Vector2 UVPanSpeed = Vector2.up;

	[Header("Visibility")]
	public bool IsVisible = false;

	[Header("Collider")]
	public bool UseBoxCollider = false;
	public Vector2 BoxColliderExtrudeSize = Vector2.zero;

	Material _material;

	public void OverrideMaterialWithNewTexture(Texture2D texture)
	{
		MeshRenderer mr = GetComponent<MeshRenderer>();
		// Copies the shared material so the new texture affects only this renderer. The copy is
		// owned here and destroyed in OnDestroy.
		_material = new Material(mr.sharedMaterial);
		_material.mainTexture = texture;
		mr.sharedMaterial = _material;
	}

	void Reset()
	{
		MyMeshFilter = gameObject.GetComponent<MeshFilter>();
		OnValidate();
	}

	void Awake()
	{
		IsVisible = false;
	}

	void OnBecameVisible()
	{
		IsVisible = true;
	}

	void OnBecameInvisible()
	{
		IsVisible = false;
	}

	void Update()
	{
		// Covers the case where the mesh was not serialized, so the first Update builds it once
		// both transforms are assigned.
		if(MyMesh == null && TransformStart != null && TransformEnd != null)
		{
			CreateMesh();
		}

		if(UpdateMeshInUpdate && (UpdateMeshInUpdatePlayMode || !Application.isPlaying) && MyMesh != null && TransformStart != null && TransformEnd != null)
		{
			UpdateMesh();
		}

		// Panning runs only while some camera sees the renderer, so the offset stands still while
		// off screen.
		if(IsVisible)
		{
			if(ShouldUVPan)
			{
				if(MyMesh == null)
				{
					Debug.LogError("Recreating Mesh");
					CreateMesh();
				}
				UpdateMeshUV();
			}
		}
	}

	void OnDestroy()
	{
		if(MyMesh != null)
		{
			if(Application.isPlaying)
				Destroy(MyMesh);
			else
				DestroyImmediate(MyMesh);
		}
		if(_material != null)
		{
			if(Application.isPlaying)
				Destroy(_material);
			else
				DestroyImmediate(_material);
			_material = null;
		}
	}

	void UpdateMeshUV()
	{
		// The offset keeps growing for as long as the quad is visible and is never wrapped.
		UVPanOffset += UVPanSpeed * Time.deltaTime;
		for(int i = 0; i < uvsBase.Length; i++)
		{
			uvsFinal[i] = uvsBase[i] + UVPanOffset;
		}
		MyMesh.uv = uvsFinal;
	}

	public void OnValidate()
	{
		if(TransformStart != null && TransformEnd != null)
		{
			// The mesh name holds the owner's instance ID. A duplicated object keeps the source
			// mesh under a foreign ID and gets its own mesh here, so edits do not change the
			// original.
			if(MyMesh == null || 
				!MyMesh.name.Equals(gameObject.GetInstanceID().ToString()))
			{
				CreateMesh();
			}
			else
			{
				UpdateMesh();
			}
		}

		// Turning the option off removes the collider right after validation. DestroyImmediate is
		// used because this also runs in edit mode.
		if(!UseBoxCollider)
		{
			BoxCollider2D bc2 = GetComponent<BoxCollider2D>();
			if(bc2 != null)
			{
#if UNITY_EDITOR
				UnityEditor.EditorApplication.delayCall += () => { if(bc2 != null) DestroyImmediate(bc2); };
#else
				Destroy(bc2);
#endif
			}
		}
	}

	void CreateMesh()
	{
		MyMesh = new Mesh();
		MyMesh.name = gameObject.GetInstanceID().ToString();

		UpdateMesh();
		// Two triangles over the quad corners, which run bottom-left, top-left, top-right,
		// bottom-right.
		MyMesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };

		// Assigning .mesh is needed because UpdateMesh writes to MyMesh, and MyMesh must be the
		// mesh the filter draws.
		MyMeshFilter.mesh = MyMesh;
	}

	Vector3 GetEndPosition()
	{
		if(UseTransformPoints)
		{
			return TransformEnd.position;
		}
		else
		{
			return EndPosition;
		}
	}

	Vector3 GetStartPosition()
	{
		if(UseTransformPoints)
		{
			return TransformStart.position;
		}
		else
		{
			return StartPosition;
		}
	}

	/// <summary>
	/// Vertices are built around a local origin. The transform is then moved to the midpoint and
	/// rotated to face the end point, so the vertices only need the half length and half thickness.
	/// </summary>
	public void UpdateMesh()
	{
		Vector3 worldRightDirection = GetEndPosition() - GetStartPosition();
		// This is the in-plane perpendicular to the segment. If start and end are equal, it has
		// zero length and the quad collapses.
		Vector3 worldToPointNormalDirection = Vector3.Cross(worldRightDirection, Vector3.forward);
		worldToPointNormalDirection.Normalize();
		worldRightDirection *= 0.5f;
		worldToPointNormalDirection *= 0.5f * Thickness;

		Vector3 worldCenter = (GetStartPosition() + GetEndPosition()) * 0.5f;
		// LocalOffset.x is in world units along the segment. LocalOffset.y is scaled by half the
		// thickness.
		Vector3 worldUnscaledOffset = worldRightDirection.normalized * LocalOffset.x + (worldToPointNormalDirection * LocalOffset.y);
		Quaternion worldQuaternion = Quaternion.Euler(0, 0, Mathf.Atan2(worldRightDirection.y, worldRightDirection.x) * Mathf.Rad2Deg);

		worldRightDirection = Vector2.right * worldRightDirection.magnitude;
		worldToPointNormalDirection = Vector2.up * worldToPointNormalDirection.magnitude;
			
		vertices[0] = (-worldRightDirection)+ (-worldToPointNormalDirection);
		vertices[1] = (-worldRightDirection)+ (worldToPointNormalDirection);
		vertices[2] = (worldRightDirection) + (worldToPointNormalDirection);
		vertices[3] = (worldRightDirection) + (-worldToPointNormalDirection);
			
		if(FlipXYUV)
		{
			float modY = Tiling.x;
			if(TileByWorldSpaceY)
			{
				// Tiles once per world unit of length. For example, a length of 4 with a tiling of
				// 1 gives a UV range of 4, because the half-length vector is doubled.
				modY *= 2 * worldRightDirection.magnitude;
			}
			uvsBase[0] = new Vector2(0, 0);
			uvsBase[1] = new Vector2(0, Tiling.y);
			uvsBase[2] = new Vector2(modY, Tiling.y);
			uvsBase[3] = new Vector2(modY, 0);
		}
		else
		{
			float modY = Tiling.y;
			if(TileByWorldSpaceY)
			{
				modY *= 2 * worldRightDirection.magnitude;
			}
			uvsBase[0] = new Vector2(0, 0);
			uvsBase[1] = new Vector2(Tiling.x, 0);
			uvsBase[2] = new Vector2(Tiling.x, modY);
			uvsBase[3] = new Vector2(0, modY);
		}

		colors[0] = colors[1] = colors[2] = colors[3] = VertexColor;

		transform.position = worldUnscaledOffset + worldCenter;
		transform.rotation = worldQuaternion;
		// Scale is forced to one because the vertices are already in world size.
		transform.localScale = Vector3.one;

		MyMesh.vertices = vertices;
		MyMesh.uv = uvsBase;
		MyMesh.colors = colors;
		MyMesh.RecalculateBounds();

		//add box collider
		if(UseBoxCollider)
		{
			BoxCollider2D bc2 = GetComponent<BoxCollider2D>();
			if(bc2 != null)
			{
				float sizeX = Vector2.Distance(vertices[0], vertices[3]) + BoxColliderExtrudeSize.x;
				float sizeY = Vector2.Distance(vertices[0], vertices[1]) + BoxColliderExtrudeSize.y;

				bc2.size = new Vector2(sizeX, sizeY);
			}
			else
			{
				// A collider that was just added keeps its default size until the next UpdateMesh
				// call.
				gameObject.AddComponent<BoxCollider2D>();
			}
		}
	}

}
