/*
 * Builds and updates the minimap's sector UI and holds the CanJump flag that tiles read. The first
 * SetupData call creates one SectorMinimapUIDisplay per sector visible on the minimap and records
 * a flag per sector. Later calls go to UpdateAll, which uses those flags to map sector indices to
 * instance indices, so the sector list must keep the same order and length. Instance finds the
 * scene object lazily and runs Initialize to cache the canvas scale, which CellRadius uses to turn
 * hex coordinates into screen positions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MinimapScreenHexManager : MonoBehaviour
{
    [Header("Edit-time")]
    public float UIHexSizePixels = 80f;

    public Vector2 RandomPositionOffsetRangeCellPercentage = new Vector2(0f, 0f);
    public float CanvasScale = 1f;

    [Header("Unity Events")]
    public UnityEvent OnJumpAttemptFail = new UnityEvent();

    [Header("Run-Time")]
    public List<SectorMinimapUIDisplay> SectorUIInstances = new List<SectorMinimapUIDisplay>();
    /// <summary>
    /// Holds one flag per sector, in the order passed to SetupData. True means the sector has an
    /// entry in SectorUIInstances.
    /// </summary>
    public List<bool> SectorIndicesInMinimap = new List<bool>();

    public bool CanJump = true;
    
    #region Singleton-ish
    private static MinimapScreenHexManager _instance;
    /// <summary>
    /// Initialize runs only when the object is first found. With no manager in the scene, this logs
    /// an error and returns null.
    /// </summary>
    public static MinimapScreenHexManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<MinimapScreenHexManager>();
                if (_instance == null)
                {
                    Debug.LogError("No NavigationScreenHexManager Found");
                }
                else
                {
                    _instance.Initialize();
                }
            }
            return _instance;
        }
    }
    #endregion

    public RectTransform ScreenSpaceCenterTransform;
    public RectTransform SectorParentTransform;
    public RectTransform RootCanvasTransform;

    public GameObject SectorUIPrefab;
   
	
	// Debug
	[Space(10f)]
	[Header("DEBUG")]
	public Point2Int CellMinX = new Point2Int(-4, 0); // (x, 0)
	public Point2Int CellMaxX = new Point2Int(4, 0); // (x, 0)
	public Point2Int CellMinY = new Point2Int(0, -4); // (0, y)
	public Point2Int CellMaxY = new Point2Int(0, 4); // (0, y)
	public Point2Int[] CachedIndices = null;

    public bool DrawGizmos;

    public float GetRandomCellRadiusOffset
    {
        get
        {
            // Scales the value that Vector2Extension.RandomSignedAmount gives over the percentage
            // range by CellRadius, turning it into a pixel distance.
            return Vector2Extension.RandomSignedAmount(RandomPositionOffsetRangeCellPercentage) * CellRadius;
        }
    }

    public float CellRadius
    {
        get
        {
            // Follows the root canvas scale cached in PrepareData. Doubling that scale doubles
            // every cell's distance from the center.
            return CanvasScale * HexLibrary.Sqrt3Half * UIHexSizePixels;
        }
    }

    /// <summary>
    /// Only reports failure: when jumping is allowed, this does nothing.
    /// </summary>
    public void JumpAttempt()
    {
        if (!CanJump)
        {
            OnJumpAttemptFail.Invoke();
        }
    }

    public Vector3 CellCenteredPosition(Point2Int p)
    {
        Vector2 normalized = HexLibrary.GetPositionForTileUniformNormalized(p);
        // Adds the hex position, scaled by CellRadius, to the world position of the center
        // transform.
        return ScreenSpaceCenterTransform.position + (Vector3)(normalized * CellRadius);
    }

    public Vector3 CellCenteredPositionFloat(float x, float y)
    {
        Vector2 normalized = HexLibrary.GetPositionForTileUniformNormalizedFloat(x, y);
        return ScreenSpaceCenterTransform.position + (Vector3)(normalized * CellRadius);
    }
    
    /// <summary>
    /// For external use - can only be called after galaxy generation is complete / all sectors and cells are
    /// set up
    /// </summary>
	public void Initialize()
    {
        PrepareData();
    }

    void PrepareData()
    {
        if (RootCanvasTransform == null)
        {
            // Falls back to the first Canvas found in the children. Only the x scale is used
            // afterwards.
            RootCanvasTransform = GetComponentInChildren<Canvas>().GetComponent<RectTransform>();
            Debug.LogWarning("NavigationScreenHexUtility - No canvas set, caching from children", gameObject);
        }

        CanvasScale = RootCanvasTransform.localScale.x;
    }

    public void SetupData(List<GalaxySector> Sectors, bool canJump)
    {
        CanJump = canJump;

        // Instances are built only when none exist. After ClearData, the next call rebuilds them
        // and resets the flags first.
        if (SectorUIInstances.Count == 0)
        {
            SectorIndicesInMinimap.Clear();
            // create the UI for sector background
            for (int i = 0; i < Sectors.Count; i++)
            {
                if (Sectors[i].IsVisibleOnMinimap)
                {
                    SectorIndicesInMinimap.Add(true);
                    // Each sector gets a random offset, with its direction from
                    // Random.insideUnitCircle.normalized and its length from
                    // GetRandomCellRadiusOffset.
                    GameObject hex = GameObject.Instantiate(SectorUIPrefab, Vector3.zero, Quaternion.identity, SectorParentTransform);
                    SectorUIInstances.Add(hex.GetComponent<SectorMinimapUIDisplay>());
                    
                    // create the UI for each cell (type, discover type)
                    SectorUIInstances[SectorUIInstances.Count - 1].CreateFromSector(Sectors[i], GetRandomCellRadiusOffset * UnityEngine.Random.insideUnitCircle.normalized);
                }
                else
                {
                    SectorIndicesInMinimap.Add(false);
                }
            }
        }
        else
        {
            UpdateAll(Sectors);
        }
    }
    
    public void UpdateAll(List<GalaxySector> Sectors)
    {
        // Counts only visible sectors. With flags [true, false, true], sectors 0 and 2 update
        // instances 0 and 1.
        int indexInMinimap = 0;
        for (int i = 0; i < Sectors.Count; i++)
        {
            // only sectors shown on the minimap have an instance
            if (SectorIndicesInMinimap[i])
            {
                SectorUIInstances[indexInMinimap].UpdateFromSector(Sectors[i]);
                indexInMinimap++;
            }
        }
    }

    public void ClearData()
    {
        Debug.LogWarning("todo: use pool instead of destroying");
        // Destroy is deferred, so the list is cleared separately afterwards.
        // SectorIndicesInMinimap is left as it is.
        for (int i = SectorUIInstances.Count-1; i >= 0; i--)
        {
            Destroy(SectorUIInstances[i].gameObject);
        }
        SectorUIInstances.Clear();
    }

    void OnDrawGizmos()
    {
        if (DrawGizmos)
        {
            // Recomputed on every gizmo draw, so edits to the debug bounds show at once.
            CachedIndices = HexLibrary.GetRectCellIndices(CellMinX, CellMinY, CellMaxX, CellMaxY);
            for (int i = 0; i < CachedIndices.Length; i++)
            {
                Point2Int p = CachedIndices[i];
                GizmoUtilities.DrawHexFromFullHeight(CellCenteredPosition(p), CellRadius, Color.green);
            }

            // With the default bounds, centerX = (-4 + 4) * 0.5 = 0 and centerY = 0, so the red
            // circle marks the middle of the debug rectangle.
            float centerX = (CellMinX.X + CellMaxX.X) * 0.5f;
            float centerY = (CellMinY.Y + CellMaxY.Y) * 0.5f;
            GizmoUtilities.DrawCircle(CellCenteredPositionFloat(centerX, centerY), CellRadius, Color.red);
        }
    }
}
