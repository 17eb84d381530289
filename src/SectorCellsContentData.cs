/*
 * Asset describing one cell layout variation for a sector: a list of cell definitions, plus a
 * position that is used when the sector definition asks for a custom one.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Galaxy Generation/Sector Cells Content Data", fileName = "SectorCellsContentData")]
public class SectorCellsContentData : ScriptableObject
{
    [Header("If SectorDefinitionData uses custom position")]
    public Point2Int CustomSectorPosition = new Point2Int(0, 0);

    public List<CellDefinitionData> CellDataList = new List<CellDefinitionData>();

    public bool IsDataValid()
    {
        int startingCellCount = 0;
        for (int i = 0; i < CellDataList.Count; i++)
        {
            CellDefinitionData cellDefinition = CellDataList[i];
            if(!cellDefinition.IsValid())
            {
                return false;
            }
            if(cellDefinition.IsStartingCell)
            {
                startingCellCount++;
            }
        }

        // Exactly one starting cell is required. An empty list gives a count of 0 and fails, and
        // so do two cells that are both flagged as starting.
        if(startingCellCount != 1)
        {
            return false;
        }

        return true;
    }
}
