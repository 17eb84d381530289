/*
 * Serializable authoring data for one cell of a sector: its grid position, its starting-cell and
 * minimap flags, and the situations or content types it may hold.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class CellDefinitionData
{
    public Point2Int CellPosition;
    public bool IsStartingCell;
    public bool IsEdgeVertexDisabled;

    public bool ForceCellContentType;
    public SituationGameplayContentType ForcedContentType;

    [Header("Cell Type")]
    public bool ForceEmptyCell;
    public bool IsVisibleOnMinimap = true;
    [Header("If at least one, will ignore content types. Chosen at random at runtime.")]
    public List<SituationData> ForcedSituationDataList = new List<SituationData>();
    public List<SituationGameplayContentType> AllowedSituationGameplayContentTypeList = new List<SituationGameplayContentType>();

    /// <summary>
    /// A cell is usable when it is forced empty or lists at least one allowed content type or
    /// forced situation. Both lists empty without ForceEmptyCell makes it invalid.
    /// </summary>
    public bool IsValid()
    {
        return ForceEmptyCell || AllowedSituationGameplayContentTypeList.Count > 0 || ForcedSituationDataList.Count > 0;
    }
}
