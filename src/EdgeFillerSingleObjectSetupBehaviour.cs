/*
 * Fills a hex edge with one randomly chosen prefab stretched to the edge's length. Setup stores
 * the EdgeFillerData from the cell, and OnEnable calls GenerateFill. GenerateFill skips edges
 * shorter than a threshold from GalaxyHexDataManager, spawns the piece inactive and scales it from
 * the width EdgeFillerContent measures. It then rotates this transform to the edge direction and
 * only then activates the piece.
 */
using System.Collections.Generic;
using UnityEngine;

public class EdgeFillerSingleObjectSetupBehaviour : SituationCellSetupBehaviour, IDrawGizmoControl
{
    [Header("Received from the generation")]
    public EdgeFillerData MyFillerData;

    [Header("Edit-Time")]
    public bool UseSortingOrderOffset;
    public RendererSortingOrderByZ RendererSortingOrder;
    public int SortingOrderOffset = -10;
    public List<GameObject> EdgeFillerContentPrefabs = new List<GameObject>();

    [Header("Gizmos")]
    public bool AlwaysDrawGizmos = true;

    public bool DrawGizmosSelected = true;

    private void OnDrawGizmos()
    {
        if (AlwaysDrawGizmos)
        {
            DrawGizmos();
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (DrawGizmosSelected)
        {
            DrawGizmos();
        }
    }

    private void DrawGizmos()
    {
        if (MyFillerData != null)
        {
            MyFillerData.CustomDrawGizmos();
        }
    }

    public bool CanDrawGizmos()
    {
        return false;
    }

    public void OnEnable()
    {
        GenerateFill();
    }

    public override void Setup(SceneRuntimeLoadDataCell cellBase)
    {
        GalaxyHexEdge my = cellBase.CellBase as GalaxyHexEdge;
        // Logs an error, with this object as context, when CellBase is not a GalaxyHexEdge.
        if (my == null)
        {
            Debug.LogError("Null edge ", gameObject);
        }
        MyFillerData = my.GetFillerSituationDataWithIndex(cellBase.FirstMarkerDueToRotation);
    }

    /// <summary>
    /// Copy, but force the object values... Ugly code, but should work
    /// </summary>
    public static GameObject SpawnInactive(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        bool orgActiveValue = prefab.activeSelf;
        prefab.SetActive(false);
        GameObject returnValue = Instantiate(prefab, position, rotation);
        prefab.SetActive(orgActiveValue);
        return returnValue;
    }

    [ContextMenu("Generate Fill")]
    public void GenerateFill()
    {
        Vector2 differenceVector = MyFillerData.Marker2Pos - MyFillerData.Marker1Pos;

        float magnitude = differenceVector.magnitude;

        // Edges whose marker distance is below EdgeFillerGenerationMarkerDistanceThreshold get no
        // filler at all.
        if (magnitude < GalaxyHexDataManager.Instance.EdgeFillerGenerationMarkerDistanceThreshold)
        {
            return;
        }

        Transform myTransform = transform;
        myTransform.rotation = Quaternion.identity;

        GameObject contentObject;
        GameObject prefabObject = EdgeFillerContentPrefabs[Random.Range(0, EdgeFillerContentPrefabs.Count)];
        contentObject = SpawnInactive(prefabObject, Vector3.zero, Quaternion.identity);

        Transform newTransform = contentObject.transform;

        EdgeFillerContent contentData = contentObject.GetComponentInChildren<EdgeFillerContent>(true);

        newTransform.SetParent(myTransform, true);

        // Width is measured here at the piece's current world scale, before the rescale below.
        contentData.SetupAsEdgeFiller();

        newTransform.localPosition = Vector3.zero;

        float desiredScale = Mathf.Max(GalaxyHexDataManager.Instance.EdgeFillerMinimumScale, magnitude);
        // Dividing out the measured width and multiplying by the target length makes the piece
        // span desiredScale units. For example, Width 4 on a 10-unit edge gives a factor of 2.5.
        // The target never drops below EdgeFillerMinimumScale.
        newTransform.localScale = newTransform.localScale / contentData.Width * desiredScale;

        // Because the piece is already parented, rotating this transform turns it to the marker
        // direction.
        myTransform.rotation = Quaternion.Euler(0f, 0f, differenceVector.ToAngleDegrees());
        if (UseSortingOrderOffset)
        {
            // Only runs when UseSortingOrderOffset is set; it passes SortingOrderOffset (default
            // -10) to RendererSortingOrder.
            RendererSortingOrder.ApplySortingLayerOffset(true, SortingOrderOffset);
        }

        contentObject.SetActive(true);
    }
}
