/*
 * A ScriptableObject singleton loaded from Resources holds the galaxy hex dimensions and the
 * generation, validation and pathfinding settings. The derived distances below build the layout
 * from HexCellSide and MaxCorridorLengthX, and CellUtilities and the cell gizmos read them through
 * Instance. GetValidationSizeForSituationContentType maps situation types to bounding sizes, and
 * DrawGizmoHex draws the whole cell template.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/GalaxyHexDataManager", fileName = "GalaxyHexDataManager")]
public class GalaxyHexDataManager : ScriptableObject
{
    [Header("Quality Settings")]
    public int MinQualitySettingLevelForGalaxyBackground;

    [Header("Unused Gizmo Variables For Measuring")]
    public float CentralSituation           = 30f;
    public float CentralSituationDecoratorLimit = 35f;

    [Header("Galaxy Dimensions")]
    public float HexCellSide                = 41f;
    public float MaxCorridorLengthX         = 20f;
    public float MaxCorridorWidthY          = 20f;
    public float HexCellVertexSize          = 11f;

    [Header("Safe Positioning Properties")]
    public LayerMask SafeCastLayerMask;

    [Header("Situation Specific - Edge Filler")]
    public  float EdgeFillerGenerationMarkerDistanceThreshold = 0.5f;
    public  float EdgeFillerMinimumScale     = 0.5f;

    public float SafeCastRadius              = 1.5f;
    public int   DirectionCastAttempts       = 10;
    public int   RandomCastAttempts          = 10;

    [Header("Scene Validation")]
    public bool  CheckTheZeroBiome                    = false;
    public bool  CheckForSceneObjectNaming            = true;
    public bool  CheckForSceneObjectChildrenInsideImplicitShape = true;
    public bool  CheckForSceneCentralArrivalGroup     = true;
    public bool  CheckForMarkerTransforms             = true;
    public bool  CheckForLootInCentralScenes          = true;
    public LootTypeMask CheckForLootInCentralScenesTypeMask = new LootTypeMask{Value = 1};
    
    [Header("Pathfinding Defaults")]
    public Vector2 DefaultCastSizeWhenNoGeneration = new Vector2(100f, 100f);

    /// <summary>
    /// Loads the asset from Resources at ResourcePath on first access; later accesses reuse the
    /// cached instance.
    /// </summary>
    public static GalaxyHexDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                LoadInstance();
            }

            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }

            return _instance;
        }
    }
    private static       GalaxyHexDataManager _instance;
    /// <summary>
    /// Read only by LoadInstance, so a change takes effect only before the first successful load.
    /// </summary>
    public static string                      ResourcePath     = "GalaxyHexDataManager";

    private static void LoadInstance()
    {
        _instance = Resources.Load(ResourcePath) as GalaxyHexDataManager;
        _instance.CustomInitialize();
    }

    public void CustomInitialize()
    {
    }

    /// <summary>
    /// Half of HexCellSide times the square root of 3; with the default side of 41 this is about
    /// 35.5.
    /// </summary>
    public float HexCellDecoratorOuterRadius    => HexCellSide * 0.5f * Mathf.Sqrt(3);
    /// <summary>
    /// Two of those half-widths plus one corridor length: 71.0 + 20 = 91.0 with the defaults.
    /// </summary>
    public float HexCellToCellCenterDistance    => HexCellSide * Mathf.Sqrt(3) + MaxCorridorLengthX;
    /// <summary>
    /// The factors reduce to MaxCorridorLengthX divided by the square root of 3: 41 + 11.5 = 52.5
    /// with the defaults.
    /// </summary>
    public float HexCellVertexDistance          => HexCellSide + MaxCorridorLengthX * (2f / 3f) * Mathf.Sqrt(3) * 0.5f;
    /// <summary>
    /// Exactly half of HexCellToCellCenterDistance: 35.5 + 10 = 45.5 with the defaults.
    /// </summary>
    public float HexCellEdgeCorridorCenterDistance => HexCellSide * 0.5f * Mathf.Sqrt(3) + 0.5f * MaxCorridorLengthX;

    public Vector2 GetValidationSizeForSituationContentType(SituationContentType type)
    {
        if (type == SituationContentType.Center)
        {
            return HexCellDecoratorOuterRadius * Vector2.one;
        }

        if (type == SituationContentType.Vertex2 || type == SituationContentType.Vertex3 || type == SituationContentType.Vertex3Inner)
        {
            return HexCellVertexSize * Vector2.one;
        }

        if (type == SituationContentType.Edge || type == SituationContentType.Corridor)
        {
            return new Vector2(MaxCorridorLengthX, MaxCorridorWidthY);
        }

        if (type == SituationContentType.Decorator)
        {
            // With a zero margin, a Decorator gets half the outer radius per axis, about 17.8 with
            // the defaults.
            float biomeMargin = 0f;
            return Vector2.one * 0.5f * (HexCellDecoratorOuterRadius - biomeMargin);
        }

        // Any other type logs a warning and gets a zero size.
        Debug.LogWarning("ValidationSize not required / defined for SituationContentType " + type);
        return Vector2.zero;
    }

    public void DrawGizmoHexOuter(Vector2 position)
    {
        GizmoUtilities.DrawHexFromRadius(position, HexCellSide, Color.green);
    }

    public void DrawGizmoHex(Vector3 position)
    {
        GizmoUtilities.DrawHexFromRadius(position, this.CentralSituation, Color.red);
        GizmoUtilities.DrawHexFromRadius(position, this.CentralSituationDecoratorLimit, Color.yellow);
        GizmoUtilities.DrawHexFromRadius(position, this.HexCellSide, Color.green);
        GizmoUtilities.DrawHexFromRadius(position, this.HexCellVertexDistance, new Color(0, 0.5f, 0f, 1f));

        // Six passes, one per vertex offset index 0 to 5; each draws a vertex circle at
        // HexCellVertexDistance and a corridor rectangle.
        for (int i = 0; i < 6; i++)
        {
            {
                Vector3 offset = HexCellVertexDistance * HexLibrary.VertexOffsets[i];
                GizmoUtilities.DrawCircle(position + offset, HexCellVertexSize, Color.blue);
            }
            {
                // The corridor centre sits half a cell-to-cell distance out, about 45.5, and the
                // rectangle turns by 30 + 60 * i degrees, so i = 2 gives 150.
                Vector3 offset = HexLibrary.CorridorOffset(i).normalized * HexCellToCellCenterDistance * 0.5f;
                GizmoUtilities.DrawRectAtAngle(position + offset, new Vector2(MaxCorridorLengthX, MaxCorridorWidthY) * 0.5f, Color.white, 30 + 60 * i);
            }
        }

        GizmoUtilities.DrawCircle(position, HexCellDecoratorOuterRadius, Color.white);
    }
}
