using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/BiomeData/GalaxyBiomeGenerationData", fileName = "GalaxyBiomeGenerationData")]
public class GalaxyBiomeGenerationData : ScriptableObject
{
    
    public bool UseArrivalPortalSituations = false;

    /// ************* CUSTOM SECTOR VARIABLES START ***************

    [Header("Custom Sector Variables")]
    public bool GenerateOnlyCustomSectors = false;

    public bool IgnoreReservedCellsForCustomSectors = false;


    [Header("Custom Sector - NonUseOnce")]
    public Point2Int CustomSectorCountRange = new Point2Int(2, 2);

    /// ************* CUSTOM SECTOR VARIABLES END ***************





    /// ************* PORTAL SKIP STYFF START ***************

    [Header("Portal Skip")]
    public bool UsePortalSkip = false;

    /// ************* PORTAL SKIP STYFF END ***************





    /// ************* RECT HEX SIZE START ***************

    [Header ("Rect Hex Size")]
    public int MinX = -7;
    public int MaxX = 7;

    public int MinY = -4;
    public int MaxY = 4;

    /// ************* RECT HEX SIZE END ***************



    

    /// ************* RANDOM SECTOR & CELL COUNT START ***************

    [Header("Random Sector & Cell Count")]
    public Point2Int SectorCountRange = new Point2Int(5, 5);
    /// <summary>
    /// Cells per sector drawn from 2 to 4 when the player-count list is not used.
    /// </summary>
    public Point2Int CellsPerSectorCount = new Point2Int(2, 4);

    /// ************* RANDOM SECTOR & CELL COUNT END ***************




    /// ************* GENERATION FLAGS START ***************

    [Header("Generation Flags")]
    public bool ForceStartingArrivalCellWithPortal = true;

    public bool ForceStartingCellNonAmbush = true;

    public bool StartingSectorIsPortalArrivalOnly = true;

    /// ************* GENERATION FLAGS END ***************





    /// ************* PLAYER COUNT DEPENDENT CHANGES START ***************

    [Header("Player Count Dependent Changes")]
    public bool UsePlayerCountDependentCellPerSectorCount = true;

    /// <summary>
    /// Used in place of CellsPerSectorCount when UsePlayerCountDependentCellPerSectorCount is set,
    /// presumably one entry per player count.
    /// </summary>
    public List<Point2Int> CellCountRanges = new List<Point2Int>();

    /// ************* PLAYER COUNT DEPENDENT CHANGES END ***************

    public float ChanceForOnePortal = 1f;

}
