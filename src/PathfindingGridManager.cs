/*
 * Singleton around the AstarPath component that owns a 2D grid graph and keeps its obstacle data
 * current. Instance finds an existing manager or creates one from a Resources prefab. OnEnable
 * registers it, and Setup caches AstarPath and the path modifiers in static fields and may start
 * the update coroutine. That coroutine waits until GenerateGrid marks the grid scanned, then keeps
 * sweeping chunks of a rectangle around the camera. MoveCenter moves or resizes the graph and
 * rescans it. CalculateABPath falls back to a straight two-point path when the grid is not usable
 * or the line is clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;


[RequireComponent(typeof(AstarPath))]
public class PathfindingGridManager : MonoBehaviour {
    public const string PREFAB_RESOURCE_PATH = "A_";

    public static PathfindingGridManager RawInstance { get; protected set; }
    public static PathfindingGridManager Instance {
        get {
            if (RawInstance == null) {
                RawInstance = FindObjectOfType<PathfindingGridManager>();
            }
            if (RawInstance == null) {
                // With no manager in the scene, one is made from the prefab at
                // PREFAB_RESOURCE_PATH, which must carry this component.
                RawInstance = (Instantiate(Resources.Load(PREFAB_RESOURCE_PATH)) as GameObject).GetComponent<PathfindingGridManager>();
            }
            return RawInstance;
        }
    }
    /// <summary>
    /// Null until Setup has cached an AstarPath holding graph data; the static helpers check this
    /// to skip work.
    /// </summary>
    private static GridGraph _gridGraph {
        get {
            if (_apath == null) {
                return null;
            }

            if (_apath.astarData == null) {
                return null;
            }

            return _apath.astarData.gridGraph;
        }
    }
    /// <summary>
    /// Static state used by the static helpers; it is set in Setup, so static calls made before
    /// Setup see null.
    /// </summary>
    private static AstarPath _apath;
    private static LayerMask _gridCheckMask;

    private bool _isSetup;
    private static MonoModifier[] _modifiers;
    private static Coroutine _updateCoroutine;
    /// <summary>
    /// Added to the camera frustum size to get the rectangle that the update coroutine sweeps.
    /// </summary>
    public Vector2 RecalculationBuffer;
    // A timeout of half a second to make sure a numspace update doesnt take too long
    // This can happen if we have very large grid
    private const float UPDATE_TIMEOUT = 0.5f;
    /// <summary>
    /// The swept rectangle is split into UPDATE_CHUNK_ROWS by UPDATE_CHUNK_COLUMNS chunks, each
    /// updated in its own step.
    /// </summary>
    private const int UPDATE_CHUNK_ROWS = 4;
    private const int UPDATE_CHUNK_COLUMNS = 4;
    // Number of loops per frame when generating the grid inside an IEnumerator
    private const int GRID_LOOPS_PER_FRAME = 20;
    private bool _isScanned;
    public bool _startScanningImmidiatley = true;

    /// <summary>
    /// A second manager enabling while another is registered destroys its own GameObject, so one
    /// instance remains.
    /// </summary>
    private void OnEnable() {
        if (RawInstance == null || RawInstance == this) {
            RawInstance = this;
            Setup();
        }
        else {
            Destroy(gameObject);
        }
    }
    private void Start() {
    }
    /// <summary>
    /// Clearing both flags lets the next OnEnable run Setup again and makes path requests treat the
    /// grid as unscanned until a new scan finishes.
    /// </summary>
    private void OnDisable() {
        _isSetup = false;
        _isScanned = false;
    }

    /// <summary>
    /// Works through Instance, which may itself create the manager, and runs its body only once per
    /// enable.
    /// </summary>
    public static void Setup() {
        if (Instance._isSetup) {
            return;
        }
        Instance._isSetup = true;
        _apath = Instance.GetComponent<AstarPath>();
        _modifiers = Instance.GetComponents<MonoModifier>();

        if (Instance._startScanningImmidiatley) {
            Instance.StartScanning();
        }
    }
    /// <summary>
    /// width and height are world units, and zero keeps the current node count. Example: width 50
    /// with nodeSize 0.5 gives 100 nodes.
    /// </summary>
    public static void MoveCenter(Vector2 center, Action onDoneCallback = null, Action<float> onProgressCallback = null, float width = 0, float height = 0) {
        if (_gridGraph == null || _apath == null) {
            Debug.LogWarningFormat("Move center failed on grid because gridgraph or apath don't exist! Gridgraph = {0}, apath = {1}", _gridGraph, _apath);
            return;
        }

        // Marking the grid unscanned first makes CalculateABPath return straight paths until the
        // rescan completes.
        Instance._isScanned = false;
        // A running sweep is stopped and a new one started at once; the new one waits in its first
        // loop until the rescan sets _isScanned.
        if (_updateCoroutine != null) {
            Instance.StopCoroutine(_updateCoroutine);
            Instance.StartScanning();
        }

        _gridGraph.center = center;
        Vector2Int size = new Vector2Int(_gridGraph.Width, _gridGraph.Depth);
        if (width != 0) {
            size.x = Mathf.CeilToInt(width / _gridGraph.nodeSize);
        }
        if (height != 0) {
            size.y = Mathf.CeilToInt(height / _gridGraph.nodeSize);
        }
        _gridGraph.Width = size.x;
        _gridGraph.Depth = size.y;
        // The graph's world size is rebuilt from the new node counts before scanning.
        _gridGraph.UpdateSizeFromWidthDepth();
        Instance.StartCoroutine(GenerateGrid(
            onDoneCallback:     onDoneCallback,
            onProgressCallback: onProgressCallback
            ));
    }
    public void StartScanning() {
        _updateCoroutine = StartCoroutine(GridUpdateCoroutine());
    }

    private void OnDrawGizmosSelected() {
        GizmoUtilities.DrawRect(GetBufferRect().min, GetBufferRect().max, Color.magenta);
    }

    private Rect GetBufferRect() {
        Rect result = CameraManager.Instance.Frustrum;
        result.size += RecalculationBuffer;
        result.center = CameraManager.Instance.TranslationTransform.position;
        return result;
    }

    /// <summary>
    /// Generates the grid.
    /// 
    /// Modified from AstarPath.cs code. Changes:
    ///  - Added a callback
    ///  - Sets an "_isScanned" flag when done
    /// </summary>
    /// <returns>The grid, iterator.</returns>
    public static IEnumerator GenerateGrid(Action onDoneCallback = null, Action<float> onProgressCallback = null) {
        // ScanLoop is stepped by hand, yielding after every GRID_LOOPS_PER_FRAME progress steps so
        // a large scan spans frames. Example: 50 steps yield after steps 20 and 40 and finish in
        // the third frame.
        int loops = 0;
        foreach (Pathfinding.Progress prog in _apath.ScanLoop()) {
            if (onProgressCallback != null) {
                onProgressCallback(prog.progress);
            }

            loops++;
            if (loops >= GRID_LOOPS_PER_FRAME) {
                loops = 0;
                yield return null;
            }
        }

        // This flag releases GridUpdateCoroutine and lets CalculateABPath run real searches.
        Instance._isScanned = true;

        if (onDoneCallback != null) {
            onDoneCallback();
        }

        Recalculate2D(new Bounds(Vector3.one * 150, Vector3.one * 20));
    }

    /// <summary>
    /// Updates the obstacle grid using a coroutine
    /// </summary>
    private IEnumerator GridUpdateCoroutine() {
        // Sweeping starts only after the first scan has finished.
        while (!_isScanned) {
            yield return null;
        }

        Debug.Log("Start Scanning!");

        Rect rectangle = GetBufferRect();

        // Half the size of one chunk. Example: a 40 by 20 rectangle gives 10 by 5 chunks and a
        // half size of 5 by 2.5.
        Vector2 chunkHalfSize = rectangle.size;
        chunkHalfSize.x /= UPDATE_CHUNK_ROWS;
        chunkHalfSize.y /= UPDATE_CHUNK_COLUMNS;
        chunkHalfSize /= 2;

        Bounds updateBounds = new Bounds(rectangle.center, chunkHalfSize * 2);
        while (true) {
            // The rectangle is read again for each sweep so the updated region follows the camera,
            // while the chunk size stays fixed from the first rectangle.
            rectangle = GetBufferRect();
            for (int x = 0; x < UPDATE_CHUNK_ROWS; x++) {
                for (int y = 0; y < UPDATE_CHUNK_COLUMNS; y++) {
                    // A chunk's center is the rectangle's min plus half a chunk plus the index
                    // times a full chunk. In the example, chunk (0,0) is centered at min + (5,
                    // 2.5) and chunk (1,0) at min + (15, 2.5).
                    updateBounds.center = rectangle.min + chunkHalfSize + Vector2.Scale(chunkHalfSize * 2, new Vector2(x, y));
                    Recalculate2D(updateBounds);

                    // Each chunk waits a quarter second, so one sweep of 16 chunks takes at least
                    // four seconds plus a frame per row.
                    yield return new WaitForSeconds(UPDATE_TIMEOUT / 2);
                }
                yield return null;
            }
            // Queued graph updates are flushed once per full sweep.
            _apath.FlushGraphUpdates();
        }
    }
    public static void Recalculate2D(Bounds bounds) {
        if (_gridGraph == null) {
            return;
        }

        // Adds 1000 to the z size, so a flat 2D bounds covers nodes and colliders within 500 units
        // of its z on either side.
        bounds.Expand(Vector3.forward * 1000);
        _apath.UpdateGraphs(bounds);
    }
    /// <summary>
    /// Updates a single node, indexed row by row as y times width plus x. Example: width 100, x 3,
    /// y 2 gives node 203. The grid must exist.
    /// </summary>
    public static void Recalculate2D(Pathfinding.Int2 position) {
        _gridGraph.UpdateNodePositionCollision(_gridGraph.nodes[position.y * _gridGraph.width + position.x], position.x, position.y, true);
    }

    // Applies modifiers on the pathfinding result
    public static void Modify(Path path) {
        if (path.path == null) {
            Debug.LogWarning("Modify path called on a null path? Rejecting modification!");
            return;
        }

        // Every MonoModifier collected in Setup is applied, in array order.
        for (int i = 0; i < _modifiers.Length; i++) {
            _modifiers[i].Apply(path);
        }
    }

    /// <summary>
    /// Returns true if the path between two points is unobstructed  
    /// </summary>
    public bool SeesPoint(Vector2 a, Vector2 b, float radius = 1) {
        // The collision mask is refreshed from the grid's settings when graph data exists;
        // otherwise the last cached mask is used.
        if (_apath.astarData != null) {
            _gridCheckMask = _gridGraph.collision.mask;
        }
        // A circle of the given radius is swept from a to b, and any hit on the mask counts as
        // blocked.
        return Physics2D.CircleCast(a, radius, b - a, (b - a).magnitude, _gridCheckMask).collider == null;
    }

    /// <summary>
    /// Calculates the path between point a and point b. If the path is unobstructed
    /// it will NOT calculate the path. If you DO NOT want the unobstructed check 
    /// call Raw instance directly.
    /// </summary>
    public static bool CalculateABPath(Vector2 a, Vector2 b, OnPathDelegate callback) {
        // With no manager registered, the callback still gets null, so callers are not left
        // waiting.
        if (RawInstance == null) {
            callback.Invoke(null);
            return false;
        }

        // Both an unusable grid and a clear line lead to the straight path; SeesPoint is tried
        // only when the grid is usable, and the error is logged only when it is not.
        bool shouldNotCalculatePath = _apath.astarData == null || !Instance._isScanned;

        if (!shouldNotCalculatePath) {
            shouldNotCalculatePath = shouldNotCalculatePath || Instance.SeesPoint(a, b);
        }
        else {
            Debug.LogError(string.Format("Pathfinding error, pathfinder unavailable! IsScanned = {0}", Instance._isScanned));
        }

        if (shouldNotCalculatePath) {
            return GetStraightPath(a, b, callback);
        }
        else {
            Path path = ABPath.Construct(a, b, callback);
            // Returns true only here, where the callback runs later when the search finishes.
            AstarPath.StartPath(path);

            return true;
        }
    }

    /// <summary>
    /// Builds a path holding just a and b, invokes the callback straight away, and returns false to
    /// say no search ran.
    /// </summary>
    public static bool GetStraightPath(Vector2 a, Vector2 b, OnPathDelegate callback) {
        ABPath path = ABPath.Construct(a, b);

        path.vectorPath.Add(a);
        path.vectorPath.Add(b);

        callback.Invoke(path);

        return false;
    }
}
