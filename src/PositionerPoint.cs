/*
 * Picks spawn positions scattered around a set of anchor transforms and turns them into spawn
 * records for randomly chosen prefabs. GetSpawnObjectData asks GetPositions for candidate points.
 * For each point it picks a prefab and can test a jittered spot against physics colliders and
 * against circles already accepted in the same call. It then gives each surviving point a scale
 * and a Z rotation. The Physics2D trigger setting and ImplicitCircleList are shared state that the
 * method changes during the loop and then restores or clears before returning.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class PositionerPoint : PositionerAbstract, IDrawGizmoControl
{
    /// <summary>
    /// Sets how GetPositions walks Points. RandomPoint draws an index independently for each
    /// position. InOrder continues a round-robin kept in _lastPositionIndex across calls.
    /// </summary>
    public enum PositionerPointType
    {
        RandomPoint,
        InOrder,
    }

    [Header("Custom Positioning For This Positioner")]
    public PositionerPointType PositionerType;
    public Transform[] Points;
    public bool EnsureZSeparation;
    public float RotationOffsetScalar;
    public bool InheritParentRotation;
    public float CastCheckExtraCircleRadius;

    [Header("Gizmo Properties")]
    public bool AlwaysDrawGizmos;

    [Header("Count Parameters")]
    public Vector2Int PositionCountRange = new Vector2Int(5, 5);

    /// <summary>
    /// Bounds for the random offset length around each anchor. The gizmo also draws these bounds as
    /// two rings.
    /// </summary>
    public Vector2 RadiusRange = new Vector2(0f, 5f);

    [Header("Transform Properties")]
    public Vector2 ScaleRange = new Vector2(1f, 1f);

    public Vector2 ZPositionRange = new Vector2(0f, 0f);
    public float MinimumZSeparation = 0.1f;

    public Vector2 RotationRange = new Vector2(0f, 360f);
    public bool RotateTowardsSpawnDirection = true;

    [Header("Cast Check Settings - Extended - TODO: MODULE")]
    public int MaxCastAttempts = 1;

    /// <summary>
    /// Gizmo Properties
    /// </summary>
    public bool DrawGizmosSelected = true;

    public Color GizmoColor = Color.green;

    public override List<PoolSpawnObjectData> GetSpawnObjectData(
        List<GameObject> prefabs)
    {
        // PreCheckList may return null; in that case an empty list is returned rather than null.
        prefabs = PreCheckList(prefabs);
        if (prefabs == null) return new List<PoolSpawnObjectData>();

        Vector3 origin = MyTransform.position;
        float parentRotation = MyTransform.rotation.eulerAngles.z;
        List<Vector3> positions = GetPositions();
        // The global Physics2D trigger setting is saved here and restored after the loop, so the
        // temporary change made for ShouldCheckTriggers does not leak into other physics queries.
        bool normalCastHitTriggers = Physics2D.queriesHitTriggers;
        if (ShouldCheckTriggers)
        {
            Physics2D.queriesHitTriggers = true;
        }

        List<PoolSpawnObjectData> result = new List<PoolSpawnObjectData>();
        for (int i = 0; i < positions.Count; i++)
        {
            bool positionFound = false;
            int castAttempts = 0;
            GameObject prefabForData = prefabs[Random.Range(0, prefabs.Count)];

            // CurrentLayerMask is a shared field that CastForOtherObjects reads, so it must be set
            // for this prefab before any cast below.
            CurrentLayerMask = LayerMask;
            if (UsePrefabLayerMask)
            {
                CurrentLayerMask =
                    Physics2D.GetLayerCollisionMask(prefabForData.layer);
            }

            float radiusUsed = DefaultCastRadius;
            if (ShouldUseCastCheck)
            {
                ObjectPreGenerationData prefabPositionerData =
                    prefabForData.GetComponent<ObjectPreGenerationData>();
                if (prefabPositionerData != null &&
                    prefabPositionerData.UseCastRadius)
                {
                    radiusUsed = prefabPositionerData.CastRadius;
                }
            }

            Vector3 prefabPosition = positions[i];
            float sizeMultiplier = ScaleRange.Random();
            // The cast radius scales by the same factor as the object, e.g. a CastRadius of 0.5
            // with a multiplier of 2 tests a circle of radius 1.
            radiusUsed *= sizeMultiplier;
            Vector3 sizeUsed =
                prefabForData.transform.localScale * sizeMultiplier;
            Vector3 finalPosition = prefabPosition;
            // A do-while always runs once, so one attempt is made even when MaxCastAttempts is
            // zero or less. Each attempt jitters from the original position, not from the previous
            // try.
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
                        // The accepted circle is packed as x, y and radius in z.
                        // ImplicitCircleList holds circles accepted earlier in this call, which
                        // are not in the physics world yet, so objects spawned together do not
                        // overlap each other.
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

            // Positions where no free spot was found are dropped, so the result can hold fewer
            // entries than positions.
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
                    // Vector from the spawn position back to the positioner origin; adding its
                    // angle turns each object to face the origin.
                    Vector3 direction = origin - prefabPosition;
                    finalRotation += direction.ToAngleDegrees();
                }

                Quaternion rotation = Quaternion.Euler(0f, 0f, finalRotation);
                result.Add(new PoolSpawnObjectData(
                    prefabForData, 
                    prefabPosition, 
                    rotation,
                    sizeUsed));
            }
        }

        // Clearing here stops circles from this call from blocking positions in the next call.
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
        // Any negative radius, including the default -1, falls back to DefaultCastRadius.
        if (radiusOverride < 0f)
        {
            radiusOverride = DefaultCastRadius;
        }

        // A non-null hit means some collider on CurrentLayerMask overlaps the circle, so the spot
        // counts as taken.
        Collider2D hitObstacle = Physics2D.OverlapCircle(origin,
            radiusOverride, CurrentLayerMask);

        if (hitObstacle == null)
        {
            return false;
        }
        return true;
    }

    #region Gizmos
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

    private void DrawGizmos()
    {
        if (!CanDrawGizmos())
        {
            return;
        }

        // Each anchor gets its inner and outer radius ring, with the band between them filled.
        if (Points != null)
        {
            for (int i = 0; i < Points.Length; i++)
            {
                GizmoUtilities.DrawCircle(Points[i].position, RadiusRange.x,
                    GizmoColor);
                GizmoUtilities.DrawCircle(Points[i].position, RadiusRange.y,
                    GizmoColor);
                GizmoUtilities.DrawArcFill(Points[i].position, 0f, 360f,
                    GizmoColor, RadiusRange.x, RadiusRange.y);
            }
        }
    }
    #endregion

    public override List<Vector3> GetPositions(int itemCount = -1)
    {
        // We can't pass a count less than or equal to zero, so 
        // we will get out max from our own range variable instead
        if (itemCount <= 0)
        {
            itemCount = PositionCountRange.Random();
        }

        Vector3 origin = MyTransform.position;
        List<Vector3> result = new List<Vector3>();
        // InOrder example: three points and five items use indices 0, 1, 2, 0, 1. The next call
        // resumes at 2, because _lastPositionIndex persists between calls.
        if (PositionerType == PositionerPointType.InOrder)
        {
            for (int i = 1; i <= itemCount; i++)
            {
                _lastPositionIndex++;
                _lastPositionIndex = _lastPositionIndex % Points.Length;

                Vector3 currentTransformPosition =
                    Points[_lastPositionIndex].position;
                // The offset is a point in the unit disc scaled by a length from RadiusRange. It
                // never goes beyond RadiusRange.y from the anchor, but it can land closer than
                // RadiusRange.x.
                currentTransformPosition +=
                    (Vector3)Random.insideUnitCircle *
                    Random.Range(RadiusRange.x, RadiusRange.y);
                result.Add(currentTransformPosition);
            }
        }
        else if (PositionerType == PositionerPointType.RandomPoint)
        {
            for (int i = 1; i <= itemCount; i++)
            {
                // The integer Random.Range excludes its upper bound, so any index of Points can be
                // chosen, and the same anchor can repeat.
                int randomIndex = Random.Range(0, Points.Length);
                Vector3 currentTransformPosition =
                    Points[randomIndex].position;
                currentTransformPosition +=
                    (Vector3)Random.insideUnitCircle *
                    Random.Range(RadiusRange.x, RadiusRange.y);
                result.Add(currentTransformPosition);
            }
        }

        // Z values are adjusted in place from ZPositionRange, with the optional minimum separation
        // between positions.
        PositionerUtilities.PostProcessPositionsZ(this.gameObject,
            ZPositionRange, EnsureZSeparation, MinimumZSeparation, ref result);
        return result;
    }

    public bool CanDrawGizmos()
    {
        return false;
    }

    /// <summary>
    /// Starting at -1 means the increment-before-use in GetPositions makes the first InOrder index
    /// 0.
    /// </summary>
    private int _lastPositionIndex = -1;
}
