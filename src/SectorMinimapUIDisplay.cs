/*
 * Builds and refreshes a minimap view of one galaxy sector. One tile instance is created per cell
 * visible on the minimap, placed at the cell's centred minimap position plus a shared offset, then
 * updated from cell state. Optional outlines, one per tile, follow each cell's discovered state,
 * and an optional sector-type icon is placed above the highest discovered tile. The outline and
 * background lists can be cleared in edit mode or play mode, and tile navigation can be toggled
 * for all tiles together.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SectorMinimapUIDisplay : MonoBehaviour
{
    [Header("Tiles Edit-Time")]
    public GameObject HexTilePrefab;
    [Header("Sector Type Icon")]
    public bool ShowSectorTypeIcon;
    public RectTransform SectorTypeIconTransform;
    public Image SectorTypeIconImage;
    
    [Header("Background Edit-Time")]
    public GameObject HexBackgroundPrefab;
    public RectTransform HexBackgroundTransformParent;

    [Header("Outline Edit-Time")]
    public RectTransform OutlineTransformParent;
    public GameObject OutlinePrefab;
    public bool IsOutlineSizeDeltaPercentageOfTile;
    
    [Header("Tiles Run-Time")]
    public List<HexTileMinimapUIDisplay> TileUIInstances = new List<HexTileMinimapUIDisplay>();
    public float IconOffsetPixels = 0.1f;
    public bool OffsetIsPercentageOfTile = true;
    
    [Header("Background Run-Time")]
    public List<GameObject> HexBackgroundInstances = new List<GameObject>();

    public float OutlineSizeDelta = 4;
    [Header("Outline Run-Time")]
    public List<GameObject> OutlineInstances = new List<GameObject>();

    public void CreateFromSector(GalaxySector sector, Vector3 randomOffsetForAllCells)
    {
        for (int i = 0; i < sector.Cells.Count; i++)
        {
            var cell = sector.Cells[i];
            if(!cell.IsVisibleOnMinimapFinal)
                continue;
            // Every tile gets the same randomOffsetForAllCells, so the sector's shape is kept
            // while the whole group shifts.
            var go = Instantiate(HexTilePrefab, MinimapScreenHexManager.Instance.CellCenteredPosition(cell.Id) + randomOffsetForAllCells, Quaternion.identity, this.transform);
            var hexUi = go.GetComponent<HexTileMinimapUIDisplay>();
            hexUi.SetTileData(cell.Id);
            TileUIInstances.Add(hexUi);
        }
        
        // Runs straight away so new tiles reflect the cells' current state.
        UpdateFromSector(sector);
    }

    /// <summary>
    /// Tiles and outlines are looked up by a running index over visible cells only, matching
    /// CreateFromSector, which skips hidden cells when adding tiles.
    /// </summary>
    public void UpdateFromSector(GalaxySector sector)
    {
        int tileIndex = 0;
        for (int i = 0; i < sector.Cells.Count; i++)
        {
            var cell = sector.Cells[i];
            if (!cell.IsVisibleOnMinimapFinal)
            {
                continue;
            }
            // The arrive cell is flagged to its tile. Outline instances are read with the same
            // counter, so any outlines must exist one per tile in tile order, as CreateOutline
            // adds them.
            TileUIInstances[tileIndex].UpdateFromCell(cell, cell == sector.ArriveCell);
            if (OutlineInstances.Count > 0)
            {
                var oi = OutlineInstances[tileIndex];
                // An outline is shown for every cell in any state other than Undiscovered.
                var isActive = cell.DiscoverState != HexTileDiscoverStateType.Undiscovered;
                if(isActive != oi.activeSelf)
                    oi.SetActive(isActive);
            }
            tileIndex++;
        }

        if (ShowSectorTypeIcon)
        {
            PositionSectorTypeIcon();
        }
        else
        {
            SectorTypeIconSetActive(false);
        }
    }

    public void SectorTypeIconSetActive(bool value)
    {
        // SetActive is called only on a real change.
        if(SectorTypeIconTransform.gameObject.activeSelf != value)
            SectorTypeIconTransform.gameObject.SetActive(value);
    }

    [ContextMenu("Position Sector Type Icon")]
    public void PositionSectorTypeIcon()
    {
        SectorTypeIconSetActive(true);
        if (TileUIInstances.Count > 0)
        {
            var tileTransform = (RectTransform)TileUIInstances[0].transform;
            // Starts at the lowest float so the first discovered tile always wins. Undiscovered
            // tiles never decide the icon position.
            Vector3 topMostTile = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            for (int i = 0; i < TileUIInstances.Count; i++)
            {
                var ui = TileUIInstances[i];
                if (ui.DiscoverState != HexTileDiscoverStateType.Undiscovered)
                {
                    var pos = ((RectTransform) ui.transform).anchoredPosition;
                    if (pos.y > topMostTile.y)
                    {
                        topMostTile = pos;
                    }
                }
            }

            // Worked example with a 100-high tile, IconOffsetPixels 0.1 taken as a percentage, and
            // a 40-high icon: 10 + 20 + 50 = 80. That sum is scaled by CanvasScale and added
            // upward from the top tile's position.
            var iconOffset = OffsetIsPercentageOfTile ? tileTransform.sizeDelta.y * IconOffsetPixels : IconOffsetPixels;
            iconOffset += SectorTypeIconTransform.sizeDelta.y*0.5f; // to move from center to one edge
            iconOffset += tileTransform.sizeDelta.y*0.5f; // to move from center to one edge
            
            SectorTypeIconTransform.anchoredPosition = topMostTile + iconOffset * Vector3.up * MinimapScreenHexManager.Instance.CanvasScale;
        }
        else
        {
            Debug.LogWarning("No Tiles in Sector UI Display", gameObject);
        }
    }

    [ContextMenu("Generate Outline")]
    public void CreateOutline()
    {
        if (TileUIInstances.Count > 0)
        {
            var tileTransform = (RectTransform)TileUIInstances[0].transform;
            // With the percentage flag off and OutlineSizeDelta 4, each outline grows 4 units in
            // width and height. With the flag on, the tile's size times 4 is added instead. The
            // first tile's size stands for all tiles.
            var osd = IsOutlineSizeDeltaPercentageOfTile ? tileTransform.sizeDelta * OutlineSizeDelta : (Vector2.one * OutlineSizeDelta);
            for (int i = 0; i < TileUIInstances.Count; i++)
            {
                var ui = TileUIInstances[i];
                // Each outline is placed at its tile's world position under OutlineTransformParent
                // and added to OutlineInstances in tile order.
                var outline = Instantiate(OutlinePrefab, ui.transform.position, Quaternion.identity, OutlineTransformParent);
                ((RectTransform)outline.transform).sizeDelta += osd;
                OutlineInstances.Add(outline);
            }
        }
    }

    [ContextMenu("Clear Outline")]
    public void ClearOutline()
    {
        // Destroy is used in play mode and DestroyImmediate in edit mode, where Unity's deferred
        // Destroy is not allowed. The list is emptied afterwards.
        for (int i = OutlineInstances.Count - 1; i >= 0; i--)
        {
            if (Application.isPlaying)
            {
                Destroy(OutlineInstances[i]);
            }
            else
            {
                DestroyImmediate(OutlineInstances[i]);
            }
        }
        OutlineInstances.Clear();
    }
    
    
    public void CreateBackground()
    {
    }

    public void ClearBackground()
    {
        for (int i = HexBackgroundInstances.Count - 1; i >= 0; i--)
        {
            if (Application.isPlaying)
            {
                Destroy(HexBackgroundInstances[i]);
            }
            else
            {
                DestroyImmediate(HexBackgroundInstances[i]);
            }
        }
        HexBackgroundInstances.Clear();
    }

    public void SetNavigation(bool canNavigate)
    {
        for (int i = 0; i < TileUIInstances.Count; i++)
        {
            TileUIInstances[i].SetNavigation(canNavigate);
        }
    }
}
