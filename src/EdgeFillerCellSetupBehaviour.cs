/*
 * Lays a row of randomly chosen filler prefabs along a hex edge whose length comes from the
 * generated EdgeFillerData, then turns the row to match the edge. Setup receives the data from the
 * cell, and OnEnable (or the context menu) calls GenerateFill, which needs MyFillerData to be set
 * first. Pieces are spawned inactive, measured through EdgeFillerContent and placed along the x
 * axis while this transform has no rotation. They are only activated once the whole row has been
 * placed and rotated.
 */
using System.Collections.Generic;
using UnityEngine;

public class EdgeFillerCellSetupBehaviour : SituationCellSetupBehaviour, IDrawGizmoControl
{
    [Header("Received from the generation")]
    public EdgeFillerData MyFillerData;

    [Header("Edit-Time")]
    public Vector2 OverlapRelativeSize = new Vector2(0, 0);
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
        // Picks the filler data for this edge by the cell's FirstMarkerDueToRotation index;
        // CellBase must be a GalaxyHexEdge.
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
        Transform myTransform = transform;
        // Rotation is cleared so the row can be laid out along world x and then turned as a whole
        // at the end.
        myTransform.rotation = Quaternion.identity;
        Vector3 position = myTransform.position;

        // position keeps this transform's y and z. Its x is zeroed because xLoc and xMaxLoc below
        // already hold absolute x values.
        position.x = 0f;

        List<GameObject> spawnedObjects = new List<GameObject>();

        float markerDistance = MyFillerData.MarkerDistance;

        // The two cursors start at the ends of an edge centred on this transform: with x at 0 and
        // a MarkerDistance of 10, xLoc is -5 and xMaxLoc is 5. The unchanged right end is kept so
        // the last piece can be clipped against it.
        float xLoc = myTransform.position.x - markerDistance * 0.5f;

        float xMaxLoc = myTransform.position.x + markerDistance * 0.5f;
        float originalXMaxLoc = xMaxLoc;

        GameObject contentObject;
        GameObject prefabObject = EdgeFillerContentPrefabs[Random.Range(0, EdgeFillerContentPrefabs.Count)];
        contentObject = SpawnInactive(prefabObject, Vector3.zero, Quaternion.identity);
        spawnedObjects.Add(contentObject);

        // The includeInactive flag is needed because the clone is still inactive.
        EdgeFillerContent contentData = contentObject.GetComponentInChildren<EdgeFillerContent>(true);

        // Parenting keeps the world position, so the later rotation of this transform carries the
        // pieces around it.
        contentObject.transform.SetParent(myTransform, true);

        contentObject.transform.localScale = Vector3.one * contentData.ScaleRange.Random();

        // This runs after scaling because LeftDistance, RightDistance and Width are measured in
        // world space.
        contentData.SetupAsEdgeFiller();

        // The first piece's left marker sits on the left end. With Width 2 and an overlap of 0.25,
        // the cursor moves from -5 to -3.5.
        contentData.MyTransform.position = position + new Vector3(xLoc + contentData.LeftDistance, 0f, 0f);
        xLoc += contentData.Width * (1f - OverlapRelativeSize.Random());

        prefabObject = EdgeFillerContentPrefabs[Random.Range(0, EdgeFillerContentPrefabs.Count)];
        contentObject = SpawnInactive(prefabObject, Vector3.zero, Quaternion.identity);
        spawnedObjects.Add(contentObject);
        contentData = contentObject.GetComponentInChildren<EdgeFillerContent>(true);
        contentObject.transform.SetParent(myTransform, true);
        contentObject.transform.localScale = Vector3.one * contentData.ScaleRange.Random();
        contentData.SetupAsEdgeFiller();
        // The second piece is anchored by its right marker to the right end, and the right cursor
        // moves inward in the same way.
        contentData.MyTransform.position = position + new Vector3(xMaxLoc - contentData.RightDistance, 0f, 0f);
        xMaxLoc -= contentData.Width * (1f - OverlapRelativeSize.Random());        

        // Middle pieces are added from the left until the left cursor passes the right one.
        while (xLoc < xMaxLoc)
        {
            prefabObject = EdgeFillerContentPrefabs[Random.Range(0, EdgeFillerContentPrefabs.Count)];
            contentObject = SpawnInactive(prefabObject, Vector3.zero, Quaternion.identity);
            spawnedObjects.Add(contentObject);

            contentData = contentObject.GetComponentInChildren<EdgeFillerContent>(true);

            contentObject.transform.SetParent(myTransform, true);

            contentObject.transform.localScale = Vector3.one * contentData.ScaleRange.Random();

            contentData.SetupAsEdgeFiller();

            bool shouldEnd = false; // Break after this

            // Example: xLoc 4, Width 2 and a right end of 5 give a scale of 0.5. SetupAsEdgeFiller
            // runs again so Width and LeftDistance match the smaller size before placement, and
            // the loop stops after this piece.
            if (xLoc + contentData.Width > originalXMaxLoc)
            {
                // Scale down the last object so it doesn't extend the edge
                float newScale = (originalXMaxLoc - xLoc) / contentData.Width;
                contentObject.transform.localScale *= newScale;
                contentData.SetupAsEdgeFiller();
                shouldEnd = true;
            }

            contentData.MyTransform.position = position + new Vector3(xLoc + contentData.LeftDistance, 0f, 0f);
            xLoc += contentData.Width * (1f - OverlapRelativeSize.Random());

            if (shouldEnd) break;
        }

        // Turns the whole row to the angle that ToAngleDegrees returns for the vector from
        // Marker1Pos to Marker2Pos.
        myTransform.rotation = Quaternion.Euler(0f, 0f, (MyFillerData.Marker2Pos - MyFillerData.Marker1Pos).ToAngleDegrees());


        // Pieces become active only now, after every position, scale and the final rotation have
        // been set.
        for (int i = 0; i < spawnedObjects.Count; i++)
        {
            spawnedObjects[i].SetActive(true);
        }
    }
}
