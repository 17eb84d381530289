/*
 * Keeps a pooled object active only while the player is inside the GalaxySector it sits under. On
 * first enable it finds that parent sector, subscribes to the tracker's cell-change event and
 * deactivates itself if the camera's current cell lies in another sector. The listener stays
 * registered while the object is inactive, so it can switch itself back on; it is removed only on
 * destroy.
 */
using Belvaren.Systems;
using UnityEngine;

public class SectorChangedActivator : PoolSpawnedMonoBehaviour
{
    [Header("Set From Runtime")]
    public GalaxySector MySector;

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();

        Subscribe();
    }

    private void OnDestroy()
    {
        Unsubscribe();
    }

    /// <summary>
    /// Takes the new sector from the tracker's current player cell and the old one from oldCell.
    /// Leaving the sector deactivates the object, entering it activates it, moving between two
    /// outside cells deactivates it if it is active, and moving within the sector changes nothing.
    /// When the old cell isn't in the grid, nothing happens.
    /// </summary>
    private void CellChangeListener(Point2Int oldCell, Point2Int newCell)
    {
        GalaxyHexCell tcell = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
        GalaxySector sector = tcell.MySector;

        GalaxyHexCell cell = GalaxyHexGridGeneration.Instance.GridCells.GetCell(oldCell);

        if (cell != null)
        {
            //if old cell is in this sector but new cell is not
            if (cell.MySector == MySector && sector != MySector)
            {
                gameObject.SetActive(false);
            }
            else if (cell.MySector != MySector && sector == MySector)
            {
                gameObject.SetActive(true);
            }
            else
            {
                if (gameObject.activeSelf && sector != MySector)
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    private void Subscribe()
    {
        if (!GalaxyHexCellDiscoveryTracker.Instance)
        {
            Debug.LogWarning("No GalaxyHexCellDiscoveryTracker instance!");
            return;
        }

        MySector = gameObject.GetComponentInParent<GalaxySector>();

        // The starting sector comes from the cell under the camera's translation position.
        Point2Int currentCellId = CellUtilities.GetCellIDForPosition(CameraManager.Instance.TranslationTransform.position);
        GalaxyHexCell currentCell = GalaxyHexGridGeneration.Instance.GridCells.GetCell(currentCellId);
        GalaxySector currentSector = currentCell.MySector;

        GalaxyHexCellDiscoveryTracker.Instance.OnCellIDChanged.AddListener(CellChangeListener);

        if (currentSector != MySector)
        {
            gameObject.SetActive(false);
        }
    }

    private void Unsubscribe()
    {
        // Removes the listener only when the tracker reports that an instance exists.
        if (GalaxyHexCellDiscoveryTracker.HasInstance)
        {
            GalaxyHexCellDiscoveryTracker.Instance.OnCellIDChanged.RemoveListener(CellChangeListener);
        }
    }
}
