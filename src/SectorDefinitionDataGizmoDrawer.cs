/*
 * Scene helper for authoring SectorCellsContentData, where the child transforms of
 * ReferenceTransform stand for cells and hex gizmos show which grid cell each one falls in.
 * CreateFromData builds one child per stored cell, and AlignPositionsToHexGrid snaps the children
 * to cell centres. SetPositionsToData writes their cell IDs back by list index, so Transforms and
 * CellDataList must stay in the same order.
 */
using System.Collections.Generic;
using UnityEngine;

public class SectorDefinitionDataGizmoDrawer : MonoBehaviour
{
    public Transform ReferenceTransform;
    public SectorCellsContentData SectorCellsContentData;
    public List<Transform> Transforms = new List<Transform>();

    /// <summary>
    /// Unity calls Reset when the component is added or reset in the Editor, so the reference
    /// defaults to this object.
    /// </summary>
    private void Reset()
    {
        ReferenceTransform = this.transform;
    }

    private void OnDrawGizmos()
    {
        for (int i = 0; i < Transforms.Count; i++)
        {
            // Converting to a cell ID and back draws the hex at the snapped centre without moving
            // the transform.
            Point2Int cellPosition = CellUtilities.GetCellIDForPosition(Transforms[i].position);
            Vector3 alignedPosition = CellUtilities.GetPositionForCell(cellPosition);
            GalaxyHexDataManager.Instance.DrawGizmoHex(alignedPosition);
        }
    }

    public void CacheTransforms()
    {
        Transforms.Clear();
        for (int i = 0; i < ReferenceTransform.childCount; i++)
        {
            Transforms.Add(ReferenceTransform.GetChild(i));
        }
    }

    public void AlignPositionsToHexGrid()
    {
        for (int i = 0; i < Transforms.Count; i++)
        {
            Point2Int cellPosition = CellUtilities.GetCellIDForPosition(Transforms[i].position);
            Transforms[i].position = CellUtilities.GetPositionForCell(cellPosition);
        }
    }

    public void ClearTransforms()
    {
        // Destroy is not allowed in edit mode, so edit-mode cleanup uses DestroyImmediate. The
        // list is cleared afterwards in both cases.
        for (int i = Transforms.Count - 1; i >= 0; i--)
        {
            if (Application.isPlaying)
            {
                Destroy(Transforms[i].gameObject);
            }
            else
            {
                DestroyImmediate(Transforms[i].gameObject);
            }
        }

        Transforms.Clear();
    }

    public void CreateFromData()
    {
        ClearTransforms();

        List<CellDefinitionData> CellDataList = SectorCellsContentData.CellDataList;

        for (int i = 0; i < CellDataList.Count; i++)
        {
            GameObject go = new GameObject("Cell Data");
            Transform t = go.transform;
            t.SetParent(ReferenceTransform);
            t.position = CellUtilities.GetPositionForCell(CellDataList[i].CellPosition);

            Transforms.Add(t);
        }
    }

    public void SetPositionsToData()
    {
        for (int i = 0; i < Transforms.Count; i++)
        {
            // Any extra transforms append new cell entries; entries beyond the number of
            // transforms are left untouched.
            if(i >= SectorCellsContentData.CellDataList.Count)
            {
                SectorCellsContentData.CellDataList.Add(new CellDefinitionData());
            }

            SectorCellsContentData.CellDataList[i].CellPosition = CellUtilities.GetCellIDForPosition(Transforms[i].position);
        }
    }
}
