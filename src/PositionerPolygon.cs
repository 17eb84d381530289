/*
 * Generates spawn positions inside a polygon and turns them into spawn records for prefabs. The
 * polygon comes either from the first path of a PolygonCollider2D or from a list of transforms.
 * CacheTriangles maps the source points through the chosen transform mode, shifts them by a fixed
 * offset, triangulates them and stores each triangle with its area. Every sampler reads that
 * cache, so it has to be built first, and GetPositions builds it only when nothing is cached yet.
 * GetPositionsPolygon then samples points weighted by triangle area, lays them out on a
 * deterministic lattice, or keeps grid nodes inside the triangles, and applies count, chance and
 * jitter rules. GetSpawnObjectData runs a cast check per position and sets rotation, adding an
 * angle offset shared by the whole polygon.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;
using System;
using Random = UnityEngine.Random;

public class PositionerPolygon : PositionerAbstract, IDrawGizmoControl
{
    [Header("Positioner Polygon Editor")]
    public PolygonPositionFillMode FillMode;
    [Header("Random fill mode variables")]
    public PolygonCountModeType CountMode;
    [Header("Polygon - Currently uses the 1st path")]
    public PolygonCollider2D PolygonCollider;
    /// <summary>
    /// Polygon corner points after CacheTriangles has mapped them through ApplyTransformMode and
    /// the position offset. The grid fill takes its bounds from here, and the gizmos draw it.
    /// </summary>
    private Vector2[] _cachedSourcePositionArray;
    [Header("Cached Triangles - Data")]
    public Triangle[] CachedTriangleArray;
    /// <summary>
    /// Sum of the areas in CachedTriangleArray. It sets Surface-mode counts and is the total weight
    /// in area-weighted sampling.
    /// </summary>
    private float _cachedTriangleAreaSum;
    [Header("Spawn Chance Per Position (nonfixed count only)")]
    public bool ApplySpawnChancePerCellOnCustomObjectCount;
    [Header("Offset after Apply Transform")]
    public float FinalPositionOffsetAngle;
    public float FinalPositionOffsetRadius;
    public float FinalRotationAngleOffset;
    [Header("Final sampling additional random circle offset")]
    public float RandomPositionCircleRadius;
    public bool EnsureZSeparation;
    public float RotationOffsetScalar;
    public bool InheritParentRotation;
    public float CastCheckExtraCircleRadius;
    [Header("Gizmo Draw Flags")]
    public bool GizmosDrawAlways;
    /// <summary>
    /// When set, the gizmo preview in random fill mode samples randomly instead of using the
    /// deterministic lattice.
    /// </summary>
    public bool SamplePositionsRandomForRandomFillMode;
    [Header("Gizmo Colors")]
    public bool AlwaysDrawGizmos;
    /// <summary>
    /// In Range count mode the random fill draws its count from here. In Surface mode the count is
    /// PositionCountPerAreaUnit times the total area.
    /// </summary>
    public Vector2Int PositionCountRange = new Vector2Int(-1, -1);
    public float PositionCountPerAreaUnit = 1f;

    // Grid 
    [Header("Grid fill mode variables")]
    public float GridCellSize = 1f;
    /// <summary>
    /// Upper bound on grid cells across the X extent; wider polygons get a larger cell size.
    /// </summary>
    [Range(1, 50)]
    public int AxisLimitByCellSize = 20;

    [Header("Source Data")]
    public bool UsePolygonCollider = true;
    public List<Transform> PolygonPointTransforms = new List<Transform>();
    [Range(0f, 1f)]
    public float SpawnChancePerCell = 1f;
    public bool ApplySpawnCountPerCellOnCustomObjectCount = true;
    /// <summary>
    /// Number of copies placed on each kept grid node when
    /// ApplySpawnCountPerCellOnCustomObjectCount is set. A value of 1 or less means a single copy
    /// that is tested against the spawn chance.
    /// </summary>
    public int SpawnCountPerCell = 1;

    [Header("Generator Properties")]
    public ApplyTransformModeType ApplyTransformMode =
        ApplyTransformModeType.Position;
    [Header("Angle offset after cast check")]
    public bool AddTransformAngle = true;

    [Header("Transform Properties")]
    public Vector2 ScaleRange = new Vector2(1f, 1f);
    public Vector2 ZPositionRange = new Vector2(0f, 0f);
    public float MinimumZSeparation = 0.1f;
    public Vector2 RotationRange = new Vector2(0f, 360f);
    public Vector2 AdditionalPositionOffsetRange = Vector2.zero;

    [Header("Rotation Properties")]
    public bool RotateTowardsSpawnDirection = true;

    [Header("Cast Check Settings - Extended - TODO: MODULE")]
    public int MaxCastAttempts = 1;

    /// <summary>
    /// When set, every gizmo draw rebuilds the triangle cache, so edits show without calling
    /// CacheTriangles.
    /// </summary>
    public bool GizmosAlwaysRecacheTriangles = true;
    public bool GizmoDrawTriangles = true;
    public bool GizmoDrawRandomPositionCircleRadius = true;
    [Header("Gizmo Size Properties")]
    public float GizmoPlusLength = .5f;
    public float GizmoPlusAngleOffset = 45f;
    public bool DrawGizmosSelected = true;

    public Color GizmoColorSourceTriangles = Color.white;
    public Color GizmoColorZLine = Color.green;
    public Color GizmoColorOfPlus = Color.green;
    public Color GizmoColorDefaultCircle = Color.green;
    public Color GizmoColorRandomCircleOffset = Color.red;
    public Color GizmoColorAdditionalPosition = Color.yellow;

    // We need to apply the origin from a source that uses a transform
    // Not applied for the pure point version, for now.
    private Vector3 ApplyTransformModeOnPoint(Vector3 point)
    {
        // None leaves the point as is, Position only adds the transform's position, and
        // FullTransform applies position, rotation and scale through TransformPoint.
        if (ApplyTransformMode == ApplyTransformModeType.None)
        {
            return point;
        }
        else if (ApplyTransformMode == ApplyTransformModeType.Position)
        {
            return point + MyTransform.position;
        }
        else
        {
            return MyTransform.TransformPoint(point);
        }
    }

    // Applies a rotation rotation only in 2D, does not rotate Z
    private Vector3 GetRotatedVectorXY(Vector3 v, float angle)
    {
        // Standard counter-clockwise 2D rotation with the angle in radians, e.g. (1, 0) rotated by
        // π/2 gives (0, 1); Z passes through unchanged.
        float angleCos = Mathf.Cos(angle);
        float angleSin = Mathf.Sin(angle);
        return new Vector3(
            v.x * angleCos - v.y * angleSin,
            v.x * angleSin + v.y * angleCos,
            v.z);
    }

    /// <summary>
    /// Rebuilds the triangle cache from the current source points; every sampler reads the result,
    /// so it must run again after the polygon, transform or offset changes. The source is re-read
    /// on each call, so caching more than once does not stack the offset.
    /// </summary>
    [ContextMenu("Cache Triangles")]
    public void CacheTriangles()
    {
        if (UsePolygonCollider)
        {
            if (PolygonCollider == null)
            {
                Debug.LogError("Tried to cache but there is no PolygonCollider");
                // An empty array leads to the early exit below, which leaves an empty triangle
                // cache.
                _cachedSourcePositionArray = new Vector2[0];
            }
            else
            {
                // Only path 0 of the collider is triangulated.
                _cachedSourcePositionArray = PolygonCollider.GetPath(0);
            }
        }
        else
        {
            int numPoints = PolygonPointTransforms.Count;
            if (_cachedSourcePositionArray == null)
            {
                _cachedSourcePositionArray = new Vector2[numPoints];
            }
            else if (_cachedSourcePositionArray.Length != numPoints)
            {
                // The array is reused and resized only when the number of transforms changes.
                Array.Resize(ref _cachedSourcePositionArray, numPoints);
            }

            for (int i = 0; i < numPoints; i++)
            {
                // Transform points are world positions, so they are first brought into the space
                // that the transform mode below maps back to world.
                Vector3 worldPoint = PolygonPointTransforms[i].position;
                _cachedSourcePositionArray[i] =
                    ApplyTransformMode == ApplyTransformModeType.None ? worldPoint :
                    ApplyTransformMode == ApplyTransformModeType.Position ?
                        worldPoint - MyTransform.position :
                        MyTransform.InverseTransformPoint(worldPoint);
            }
        }

        // Early exit - no data to cache, don't bother to continue cast check
        if (_cachedSourcePositionArray.Length == 0)
        {
            Debug.LogError("No cached source positions, aborting");
            CachedTriangleArray = new Triangle[0];
            return;
        }

        // Apply vector before triangulation
        float pointRotation = FinalPositionOffsetAngle * Mathf.Deg2Rad +
                              (MyTransform.rotation.eulerAngles.z * Mathf.Deg2Rad);
        // The same offset is added to every point, so the whole polygon shifts without rotating.
        // Example: angle 90, transform Z of 0 and radius 2 move every point by (0, 2).
        Vector3 pointOffsetForEachPosition = new Vector3(Mathf.Cos(pointRotation),
            Mathf.Sin(pointRotation)) * FinalPositionOffsetRadius;

        for (int i = 0; i < _cachedSourcePositionArray.Length; i++)
        {
            _cachedSourcePositionArray[i] = 
                ApplyTransformModeOnPoint(_cachedSourcePositionArray[i]) +
                pointOffsetForEachPosition;
        }

        Triangulator tr = new Triangulator(_cachedSourcePositionArray);

        // Triangulate returns index triples into the source array, so its length divided by 3 is
        // the triangle count.
        int[] indices = tr.Triangulate();
        int numTriangles = indices.Length / 3;

        // We only need to resize, if a rebake is done, the size stays consistent
        if (CachedTriangleArray == null)
        {
            CachedTriangleArray = new Triangle[numTriangles];
        }
        else if (CachedTriangleArray.Length != numTriangles)
        {
            Array.Resize(ref CachedTriangleArray, numTriangles);
        }

        // Store our triangle coords in a convenient list and cache triangle area
        _cachedTriangleAreaSum = 0f;
        for (int i = 0; i < numTriangles; i++)
        {
            int index = i * 3;
            Triangle newTriangle = new Triangle();
            newTriangle.A = _cachedSourcePositionArray[indices[index]];
            newTriangle.B = _cachedSourcePositionArray[indices[index + 1]];
            newTriangle.C = _cachedSourcePositionArray[indices[index + 2]];
            newTriangle.Area = TriangleArea(newTriangle.A, newTriangle.B,
                newTriangle.C);
            _cachedTriangleAreaSum += newTriangle.Area;
            CachedTriangleArray[i] = newTriangle;
        }
    }

    /// <summary>
    /// Shoelace formula for three points, made positive. Example: (0,0), (2,0), (0,2) sum to 4, and
    /// half of that gives an area of 2.
    /// </summary>
    private static float TriangleArea(Vector2 a, Vector2 b, Vector2 c)
    {
        float area = 0f;
        area += a.x * b.y - a.y * b.x;
        area += b.x * c.y - b.y * c.x;
        area += c.x * a.y - c.y * a.x;
        area /= 2;
        return area < 0 ? -area : area;
    }

    /// <summary>
    /// Shoelace area of a closed polygon, with j wrapping back to index 0 after the last point; a
    /// unit square gives 1.
    /// </summary>
    private static float PolygonArea(Vector2[] polygon)
    {
        int i, j;
        float area = 0;

        for (i = 0; i < polygon.Length; i++)
        {
            j = (i + 1) % polygon.Length;

            area += polygon[i].x * polygon[j].y;
            area -= polygon[i].y * polygon[j].x;
        }

        area /= 2f;
        return (area < 0 ? -area : area);
    }

    /// <summary>
    /// PositionerPolygon does not apply count checks, config the PositionerCount 
    /// at the PositionerAbstract level if you actually want the count to apply - 
    /// seriously, its a lot cleaner that way
    /// </summary>
    /// <returns></returns>
    public List<Vector3> GetPositionsPolygon(PolygonPositionFillMode fillMode,
        int finalCount = -1,
        bool forceCacheTriangles = true, 
        bool bypassRandom = false)
    {
        // Passing false relies on the cache already matching the current polygon.
        if (forceCacheTriangles)
        {
            CacheTriangles();
        }

        // We cannot use fixed count (independent from area)
        // if the fill mode is not random or if count is set elsewhere.
        if (fillMode == PolygonPositionFillMode.Random && finalCount <= 0)
        {
            // bypassRandom is the stable preview path used by the gizmos. In Range mode it takes
            // the larger end of PositionCountRange instead of a random draw.
            if (bypassRandom)
            {
                if (CountMode == PolygonCountModeType.Range)
                {
                    finalCount = Mathf.Max(PositionCountRange.x,
                        PositionCountRange.y);
                }
                else
                {
                    // Surface example: a density of 1.5 per unit over an area of 3.2 gives
                    // CeilToInt(4.8), which is 5 positions.
                    finalCount = Mathf.CeilToInt(PositionCountPerAreaUnit *
                                                 _cachedTriangleAreaSum);
                }
            }
            else
            {
                if (CountMode == PolygonCountModeType.Range)
                {
                    finalCount = PositionCountRange.Random();
                }
                else
                {
                    finalCount = Mathf.CeilToInt(PositionCountPerAreaUnit *
                                                 _cachedTriangleAreaSum);
                }
            }
        }

        List<Vector3> result = null;
        if (fillMode == PolygonPositionFillMode.Random)
        {
            // With bypassRandom set and SamplePositionsRandomForRandomFillMode off, a
            // deterministic lattice replaces random sampling.
            if (bypassRandom && !SamplePositionsRandomForRandomFillMode)
            {
                result = GetPositionsPolygonUniform(finalCount);
            }
            else
            {
                result = GetPositionsPolygonRandom(finalCount);
            }
        }
        else
        {
            result = new List<Vector3>();
            // Bounds start inverted at MaxValue and MinValue, so the first point sets both ends.
            Vector2 xBounds = new Vector2(float.MaxValue, float.MinValue);
            Vector2 yBounds = new Vector2(float.MaxValue, float.MinValue);

            for (int i = 0; i < _cachedSourcePositionArray.Length; i++)
            {
                Vector2 point = _cachedSourcePositionArray[i];
                if (point.x < xBounds.x)
                {
                    xBounds.x = point.x;
                }
                if (point.x > xBounds.y)
                {
                    xBounds.y = point.x;
                }

                if (point.y < yBounds.x)
                {
                    yBounds.x = point.y;
                }
                if (point.y > yBounds.y)
                {
                    yBounds.y = point.y;
                }
            }

            float finalCellSize = GridCellSize;
            int xEstimate = Mathf.FloorToInt((xBounds.y - xBounds.x) / 
                finalCellSize);
            // Only the X extent is capped. Example: a width of 30 with cell size 1 and a limit of
            // 20 gives 30 cells, so the cell size becomes 30 / 20 = 1.5.
            if (xEstimate > AxisLimitByCellSize)
            {
                finalCellSize = (xBounds.y - xBounds.x) / AxisLimitByCellSize;
            }

            // Indices come from floor-divided coordinates, so grid nodes sit on multiples of the
            // cell size rather than starting at the corner of the bounds.
            int minXIndex = Mathf.FloorToInt(xBounds.x / finalCellSize);
            int maxXIndex = Mathf.FloorToInt(xBounds.y / finalCellSize);
            int minYIndex = Mathf.FloorToInt(yBounds.x / finalCellSize);
            int maxYIndex = Mathf.FloorToInt(yBounds.y / finalCellSize);

            for (int xCellIndex = minXIndex; xCellIndex <= maxXIndex; xCellIndex++)
            {
                for (int yCellIndex = minYIndex; yCellIndex <= maxYIndex;
                    yCellIndex++)
                {
                    Vector3 newPosition = 
                        new Vector3(xCellIndex * finalCellSize,
                        yCellIndex * finalCellSize, 0f);

                    // A node is kept if Contains accepts it for any triangle. The break adds each
                    // node at most once.
                    for (int i = 0; i < CachedTriangleArray.Length;
                        i++)
                    {
                        var triangle = CachedTriangleArray[i];
                        if (triangle.Contains(newPosition))
                        {
                            result.Add(newPosition);
                            break;
                        }
                    }
                }
            }

            // A fixed count only trims: random nodes are removed until the count fits, and a grid
            // with fewer nodes than the count is returned as is.
            if (finalCount > 0)
            {
                // We discard positions that are not the lucky ones,
                // In case the GridCellSize is too small for default ranges
                while (result.Count > finalCount)
                {
                    result.RemoveAt(Random.Range(0, result.Count));
                }
            }
            else
            {
                // We should apply spawn count and spawn chance - if not equal default = 1
                if (bypassRandom)
                {
                    // The preview returns the raw grid, skipping per-cell chance, copies and the
                    // jitter below.
                    return result;
                }

                int spawnCount = ApplySpawnCountPerCellOnCustomObjectCount ?
                    SpawnCountPerCell : 1;
                if (spawnCount <= 1)
                {
                    // Iterating backwards lets RemoveAt run without skipping the next entry.
                    // Random.value never exceeds 1, so a chance of 1 keeps every node.
                    for (int i = result.Count - 1; i >= 0; i--)
                    {
                        if (Random.value > SpawnChancePerCell)
                        {
                            result.RemoveAt(i);
                        }
                    }
                }
                else
                {
                    // Each node is copied spawnCount times at the same spot, e.g. four nodes with
                    // a count of 3 give up to twelve positions. The copies are chance-tested only
                    // when ApplySpawnChancePerCellOnCustomObjectCount is set and the chance is
                    // below 1.
                    int resultCount = result.Count;
                    List<Vector3> cachedResult = new List<Vector3>();
                    for (int i = 0; i < resultCount; i++)
                    {
                        for (int j = 0; j < spawnCount; j++)
                        {
                            if (ApplySpawnChancePerCellOnCustomObjectCount &&
                                SpawnChancePerCell < 1f && 
                                Random.value > SpawnChancePerCell)
                            {
                                continue;
                            }

                            cachedResult.Add(result[i]);
                        }
                    }
                    result = cachedResult;
                }
            }
        }

        // Bypass because We don't want to send the first source position again
        if (!bypassRandom && RandomPositionCircleRadius > 0f)
        {
            // The additional offset is applied only inside this block, so it has no effect unless
            // RandomPositionCircleRadius is positive.
            bool applyAdditativeOffset = AdditionalPositionOffsetRange != Vector2.zero;
            for (int i = 0; i < result.Count; i++)
            {
                Vector3 currentPosition = result[i];
                currentPosition += RandomPositionCircleRadius.InsideUnitCircle2D();
                if (applyAdditativeOffset)
                {
                    currentPosition += (Vector3)
                        (Random.insideUnitCircle *
                        AdditionalPositionOffsetRange.Random());
                }
                result[i] = currentPosition;
            }
        }

        return result;
    }

    // https://stackoverflow.com/questions/1407191/random-point-inside-triangle-in-3d
    // http://gis.stackexchange.com/questions/224170/pick-a-random-triangle-of-polygon-and-select-random-point
    // https://www.e-education.psu.edu/geog497i/node/275
    // http://orion.lcg.ufrj.br/Dr.Dobbs/books/gdpen/ch19/geometric.html
    // https://codereview.stackexchange.com/questions/61059/find-random-point-in-triangle-without-calculating-barycentric-coordinates
    // https://answers.unity.com/questions/1244308/selecting-a-random-point-inside-a-triangle-algorit.html


    /// <summary>
    /// Takes in account triangleArea for density
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    public List<Vector3> GetPositionsPolygonRandom(int count)
    {
        List<Vector3> result = new List<Vector3>();
        for (int i = 0; i < count; i++)
        {
            // Area-weighted roulette. Example: with areas 1 and 3 and a draw of 2.5, subtracting
            // gives 1.5 and then -1.5, so triangle 1 is chosen.
            float randomFloat = Random.value * _cachedTriangleAreaSum;
            // Defaulting to the last triangle covers float rounding that leaves randomFloat just
            // above zero after every subtraction.
            int chosenTriangleIndex = CachedTriangleArray.Length - 1;

            for (int t = 0; t < CachedTriangleArray.Length; t++)
            {
                var triangle = CachedTriangleArray[t];
                randomFloat -= triangle.Area;
                if (randomFloat <= 0)
                {
                    chosenTriangleIndex = t;
                    break;
                }
            }

            result.Add(CachedTriangleArray[chosenTriangleIndex].GetRandomPoint());
        }

        return result;
    }

    public List<Vector3> GetPositionsPolygonUniform(int count)
    {
        List<Vector3> result = new List<Vector3>();
        int j = 0;
        for (int i = 0; i < CachedTriangleArray.Length; i++)
        {
            Triangle triangle = CachedTriangleArray[i];
            // Each triangle gets points in proportion to its share of the area, rounded up, so the
            // sum can exceed count. The shared j counter stops adding at count, and every later
            // triangle's loop then stops at its first step.
            int triangleNumberOfPoints = Mathf.CeilToInt(triangle.Area * count /
                _cachedTriangleAreaSum);
            int squareNumberOfPoints = Mathf.CeilToInt(
                Mathf.Sqrt(triangleNumberOfPoints));
            for (int k = 0; k < triangleNumberOfPoints; k++)
            {
                j++;
                if (j >= count)
                {
                    break;
                }

                // k is placed on a square lattice with side squareNumberOfPoints in the unit
                // square. Example: 5 points give a side of 3, and k = 4 maps to (1/3, 1/3).
                // GetUniformPoint then folds the lattice point into the triangle.
                float pointX = (float)(k / squareNumberOfPoints) / 
                    (float)squareNumberOfPoints;
                float pointY = (float)(k % squareNumberOfPoints) / 
                    (float)squareNumberOfPoints;
                result.Add(triangle.GetUniformPoint(pointX, pointY));
            }
        }

        return result;
    }

    #region Gizmo Methods
    private void DrawGizmos()
    {
        if (!CanDrawGizmos())
        {
            return;
        }

        // This is a dev / editor convenience, so we don't have to click the button if we want to tune positions
        if (_cachedSourcePositionArray == null || GizmosAlwaysRecacheTriangles)
        {
            CacheTriangles();
        }

        if (CachedTriangleArray.Length == 0)
        {
            return;
        }

        if (GizmoDrawRandomPositionCircleRadius)
        {
            // The source outline is expanded by RandomPositionCircleRadius and drawn as a closed
            // loop, with the modulo joining the last point to the first, to show how far jitter
            // can push positions.
            Vector2[] expandedPointsArray =
                _cachedSourcePositionArray.GetExpandedPointsLoop(
                    RandomPositionCircleRadius);

            Gizmos.color = GizmoColorRandomCircleOffset;
            for (int i = 0; i < expandedPointsArray.Length; i++)
            {
                Gizmos.DrawLine(expandedPointsArray[i],
                    expandedPointsArray[(i + 1) % expandedPointsArray.Length]);
            }

            for (int i = 0; i < _cachedSourcePositionArray.Length; i++)
            {
                GizmoUtilities.DrawCircle(_cachedSourcePositionArray[i],
                    RandomPositionCircleRadius,
                    GizmoColorRandomCircleOffset);
            }
        }

        if (GizmoDrawTriangles)
        {
            Gizmos.color = GizmoColorSourceTriangles;
            for (int i = 0; i < CachedTriangleArray.Length; i++)
            {
                var triangle = CachedTriangleArray[i];
                Gizmos.DrawLine(triangle.A, triangle.B);
                Gizmos.DrawLine(triangle.B, triangle.C);
                Gizmos.DrawLine(triangle.C, triangle.A);
            }
        }

        // Caching is off here because the cache was already refreshed above. bypassRandom is on,
        // so the count and layout skip random draws where the settings allow.
        List<Vector3> positions = GetPositionsPolygon(FillMode, -1,
            false, true);
        float angle = (FinalRotationAngleOffset +
            (AddTransformAngle ? MyTransform.rotation.eulerAngles.z : 0f)) *
            Mathf.Deg2Rad;
        angle += GizmoPlusAngleOffset;
        for (int i = 0; i < positions.Count; i++)
        {
            GizmoUtilities.DrawPlus(positions[i], GizmoPlusLength, GizmoColorOfPlus, angle);
            GizmoUtilities.DrawCircle(positions[i], GizmoPlusLength, GizmoColorDefaultCircle);
        }

        if (AdditionalPositionOffsetRange != Vector2.zero)
        {
            GizmoUtilities.DrawCircle(transform.position, AdditionalPositionOffsetRange.x,
                GizmoColorAdditionalPosition);
            GizmoUtilities.DrawCircle(transform.position, AdditionalPositionOffsetRange.y,
                GizmoColorAdditionalPosition);
        }

        // A line along Z shows the range that ZPositionRange can assign.
        if (ZPositionRange != Vector2.zero)
        {
            Gizmos.color = GizmoColorZLine;
            Gizmos.DrawLine(transform.position +
                            (Vector3.forward * ZPositionRange.x),
                transform.position +
                (Vector3.forward * ZPositionRange.y));
        }
    }

    public bool CanDrawGizmos()
    {
        return false;
    }

    void OnDrawGizmos()
    {
        if (AlwaysDrawGizmos)
        {
            DrawGizmos();
        }
    }

    void OnDrawGizmosSelected()
    {
        if (DrawGizmosSelected)
        {
            DrawGizmos();
        }
    }
    #endregion


    public override List<PoolSpawnObjectData> GetSpawnObjectData(
        List<GameObject> prefabs)
    {
        prefabs = PreCheckList(prefabs);
        if (prefabs == null) return new List<PoolSpawnObjectData>();

        Vector3 origin = MyTransform.position;
        float parentRotation = MyTransform.rotation.eulerAngles.z;
        List<Vector3> positions = GetPositions();
        bool normalCastHitTriggers = Physics2D.queriesHitTriggers;
        if (ShouldCheckTriggers)
        {
            Physics2D.queriesHitTriggers = true;
        }

        List<PoolSpawnObjectData> result = new List<PoolSpawnObjectData>();
        // Computed once per call and added to every rotation in degrees. Example:
        // FinalRotationAngleOffset 30, with AddTransformAngle on and a transform Z of 90, adds 120
        // degrees.
        float pointRotation = (FinalRotationAngleOffset +
            (AddTransformAngle ? MyTransform.rotation.eulerAngles.z : 0f)) *
            Mathf.Deg2Rad;
        for (int i = 0; i < positions.Count; i++)
        {
            bool positionFound = false;
            int castAttempts = 0;
            GameObject prefabForData = prefabs[Random.Range(0, prefabs.Count)];

            // CurrentLayerMask is shared state read by CastForOtherObjects, so it is set per
            // prefab before casting.
            CurrentLayerMask = LayerMask;
            if (UsePrefabLayerMask)
            {
                CurrentLayerMask =
                    Physics2D.GetLayerCollisionMask(prefabForData.layer);
            }

            float radiusUsed = DefaultCastRadius;
            if (ShouldUseCastCheck)
            {
                ObjectPreGenerationData prefabPositionerData = prefabForData
                    .GetComponent<ObjectPreGenerationData>();
                if (prefabPositionerData != null &&
                    prefabPositionerData.UseCastRadius)
                {
                    radiusUsed = prefabPositionerData.CastRadius;
                }
            }

            Vector3 prefabPosition = positions[i];
            float sizeMultiplier = ScaleRange.Random();
            // The cast radius scales with the object, so a doubled scale tests a circle twice as
            // wide.
            radiusUsed *= sizeMultiplier;
            Vector3 sizeUsed =
                prefabForData.transform.localScale * sizeMultiplier;
            Vector3 finalPosition = prefabPosition;
            // Runs at least once; each retry jitters around the original position by up to
            // CastCheckExtraCircleRadius.
            do
            {
                if (ShouldUseCastCheck)
                {
                    finalPosition = prefabPosition +
                        CastCheckExtraCircleRadius.InsideUnitCircle2D();
                    positionFound = !this.CastForOtherObjects(finalPosition,
                        radiusUsed);
                    if (positionFound)
                    {
                        // x and y hold the centre and z the radius. Accepted circles block later
                        // objects from this same call, since those objects are not in the physics
                        // world yet.
                        Vector3 castCircle = new Vector3(finalPosition.x,
                            finalPosition.y, radiusUsed);
                        positionFound = positionFound &&
                            !ImplicitCircleList
                            .CircleCastImplicit2D(castCircle);
                        if (positionFound)
                        {
                            ImplicitCircleList.Add(castCircle);
                        }
                    }
                }
                else
                {
                    positionFound = true;
                }
                castAttempts++;
            } while (castAttempts < MaxCastAttempts && !positionFound);

            // Spots that are still blocked after all attempts are dropped, so the result can be
            // shorter than positions.
            if (positionFound)
            {
                prefabPosition = finalPosition;
                float finalRotation = RotationRange.Random() + 
                    RotationOffsetScalar;
                if (InheritParentRotation)
                {
                    finalRotation += parentRotation;
                }

                if (RotateTowardsSpawnDirection)
                {
                    Vector3 direction = origin - prefabPosition;
                    finalRotation += direction.ToAngleDegrees();
                }

                Quaternion rotation = Quaternion.Euler(0f, 0f, 
                    pointRotation * Mathf.Rad2Deg + finalRotation);
                result.Add(new PoolSpawnObjectData(prefabForData, 
                    prefabPosition, rotation, sizeUsed));
            }
        }

        // Clearing the circles and restoring the trigger setting keeps this call's state out of
        // the next call and out of other physics queries.
        ImplicitCircleList.Clear();
        if (ShouldCheckTriggers)
        {
            Physics2D.queriesHitTriggers = normalCastHitTriggers;
        }
        return result;
    }

    public bool CastForOtherObjects(Vector2 origin,
        float radiusOverride = -1f)
    {
        // A negative radius, including the default, falls back to DefaultCastRadius. A true result
        // means a collider on CurrentLayerMask overlaps the circle.
        if (radiusOverride < 0f)
        {
            radiusOverride = DefaultCastRadius;
        }
        Collider2D intersectionObject = Physics2D.OverlapCircle(origin,
            radiusOverride, CurrentLayerMask);

        if (intersectionObject == null)
        {
            return false;
        }
        return true;
    }

    public override List<Vector3> GetPositions(int itemCount = -1)
    {
        PolygonPositionFillMode fillModeToUse = FillMode;
        // A positive requested count forces random fill, because the grid can only trim its nodes
        // and never grow to a larger count.
        if (itemCount > 0)
        {
            fillModeToUse = PolygonPositionFillMode.Random;
        }

        // Triangles are cached only when no source array exists yet, so later polygon edits need
        // an explicit CacheTriangles call before they show up here.
        List<Vector3> result = this.GetPositionsPolygon(fillModeToUse, itemCount,
            _cachedSourcePositionArray == null, false);
        PositionerUtilities.PostProcessPositionsZ(this.gameObject,
            ZPositionRange, EnsureZSeparation, MinimumZSeparation, ref result);
        return result;
    }

    /// <summary>
    /// Serializable so the cached triangles are stored and shown with the component.
    /// </summary>
    [Serializable]
    public class Triangle
    {
        public Vector3 A;
        public Vector3 B;
        public Vector3 C;
        public float Area;

        public Vector3 GetRandomPoint()
        {
            float t1 = Random.value;
            float t2 = Random.value;

            return GetUniformPoint(t1, t2);
        }

        public Vector3 GetUniformPoint(float t1, float t2)
        {
            // Points beyond the B–C edge in parameter space are mirrored back, e.g. (0.7, 0.6)
            // becomes (0.3, 0.4). This keeps random samples uniform over the triangle's area.
            if (t1 + t2 > 1f)
            {
                t1 = 1f - t1;
                t2 = 1f - t2;
            }

            return A + (B - A) * t1 + (C - A) * t2;
        }

        // https://codereview.stackexchange.com/questions/61059/find-random-point-in-triangle-without-calculating-barycentric-coordinates
        public Vector3 GetBarycentricPoint(float x, float y)
        {
            // Lerps from A toward B by x, then lerps that result toward C by y, so a y of 1 always
            // yields C.
            return Vector3.Lerp(Vector3.Lerp(A, B, x), C, y);
        }

        public bool Contains(Vector2 p)
        {
            // If Triangulator outputs counter-clockwise triangles
            // (like in the example), remove both occurrences of '-'.
            float s = 1 / 2f *
                (-B.y * C.x + A.y * (-B.x + C.x) + A.x * (B.y - C.y) +
                 B.x * C.y);

            // s is the signed triangle area; multiplying by its sign makes the test work for
            // either winding order.
            int signOfArea = s < 0 ? -1 : 1;

            // sign_a and sign_b are barycentric weights scaled by twice the area. The point is
            // inside when both are positive and their sum is below 2 * |s|, so points exactly on
            // an edge are excluded. Only x and y are compared.
            float sign_a = (A.y * C.x - A.x * C.y + (C.y - A.y) * p.x +
                            (A.x - C.x) * p.y) * signOfArea;
            float sign_b =
                (A.x * B.y - A.y * B.x + (A.y - B.y) * p.x + (B.x - A.x) * p.y) *
                signOfArea;

            return sign_a > 0 && sign_b > 0 &&
                   sign_a + sign_b < 2 * s * signOfArea;
        }
    }

    /// <summary>
    /// Space in which cached points are read before ApplyTransformModeOnPoint maps them to world
    /// positions.
    /// </summary>
    public enum ApplyTransformModeType
    {
        None,
        Position,
        FullTransform,
    }

    /// <summary>
    /// Range draws the random-fill count from PositionCountRange; Surface derives it from
    /// PositionCountPerAreaUnit times the total triangle area.
    /// </summary>
    public enum PolygonCountModeType
    {
        Range,
        Surface,
    }

    /// <summary>
    /// Random samples points inside the triangles; GridCellSize keeps the grid nodes that fall
    /// inside them.
    /// </summary>
    public enum PolygonPositionFillMode
    {
        Random,
        GridCellSize,
    }
}
