/*
 * Tracks which hex cell of the generated galaxy grid lies under the camera's translation transform
 * and raises events as that cell changes. Tracking starts in Start if the game is already playing,
 * or on a switch from loading into playing. While tracking, LateUpdate turns the position into a
 * cell ID every frame and passes it to UpdateCurrentID, which updates the discover state of the
 * old and new cells and fires the matching events. IDs with no grid cell are held in IgnoredID, so
 * leaving and re-entering the valid area each raise one event.
 */
using System.Collections.Generic;
using UnityEngine;

public class GalaxyHexCellDiscoveryTracker : MonoBehaviour
{
    public SafeEvent<Point2Int, Point2Int> OnFirstCellIDChanged = new SafeEvent<Point2Int, Point2Int>();
    public SafeEvent<Point2Int, Point2Int> OnCellIDChanged = new SafeEvent<Point2Int, Point2Int>();
    public SafeEvent<Point2Int, Point2Int> OnEnteredValidCells = new SafeEvent<Point2Int, Point2Int>();
    public SafeEvent<Point2Int, Point2Int> OnExitedValidCells = new SafeEvent<Point2Int, Point2Int>();
    public SafeEvent<Point2Int, Point2Int> OnEnterNewCell = new SafeEvent<Point2Int, Point2Int>();

    private static GalaxyHexCellDiscoveryTracker _instance;

    public static bool HasInstance
    {
        get { return _instance != null; }
    }
    /// <summary>
    /// Searches the scene on first access and caches the result; HasInstance only checks the cache
    /// and never searches.
    /// </summary>
    public static GalaxyHexCellDiscoveryTracker Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GalaxyHexCellDiscoveryTracker>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns the scene name of the cell's central situation, or null when the grid has no cell
    /// with this ID.
    /// </summary>
    public string TryGetCellSituationName(Point2Int id)
    {
        if (GalaxyHexGridGeneration.Instance.GridCells.HasCell(id))
        {
            return GalaxyHexGridGeneration.Instance.GridCells.GetCell(id).CentralSituation.SituationDataAsset.SceneName;
        }
        return null;
    }

    /// <summary>
    /// Example: moving from valid cell A to a missing ID X logs, stores X and fires
    /// OnExitedValidCells(A, X) once; later frames over X only log; arriving at valid cell B fires
    /// OnEnteredValidCells(X, A), then the change from A to B.
    /// </summary>
    private void UpdateCurrentID(Point2Int newID)
    {
        // Runs before CurrentID is updated, so the entered event reports the missing ID and the
        // last valid cell, not the new one.
        if (IgnoredID != null && newID != IgnoredID)
        {
            if (GalaxyHexGridGeneration.Instance.GridCells.HasCell(newID))
            {
                Debug.LogError("Enter valid cell: " + IgnoredID + " -> " + CurrentID);
                OnEnteredValidCells.Invoke(IgnoredID, CurrentID);
                IgnoredID = null;
            }
        }

        // Nothing happens while the camera stays in the current cell; work is done only before the
        // first valid reading or when the ID differs.
        if (!IsCurrentIDValid || !newID.Equals(CurrentID))
        {
            if (GalaxyHexGridGeneration.Instance.GridCells.HasCell(newID))
            {
                IgnoredID = null;

                Point2Int oldID = CurrentID;
                CurrentID = newID;
                
                // The old cell is told it is no longer current only when a valid ID was already
                // held; before that, oldID is just CurrentID's starting value.
                if (!newID.Equals(oldID))
                {
                    if (IsCurrentIDValid)
                    {
                        UpdateCell(oldID, false);
                    }
                }
                UpdateCell(CurrentID, true);

                // OnFirstCellIDChanged fires once, for the first valid cell, and OnCellIDChanged
                // then fires for that cell as well.
                if (!IsCurrentIDValid)
                {
                    IsCurrentIDValid = true;
                    OnFirstCellIDChanged.Invoke(oldID, newID);
                }

                
                OnCellIDChanged.Invoke(oldID, newID);

               
                // HashSet.Add returns false for an ID already in the set, so OnEnterNewCell fires
                // only on the first visit since the set was last cleared.
                if (_visitedCells.Add(newID))
                {
                    OnEnterNewCell.Invoke(oldID, newID);
                }
            }
            else
            {
                Debug.LogErrorFormat("CRITICAL -- New ID - {0} - Cell not found!", newID);
                // True when no ID was ignored before, meaning the camera has just left the valid
                // cells. This limits the exit event to one per excursion. If tracking starts
                // outside the grid, CurrentID still holds its starting value when the event fires.
                bool hadIgnored = IgnoredID == null;
                if (newID != IgnoredID)
                {
                    Debug.LogError("Attempting to change to a cell id of non-existent cell ignored \"" + newID + "\"");
                    IgnoredID = newID;
                }
                if (hadIgnored)
                {
                    Debug.LogError("Exit valid cell: " + CurrentID + " -> " + IgnoredID);
                    OnExitedValidCells.Invoke(CurrentID, IgnoredID);
                }
            }
        }
    }

    

    private void UpdateCell(Point2Int id, bool isCurrent)
    {
        GalaxyHexCell cell = GalaxyHexGridGeneration.Instance.GridCells.GetCell(id);
        if (cell)
        {
            cell.UpdateDiscoverState(isCurrent);
        }
    }
    
    public GalaxyHexCell GetCurrentPlayerCell()
    {
        if (!IsCurrentIDValid)
        {
            return null;
        }

        return GalaxyHexGridGeneration.Instance.GridCells.GetCell(CurrentID);
    }

    private HashSet<Point2Int> _visitedCells = new HashSet<Point2Int>();

    //Should track?
    public bool ShouldTrack;
    /// <summary>
    /// Keeps its starting value until a valid cell is entered; IsCurrentIDValid tells callers
    /// whether it can be used.
    /// </summary>
    public Point2Int CurrentID = new Point2Int(int.MinValue, int.MinValue);
    public bool IsCurrentIDValid = false;
    /// <summary>
    /// The last grid ID seen with no cell, or null while the camera is over valid cells.
    /// </summary>
    private Point2Int IgnoredID;

    void Start ()
    {
        ShouldTrack = false;

        GameLogic.Instance.OnStateChanged.AddListener(OnGameStateChanged);

        if (GameLogic.Instance.CurrentState is GameStatePlaying)
        {
            ShouldTrack = true;
            UpdateState();
        }
    }

    private bool _isQuitting;
    void OnApplicationQuit()
    {
        _isQuitting = true;
    }

    void OnDestroy()
    {
        // Unsubscribing is skipped during application quit, so teardown does not reach
        // GameLogic.Instance at that point.
        if (!_isQuitting)
        {
            GameLogic.Instance.OnStateChanged.RemoveListener(OnGameStateChanged);
        }

        _instance = null;
    }

    private void OnGameStateChanged(AbstractMachineState oldState, AbstractMachineState newState)
    {
        if (
            GameStateLoading.CameFromOrIsLoading(oldState)
           && newState is GameStatePlaying
           )
        {
            // Visited cells are forgotten on every switch from loading into playing, so
            // OnEnterNewCell fires again for cells seen earlier.
            _visitedCells.Clear();
            ShouldTrack = true;
            UpdateState();
        }
    }

    void LateUpdate()
    {
        UpdateState();
    }

    private void UpdateState()
    {
        if (!ShouldTrack)
        {
            return;
        }

        Point2Int intCoords = CellUtilities.GetCellIDForPosition(CameraManager.Instance.TranslationTransform.position);

        UpdateCurrentID(intCoords);
    }
}
