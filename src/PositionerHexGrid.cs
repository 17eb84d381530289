using System.Collections.Generic;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class PositionerHexGrid : PositionerAbstract, IDrawGizmoControl
{
    [Header("Count Parameters (enter <0 for grid-adjusted cell count)")]
    public Vector2Int PositionCountRange = new Vector2Int(-1, -1);
    [Header("Generator Properties")]
    public GridMode UseGridMode;
    public bool ApplySpawnChancePerCellOnCustomObjectCount = true;
    [Range(0, 1)]
    public float SpawnChancePerCell = 1f;
    public bool ApplySpawnCountPerCellOnCustomObjectCount = true;
    public int SpawnCountPerCell = 1;
    public float FinalPositionOffsetAngle;
    public float FinalPositionOffsetRadius;
    public float FinalRotationAngleOffset;
    public int CircleUnitsCount = 3;
    public float TriangleSideLength = 1;
    public int StartingRingCount = 1;
    public int EndingRingCount = 3;
    public CenterPositionType UseCenterPositionType;
    public bool AddTransformPosition = true;
    public bool AddTransformAngle = true;
    public float RandomPositionCircleRadius = 0;
    public bool ScalePositionRadiusWithCellSize;
    [Header("Transform Properties")]
    public Vector2 ScaleRange = new Vector2(1, 1);
    public Vector2 ZPositionRange = new Vector2(0, 0);
    public bool EnsureZSeparation;
    public float MinimumZSeparation = 0.1f;
    public Vector2 RotationRange = new Vector2(0, 360);
    public float RotationOffsetScalar = 0;
    public bool InheritParentRotation = false;
    public Vector2 AdditionalPositionOffsetRange = Vector2.zero;
    [Header("Rotation Properties")]
    public bool RotateTowardsSpawnDirection = true;
    public float CastCheckExtraCircleRadius = 0;
    [Header("Cast Check Settings - Extended - TODO: MODULE")]
    public int MaxCastAttempts = 1;

    #region Gizmos
    [Header("Gizmo Properties")]
    public bool GizmosDrawAlways = false;
    public bool DrawGizmosSelected = true;
    public float GizmoPlusLength = .5f;
    public float GizmoPlusAngleOffset = 45f;
    public Color GizmoColor = Color.green;
    public Color GizmoColorDefaultCircle = Color.green;
    public Color GizmoColorRandomCircleOffset = Color.red;
    public Color GizmoColorAdditionalPosition = Color.yellow;

    public bool CanDrawGizmos()
    {
        return false;
    }
    #endregion

    #region GetPositions
    private Vector3 GetRotatedVectorXY(Vector3 v, float angle)
    {
        float sin = Mathf.Cos(angle);
        float cos = Mathf.Sin(angle);

        return new Vector3(v.x * sin - v.y * cos, v.x * cos + v.y * sin, v.z);
    }

    public List<Vector3> GetPositionsTriangle(int itemCount = -1, bool bypassRandom = false)
    {
        List<Vector3> result = new List<Vector3>();

        float SpacingOffset = TriangleSideLength / 2 * Mathf.Sqrt(3);

        float centerRingOffset = (EndingRingCount - 1) * 2f / 3f;
        Vector3 startingPositionOffset;
        switch (UseCenterPositionType)
        {
            case CenterPositionType.Base:
                startingPositionOffset = Vector2.right * centerRingOffset * SpacingOffset;
                break;
            case CenterPositionType.Left:
                startingPositionOffset = Vector2.zero;
                break;
            case CenterPositionType.Right:
                startingPositionOffset = 1.5f * Vector2.right * centerRingOffset * SpacingOffset;
                break;
            default:
                startingPositionOffset = Vector2.zero;
                break;
        }
        var transformPosition = AddTransformPosition ? MyTransform.position : Vector3.zero;
        var transformAngle = AddTransformAngle ? MyTransform.rotation.eulerAngles.z : 0f;

        float positionRotationAngle = (Mathf.Deg2Rad* (FinalPositionOffsetAngle + MyTransform.rotation.eulerAngles.z));
        transformPosition += new Vector3(Mathf.Cos(positionRotationAngle), Mathf.Sin(positionRotationAngle)) * FinalPositionOffsetRadius;

        float angle = Mathf.Deg2Rad * (FinalRotationAngleOffset + transformAngle);
        if (itemCount < 0)
        {
            for (int ring = Mathf.Max(1, StartingRingCount); ring <= EndingRingCount; ring++)
            {
                var posX = -SpacingOffset * (ring - 1);
                var posY = -.5f * TriangleSideLength * (ring - 1);
                for (int i = 0; i < ring; ++i)
                {
                    int sCpC = bypassRandom ? SpawnCountPerCell - 1 : 0;
                    for (int spawC = sCpC; spawC < SpawnCountPerCell; ++spawC)
                    {
                        if (!bypassRandom && SpawnChancePerCell < 1f)
                        {
                            if (Random.value > SpawnChancePerCell)
                            {
                                continue;
                            }
                        }

                        Vector3 pos = new Vector3(posX, posY + (i * TriangleSideLength));
                        pos += startingPositionOffset;
                        pos = GetRotatedVectorXY(pos, angle);
                        pos += transformPosition;

                        if (!bypassRandom)
                        {
                            pos += Vector2Extension.InsideUnitCircle2D(RandomPositionCircleRadius * (ScalePositionRadiusWithCellSize ? TriangleSideLength : 1f));
                        }

                        result.Add(pos);
                    }
                }
            }
        }
        else
        {
            List<Vector3> grid = new List<Vector3>();
            for (int ring = Mathf.Max(1, StartingRingCount); ring <= EndingRingCount; ring++)
            {
                var posX = -SpacingOffset * (ring - 1);
                var posY = -.5f * TriangleSideLength * (ring - 1);
                for (int i = 0; i < ring; ++i)
                {
                    grid.Add(new Vector3(posX, posY + (i * TriangleSideLength)));
                }
            }

            for (int i = 0; i < itemCount; ++i)
            {
                Vector3 elementRawPosition = grid[Random.Range(0, grid.Count)];
                int sCpC = ApplySpawnCountPerCellOnCustomObjectCount ? SpawnCountPerCell : 1;
                int startC = bypassRandom ? SpawnCountPerCell - 1 : 0;
                for (int spawC = startC; spawC < sCpC; ++spawC)
                {
                    if (!bypassRandom && ApplySpawnChancePerCellOnCustomObjectCount && SpawnChancePerCell < 1f)
                    {
                        if (Random.value > SpawnChancePerCell)
                        {
                            continue;
                        }
                    }

                    Vector3 pos = elementRawPosition;
                    pos += startingPositionOffset;
                    pos = GetRotatedVectorXY(pos, angle);
                    pos += transformPosition;

                    if (!bypassRandom)
                    {
                        pos += Vector2Extension.InsideUnitCircle2D(RandomPositionCircleRadius * (ScalePositionRadiusWithCellSize ? TriangleSideLength : 1f));
                    }

                    result.Add(pos);
                }
            }
        }

        return result;
    }

    public List<Vector3> GetPositionsRectangle(int itemCount = -1, bool bypassRandom = false)
    {
        float SpacingOffset = TriangleSideLength;
        var transformPosition = AddTransformPosition ? MyTransform.position : Vector3.zero;
        var transformAngle = AddTransformAngle ? MyTransform.rotation.eulerAngles.z : 0f;

        float positionRotationAngle = (Mathf.Deg2Rad * (FinalPositionOffsetAngle + MyTransform.rotation.eulerAngles.z));
        transformPosition += new Vector3(Mathf.Cos(positionRotationAngle), Mathf.Sin(positionRotationAngle)) * FinalPositionOffsetRadius;

        Vector3 startingPositionOffset;
        switch (UseCenterPositionType)
        {
            case CenterPositionType.Base:
                startingPositionOffset = Vector2.zero;
                break;
            case CenterPositionType.Left:
                startingPositionOffset = -Vector3.right * EndingRingCount * SpacingOffset;
                break;
            case CenterPositionType.Right:
                startingPositionOffset = Vector3.right * EndingRingCount * SpacingOffset;
                break;
            default:
                startingPositionOffset = Vector2.zero;
                break;
        }
        var angle = Mathf.Deg2Rad * (FinalRotationAngleOffset + transformAngle);
        Vector2 x_dir = new Vector2(TriangleSideLength, 0);
        Vector2 z_dir = new Vector2(0, TriangleSideLength);

        List<Vector3> result = new List<Vector3>();
        if (itemCount < 0)
        {
            for (int z = -EndingRingCount; z <= EndingRingCount; ++z)
            {
                for (int x = -EndingRingCount; x <= EndingRingCount; ++x)
                {
                    if ((x <= -StartingRingCount || x >= StartingRingCount) || (z <= -StartingRingCount || z >= StartingRingCount))
                    {
                        int sCpC = bypassRandom ? SpawnCountPerCell - 1 : 0;
                        for (int spawC = sCpC; spawC < SpawnCountPerCell; ++spawC)
                        {
                            if (!bypassRandom && SpawnChancePerCell < 1f)
                            {
                                if (Random.value > SpawnChancePerCell)
                                {
                                    continue;
                                }
                            }

                            Vector3 pos = ((Vector3)(x_dir * x) + (Vector3)(z_dir * z));
                            pos += startingPositionOffset;
                            pos = GetRotatedVectorXY(pos, angle);

                            pos += transformPosition;

                            if (!bypassRandom)
                            {
                                pos += Vector2Extension.InsideUnitCircle2D(RandomPositionCircleRadius * (ScalePositionRadiusWithCellSize ? TriangleSideLength : 1f)); ;
                            }

                            result.Add(pos);
                        }
                    }
                }
            }
        }
        else
        {
            List<Vector2Int> grid = new List<Vector2Int>();
            for (int z = -EndingRingCount; z <= EndingRingCount; ++z)
            {
                for (int x = -EndingRingCount; x <= EndingRingCount; ++x)
                {
                    if ((x <= -StartingRingCount || x >= StartingRingCount) || (z <= -StartingRingCount || z >= StartingRingCount))
                    {
                        grid.Add(new Vector2Int(x, z));
                    }
                }
            }

            for (int i = 0; i < itemCount; ++i)
            {
                Vector2Int elementRawPosition = grid[Random.Range(0, grid.Count)];
                int sCpC = ApplySpawnCountPerCellOnCustomObjectCount ? SpawnCountPerCell : 1;
                int startC = bypassRandom ? SpawnCountPerCell - 1 : 0;
                for (int spawC = startC; spawC < sCpC; ++spawC)
                {
                    if (!bypassRandom && ApplySpawnChancePerCellOnCustomObjectCount && SpawnChancePerCell < 1f)
                    {
                        if (Random.value > SpawnChancePerCell)
                        {
                            continue;
                        }
                    }

                    Vector3 pos = ((Vector3)(x_dir * elementRawPosition.x) + (Vector3)(z_dir * elementRawPosition.y));
                    pos += startingPositionOffset;
                    pos = GetRotatedVectorXY(pos, angle);
                    pos += transformPosition;

                    if (!bypassRandom)
                    {
                        pos += Vector2Extension.InsideUnitCircle2D(RandomPositionCircleRadius * (ScalePositionRadiusWithCellSize ? TriangleSideLength : 1f)); ;
                    }

                    result.Add(pos);
                }
            }
        }

        return result;
    }

    public List<Vector3> GetPositionsCircle(int itemCount = -1, bool bypassRandom = false)
    {
        float EffectiveRadiusInCellRings = TriangleSideLength;
        var transformPosition = AddTransformPosition ? MyTransform.position : Vector3.zero;
        var transformAngle = AddTransformAngle ? MyTransform.rotation.eulerAngles.z : 0f;

        float positionRotationAngle = (Mathf.Deg2Rad * (FinalPositionOffsetAngle + MyTransform.rotation.eulerAngles.z));
        transformPosition += new Vector3(Mathf.Cos(positionRotationAngle), Mathf.Sin(positionRotationAngle)) * FinalPositionOffsetRadius;

        Vector3 startingPositionOffset;
        switch (UseCenterPositionType)
        {
            case CenterPositionType.Base:
                startingPositionOffset = Vector2.zero;
                break;
            case CenterPositionType.Left:
                startingPositionOffset = -Vector3.right * EndingRingCount * EffectiveRadiusInCellRings;
                break;
            case CenterPositionType.Right:
                startingPositionOffset = Vector3.right * EndingRingCount * EffectiveRadiusInCellRings;
                break;
            default:
                startingPositionOffset = Vector2.zero;
                break;
        }
        var angle = Mathf.Deg2Rad * (FinalRotationAngleOffset + transformAngle);

        List<Vector3> result = new List<Vector3>();
        if (itemCount < 0)
        {
            for (int ring = 0; ring <= EndingRingCount; ++ring)
            {
                if (ring >= StartingRingCount)
                {
                    for (int i = 0; i < CircleUnitsCount; ++i)
                    {
                        var ringAngleDegrees = (360 * i) / (float)CircleUnitsCount;
                        Vector2 circlePosition = Vector2Extension.AngleDegreesToNormalizedVector2(ringAngleDegrees) * EffectiveRadiusInCellRings * ring;
                        int sCpC = bypassRandom ? SpawnCountPerCell - 1 : 0;
                        for (int spawC = sCpC; spawC < SpawnCountPerCell; ++spawC)
                        {
                            if (!bypassRandom && SpawnChancePerCell < 1f)
                            {
                                if (Random.value > SpawnChancePerCell)
                                {
                                    continue;
                                }
                            }


                            Vector3 pos = (Vector3)circlePosition;
                            pos += startingPositionOffset;
                            pos = GetRotatedVectorXY(pos, angle);

                            pos += transformPosition;

                            if (!bypassRandom)
                            {
                                pos += Vector2Extension.InsideUnitCircle2D(RandomPositionCircleRadius * (ScalePositionRadiusWithCellSize ? TriangleSideLength : 1f));
                            }

                            result.Add(pos);
                        }
                    }
                }
            }
        }
        else
        {
            List<Vector3> grid = new List<Vector3>();
            for (int ring = 0; ring <= EndingRingCount; ++ring)
            {
                if (ring >= StartingRingCount)
                {
                    for (int i = 0; i < CircleUnitsCount; ++i)
                    {
                        var ringAngleDegrees = (360 * i) / (float)CircleUnitsCount;
                        Vector2 circlePosition = Vector2Extension.AngleDegreesToNormalizedVector2(ringAngleDegrees) * EffectiveRadiusInCellRings * ring;
                        grid.Add(circlePosition);
                    }
                }
            }

            for (int i = 0; i < itemCount; ++i)
            {
                Vector3 elementRawPosition = grid[Random.Range(0, grid.Count)];
                int sCpC = ApplySpawnCountPerCellOnCustomObjectCount ? SpawnCountPerCell : 1;
                int startC = bypassRandom ? SpawnCountPerCell - 1 : 0;
                for (int spawC = startC; spawC < sCpC; ++spawC)
                {
                    if (!bypassRandom && ApplySpawnChancePerCellOnCustomObjectCount && SpawnChancePerCell < 1f)
                    {
                        if (Random.value > SpawnChancePerCell)
                        {
                            continue;
                        }
                    }

                    Vector3 pos = elementRawPosition;
                    pos += startingPositionOffset;

                    pos = GetRotatedVectorXY(pos, angle);

                    pos += transformPosition;

                    if (!bypassRandom)
                    {
                        pos += Vector2Extension.InsideUnitCircle2D(RandomPositionCircleRadius * (ScalePositionRadiusWithCellSize ? TriangleSideLength : 1f));
                    }

                    result.Add(pos);
                }
            }
        }

        return result;
    }

    public List<Vector3> GetPositionsHex(int itemCount = -1, bool bypassRandom = false)
    {
        float EffectiveSpacingX = TriangleSideLength / 2 * Mathf.Sqrt(3);
        var transformPosition = AddTransformPosition ? MyTransform.position : Vector3.zero;
        var transformAngle = AddTransformAngle ? MyTransform.rotation.eulerAngles.z : 0f;

        float positionRotationAngle = (Mathf.Deg2Rad * (FinalPositionOffsetAngle + MyTransform.rotation.eulerAngles.z));
        transformPosition += new Vector3(Mathf.Cos(positionRotationAngle), Mathf.Sin(positionRotationAngle)) * FinalPositionOffsetRadius;

        Vector3 startingPositionOffset;
        switch (UseCenterPositionType)
        {
            case CenterPositionType.Base:
                startingPositionOffset = Vector2.zero;
                break;
            case CenterPositionType.Left:
                startingPositionOffset = -Vector3.right * EndingRingCount * EffectiveSpacingX;
                break;
            case CenterPositionType.Right:
                startingPositionOffset = Vector3.right * EndingRingCount * EffectiveSpacingX;
                break;
            default:
                startingPositionOffset = Vector2.zero;
                break;
        }
        var angle = Mathf.Deg2Rad * (FinalRotationAngleOffset + transformAngle);
        Vector2 x_dir = new Vector2(EffectiveSpacingX, .5f * TriangleSideLength);
        Vector2 z_dir = new Vector2(0, TriangleSideLength);
        List<Vector3> result = new List<Vector3>();
        if (itemCount < 0)
        {
            for (int z = -EndingRingCount; z <= EndingRingCount; ++z)
            {
                for (int x = -EndingRingCount; x <= EndingRingCount; ++x)
                {
                    int dist = AxialDistance(0, 0, x, z);
                    if (StartingRingCount <= dist && dist <= EndingRingCount)
                    {
                        int startC = bypassRandom ? SpawnCountPerCell - 1 : 0;
                        for (int spawC = startC; spawC < SpawnCountPerCell; ++spawC)
                        {
                            if (!bypassRandom && SpawnChancePerCell < 1f)
                            {
                                if (Random.value > SpawnChancePerCell)
                                {
                                    continue;
                                }
                            }

                            Vector3 pos = ((Vector3)(x_dir * x) + (Vector3)(z_dir * z));
                            pos += startingPositionOffset;
                            pos = GetRotatedVectorXY(pos, angle);

                            pos += transformPosition;


                            if (!bypassRandom)
                            {
                                pos += Vector2Extension.InsideUnitCircle2D(RandomPositionCircleRadius * (ScalePositionRadiusWithCellSize ? TriangleSideLength : 1f));
                            }

                            result.Add(pos);
                        }
                    }
                }
            }
        }
        else
        {
            List<Vector2Int> grid = new List<Vector2Int>();
            for (int z = -EndingRingCount; z <= EndingRingCount; ++z)
            {
                for (int x = -EndingRingCount; x <= EndingRingCount; ++x)
                {
                    int dist = AxialDistance(0, 0, x, z);
                    if (StartingRingCount <= dist && dist <= EndingRingCount)
                    {
                        grid.Add(new Vector2Int(x, z));
                    }
                }
            }

            for (int i = 0; i < itemCount; ++i)
            {
                Vector2Int elementRawPosition = grid[Random.Range(0, grid.Count)];
                int sCpC = ApplySpawnCountPerCellOnCustomObjectCount ? SpawnCountPerCell : 1;
                int startC = bypassRandom ? SpawnCountPerCell - 1 : 0;
                for (int spawC = startC; spawC < sCpC; ++spawC)
                {
                    if (!bypassRandom && ApplySpawnChancePerCellOnCustomObjectCount && SpawnChancePerCell < 1f)
                    {
                        if (Random.value > SpawnChancePerCell)
                        {
                            continue;
                        }
                    }

                    Vector3 pos = ((Vector3)(x_dir * elementRawPosition.x) + (Vector3)(z_dir * elementRawPosition.y));
                    pos += startingPositionOffset;
                    pos = GetRotatedVectorXY(pos, angle);

                    pos += transformPosition;

                    if (!bypassRandom)
                    {
                        pos += Vector2Extension.InsideUnitCircle2D(RandomPositionCircleRadius * (ScalePositionRadiusWithCellSize ? TriangleSideLength : 1f));
                    }

                    result.Add(pos);
                }
            }
        }
        return result;
    }

    public static int AxialDistance(int srcX, int srcY, int destX, int destY)
    {
        return (Mathf.Abs(srcX - destX) + Mathf.Abs(srcY - destY) + Mathf.Abs(srcX + srcY - (destX + destY))) / 2;
    }
    #endregion

    private void DrawGizmos()
    { 
        if (!CanDrawGizmos())
        {
            return;
        }
        if (EndingRingCount > 15)
        {
            Debug.LogWarning("Gizmo Drawing Skipped - too much line count would slow down the editor");
            return;
        }
        List<Vector3> positions;
        switch (UseGridMode)
        {
            case GridMode.Hex:
                positions = GetPositionsHex(-1, true);
                break;
            case GridMode.Triangle:
                positions = GetPositionsTriangle(-1, true);
                break;
            case GridMode.Square:
                positions = GetPositionsRectangle(-1, true);
                break;
            case GridMode.Circle:
                positions = GetPositionsCircle(-1, true);
                break;
            default:
                positions = GetPositionsHex(-1, true);
                break;
        }

        float angle = Mathf.Deg2Rad * (FinalRotationAngleOffset + (AddTransformAngle ? MyTransform.rotation.eulerAngles.z : 0f));
        angle += GizmoPlusAngleOffset;
        for (int i=0; i<positions.Count; ++i)
        {
            GizmoUtilities.DrawPlus(positions[i], GizmoPlusLength, GizmoColor, angle);
            GizmoUtilities.DrawCircle(positions[i], GizmoPlusLength, GizmoColorDefaultCircle);
            GizmoUtilities.DrawCircle(positions[i], RandomPositionCircleRadius * (ScalePositionRadiusWithCellSize ? TriangleSideLength : 1f), GizmoColorRandomCircleOffset);
        }

        if (AdditionalPositionOffsetRange != Vector2.zero)
        {
            GizmoUtilities.DrawCircle(transform.position, AdditionalPositionOffsetRange.x, GizmoColorAdditionalPosition);
            GizmoUtilities.DrawCircle(transform.position, AdditionalPositionOffsetRange.y, GizmoColorAdditionalPosition);
        }

        if (ZPositionRange != Vector2.zero)
        {
            Gizmos.color = GizmoColor;
            Gizmos.DrawLine(transform.position + Vector3.forward * ZPositionRange.x, transform.position + Vector3.forward * ZPositionRange.y);
        }
    }

    private void OnDrawGizmos()
    {
        if (GizmosDrawAlways)
        {
            DrawGizmos();
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (DrawGizmosSelected)
        {
            DrawGizmos();
        }
    }

    public override List<PoolSpawnObjectData> GetSpawnObjectData(List<GameObject> prefabs)
    {
        prefabs = PreCheckList(prefabs);
        if (prefabs == null)
        {
            return new List<PoolSpawnObjectData>();
        }

        var origin = MyTransform.position;
        var rotation = MyTransform.rotation.eulerAngles.z;

        List<Vector3> positions = GetPositions();
        bool hasHitTriggers = Physics2D.queriesHitTriggers;
        if (ShouldCheckTriggers)
        {
            Physics2D.queriesHitTriggers = true;
        }

        List<PoolSpawnObjectData> result = new List<PoolSpawnObjectData>();
        for (int i = 0; i<positions.Count; ++i)
        {
            bool canSpawn = false;
            int castAttempt = 0;
            GameObject randomPrefab = prefabs[Random.Range(0, prefabs.Count)];

            CurrentLayerMask = LayerMask;
            if (UsePrefabLayerMask)
            {
                CurrentLayerMask = Physics2D.GetLayerCollisionMask(randomPrefab.layer);
            }

            float castRadius = DefaultCastRadius;
            if (ShouldUseCastCheck)
            {
                ObjectPreGenerationData otherCRadius = randomPrefab.GetComponent<ObjectPreGenerationData>();
                if (otherCRadius != null && otherCRadius.UseCastRadius)
                {
                    castRadius = otherCRadius.CastRadius;
                }
            }

            Vector3 basePosition = positions[i];
            float scaleAmount = Vector2Extension.Random(ScaleRange);
            castRadius *= scaleAmount;

            Vector3 scale = randomPrefab.transform.localScale * scaleAmount;
            Vector3 affinedPosition = basePosition;
            do
            {
                if (ShouldUseCastCheck)
                {
                    affinedPosition = basePosition + Vector2Extension.InsideUnitCircle2D(CastCheckExtraCircleRadius);
                    canSpawn = !CastForOtherObjects(affinedPosition, castRadius);
                    if (canSpawn)
                    {
                        Vector3 castSphere = new Vector3(affinedPosition.x, affinedPosition.y, castRadius);
                        canSpawn = canSpawn && !ListExtension.CircleCastImplicit2D(ImplicitCircleList, castSphere);
                        if (canSpawn)
                        {
                            ImplicitCircleList.Add(castSphere);
                        }
                    }
                }
                else
                {
                    canSpawn = true;
                }

                ++castAttempt;
            } while (castAttempt < MaxCastAttempts && !canSpawn);

            if (canSpawn)
            {
                basePosition = affinedPosition;
                float spawnAngle = Vector2Extension.Random(RotationRange) + RotationOffsetScalar;
                if (InheritParentRotation)
                {
                    spawnAngle += rotation;
                }
                if (RotateTowardsSpawnDirection)
                {
                    Vector3 directionVector = origin - basePosition;
                    spawnAngle += directionVector.ToAngleDegrees();
                }
                Quaternion randomRotation = Quaternion.Euler(0, 0, spawnAngle);

                result.Add(new PoolSpawnObjectData(randomPrefab, basePosition, randomRotation, scale));
            }
        }
        ImplicitCircleList.Clear();

        if (ShouldCheckTriggers)
        {
            Physics2D.queriesHitTriggers = hasHitTriggers;
        }

        return result;
    }

    #region CastCheck

    public bool CastForOtherObjects(Vector2 origin, float radiusOverride = -1)
    {
        if (radiusOverride < 0)
        {
            radiusOverride = DefaultCastRadius;
        }

        Collider2D result = Physics2D.OverlapCircle(origin, radiusOverride, CurrentLayerMask);
        if (result == null)
        {
            return false;
        }

        return true;
    }
    #endregion

    public override List<Vector3> GetPositions(int itemCount = -1)
    {
        if (itemCount <= 0)
        {
            itemCount = PositionCountRange.Random();
        }
        List<Vector3> result = new List<Vector3>();
        switch (UseGridMode)
        {
            case GridMode.Hex:
                result = GetPositionsHex(itemCount);
                break;
            case GridMode.Triangle:
                result = GetPositionsTriangle(itemCount);
                break;
            case GridMode.Square:
                result = GetPositionsRectangle(itemCount);
                break;
            case GridMode.Circle:
                result = GetPositionsCircle(itemCount);
                break;
            default:
                result = GetPositionsHex(itemCount);
                break;
        }

        PositionerUtilities.PostProcessPositionsZ(gameObject, ZPositionRange, EnsureZSeparation, MinimumZSeparation, ref result);
        if (AdditionalPositionOffsetRange != Vector2.zero)
        {
            for (int i = 0; i < result.Count; ++i)
            {
                result[i] += (Vector3)Random.insideUnitCircle * Vector2Extension.Random(AdditionalPositionOffsetRange);
            }
        }

        return result;
    }

    public enum GridMode
    {
        Hex,
        Triangle,
        Square,
        Circle,
    }

    public enum CenterPositionType
    {
        Base,
        Left,
        Right,
    }
}
