/*
 * Base for pooled objects that place themselves in a galaxy sector: Register resolves the cell
 * under the object's position and hands the object to SectorRegistrationRuntimeManager, and
 * Unregister removes it only after a successful Register. Subclasses decide when to call the pair.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class SectorRegistrationBase : PoolSpawnedMonoBehaviour
{
    [Header("Custom Override Conditions")]
    public bool RequiresLoadingState;
    public RegistrationTagID RegistrationTagData = new RegistrationTagID() { ID = "Enemy" };
    public List<string> CustomTags = new List<string>();
    [System.NonSerialized]
    [HideInInspector]
    public int RegistrationTagID = -1;
    [HideInInspector]
    public int SectorID;
    [HideInInspector]
    public Point2Int CellID;
    Transform _myTransform;
    public Transform MyTransform
    {
        get
        {
            if(_myTransform == null)
            {
                _myTransform = transform;
            }
            return _myTransform;
        }
    }

    /// <summary>
    /// Maps the 2D position to a cell ID, looks the cell up in the galaxy grid and copies its
    /// sector ID and cell ID; when the grid or the cell is missing it only logs, and SectorID and
    /// CellID keep their previous values.
    /// </summary>
    private void PrepareSectorID()
    {
        Vector2 position = MyTransform.position;
        Point2Int Id2Int = CellUtilities.GetCellIDForPosition(position);
        if (GalaxyHexGridGeneration.Instance == null || GalaxyHexGridGeneration.Instance.GridCells == null)
        {
            Debug.LogWarning("Cell not found for id " + Id2Int.ToString() + " on position " + position.ToString("0.00") + " on object " + gameObject.name + " so it won't be registered in SectorRegistrationRuntimeManager", gameObject);
            return;
        }
        var galaxy = GalaxyHexGridGeneration.Instance;
        if (galaxy == null)
        {
            return;
        }
        var cell = galaxy.GridCells.GetCell(Id2Int);
        if (cell != null)
        {
            SectorID = cell.MySector.ID;
            CellID = cell.Id;
        }
        else
        {
            Debug.LogError("Cell not found for id " + Id2Int.ToString() + " on position " + position.ToString("0.00") + " on object " + gameObject.name + " so it won't be registered in SectorRegistrationRuntimeManager", gameObject);
        }
    }

    bool _didRegister;

    /// <summary>
    /// With RequiresLoadingState set, registration is allowed only while the game is in its loading
    /// state.
    /// </summary>
    public bool CanRegister()
    {
        if(RequiresLoadingState)
        {
            return GameLogic.Instance.CurrentState is GameStateLoading;
        }
        return true;
    }

    protected virtual void Register()
    {
        if (CanRegister())
        {
            // Runs before the manager call so the manager sees the updated SectorID and CellID;
            // the manager call still happens when no cell was found.
            PrepareSectorID();
            SectorRegistrationRuntimeManager.Instance.Register(this);
            _didRegister = true;
        }
    }

    /// <summary>
    /// If CanRegister blocked the earlier Register, this only logs a warning and the manager is not
    /// called.
    /// </summary>
    protected virtual void Unregister()
    {
        if(_didRegister)
        {
            SectorRegistrationRuntimeManager.Instance.Unregister(this);
            _didRegister = false;
        }
        else
        {
            Debug.LogWarning("Trying to unregister nonregistered object " + gameObject.name, gameObject);
        }
    }
}
