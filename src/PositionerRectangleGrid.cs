/*
 * Produces spawn data for prefabs placed on a rectangular grid that is centred on the object and
 * turned with it. GetPositions builds cell-centre points along the transform's right and up axes
 * and jitters each one inside a circle. It then passes them to
 * PositionerUtilities.PostProcessPositionsZ for depth offsets. GetSpawnObjectData takes those
 * points and picks a random prefab for each. It can drop points that are blocked by physics
 * colliders or that overlap circles already accepted in the same call, then works out rotation and
 * scale. CurrentLayerMask, ImplicitCircleList and the Physics2D trigger setting are changed during
 * the call; the trigger setting is restored and the circle list cleared before it returns.
 */
using System.Collections.Generic;
using UnityEngine;

public class PositionerRectangleGrid : PositionerAbstract, IDrawGizmoControl
{
    [Header( "Count Parameters (enter <0 for grid-adjusted cell count)")]
    public Vector2Int PositionCountRange = new Vector2Int( -1, -1);
    /// <summary>
    /// These Apply flags only affect the random-cell mode; the fill-every-cell mode always uses
    /// both SpawnChancePerCell and SpawnCountPerCell.
    /// </summary>
    public bool ApplySpawnChancePerCellOnCustomObjectCount = true;
    [Range( 0f, 1f)]
    public float SpawnChancePerCell = 1f;
    public bool ApplySpawnCountPerCellOnCustomObjectCount = true;
    public int SpawnCountPerCell = 1;

    [Header( "Custom Positioning For This Generator")]
    public int GridWidthCount = 10;
    public int GridHeightCount = 10;
    public Vector2 CellSize = new Vector2( 1f, 1f);
    /// <summary>
    /// Jitter radius around each cell centre. When ScalePositionRadiusWithCellSize is set it is
    /// scaled per world axis, so radius 0.5 with CellSize (2,1) reaches up to 1 along x and 0.5
    /// along y.
    /// </summary>
    public float PositionRadiusAroundGridPoints = 0.5f;
    public bool ScalePositionRadiusWithCellSize;
    [Header( "Transform Properties")]
    public Vector2 ScaleRange = new Vector2( 1f, 1f);
    public Vector2 ZPositionRange = new Vector2( 0f, 0f);
    public bool EnsureZSeparation;
    public float MinimumZSeparation = 0.1f;
    public Vector2 RotationRange = new Vector2( 0f, 360f);
    public float RotationOffsetScalar;
    [Header( "Rotation Properties")]
    public bool RotateTowardsSpawnDirection = true;
    public bool InheritParentRotation;
    [Header( "Cast Check Settings - Extended - TODO: MODULE")]
    public int MaxCastAttempts = 1;
    /// <summary>
    /// Each cast attempt moves the point by a random offset up to this radius, so a value of 0
    /// retries the same spot.
    /// </summary>
    public float CastCheckExtraCircleRadius;
    public bool DrawGizmosSelected = true;
    [Header( "Gizmo Properties")]
    public bool AlwaysDrawGizmos;
    public Color GizmoColorGrid = new Color( 1f, 1f, 1f, 0.5f);
    public Color GizmoColorRadius = Color.green;

    //grid count will be width * height

    public override List< PoolSpawnObjectData> GetSpawnObjectData( List< GameObject> prefabs)
    {
        // A null result from PreCheckList ends the call with an empty list.
        prefabs = PreCheckList( prefabs);
        if( prefabs == null)
            return new List< PoolSpawnObjectData>();
        
        var masterPosition = MyTransform.position;
        var masterRotationZ = MyTransform.rotation.eulerAngles.z;
        var positions = GetPositions();
        // The trigger setting is saved so the global Physics2D state can be put back after the
        // casts.
        var previousTriggerValue = Physics2D.queriesHitTriggers;
        if( ShouldCheckTriggers)
            Physics2D.queriesHitTriggers = true;

        var result = new List< PoolSpawnObjectData>();
        for( int i = 0; i < positions.Count; i ++)
        {
            var castCheckSuccess = false;
            var castAttempts = 0;
            var prefab = prefabs[ Random.Range( 0, prefabs.Count)];
            // Reset for every prefab because CastForOtherObjects reads CurrentLayerMask; otherwise
            // one prefab's layer mask would carry over to the next.
            CurrentLayerMask = LayerMask;
            if( UsePrefabLayerMask)
                CurrentLayerMask = (LayerMask)Physics2D.GetLayerCollisionMask( prefab.layer);
            float currentCastRadius = DefaultCastRadius;
            if( ShouldUseCastCheck)
            {
                // A prefab's own cast radius is used only when it has ObjectPreGenerationData with
                // UseCastRadius set; otherwise DefaultCastRadius stays.
                var objectPreGenerationData = prefab.GetComponent< ObjectPreGenerationData>();
                if( objectPreGenerationData != null && objectPreGenerationData.UseCastRadius)
                    currentCastRadius = objectPreGenerationData.CastRadius;
            }
            
            var castOrigin = positions[ i];
            var scale = ScaleRange.Random();
            // The cast radius grows with the object's random scale, e.g. radius 0.5 at scale 2
            // checks a circle of radius 1.
            currentCastRadius *= scale;
            var prefabScale = prefab.transform.localScale * scale;
            var offsetCastOrigin = castOrigin;
            do
            {
                if( ShouldUseCastCheck)
                {
                    // Each attempt moves the cast to a new random point within
                    // CastCheckExtraCircleRadius, and the object is spawned at the offset point.
                    offsetCastOrigin = castOrigin + Vector2Extension.InsideUnitCircle2D( CastCheckExtraCircleRadius);
                    castCheckSuccess = ! CastForOtherObjects( offsetCastOrigin, currentCastRadius);
                    if( castCheckSuccess)
                    {
                        // The circle is packed as x, y and radius in one Vector3.
                        Vector3 circle = new Vector3( offsetCastOrigin.x, offsetCastOrigin.y, currentCastRadius); 
                        // Accepted circles are kept in ImplicitCircleList so later points in this
                        // same call avoid objects that are not yet in the physics scene.
                        castCheckSuccess = castCheckSuccess && ! ImplicitCircleList.CircleCastImplicit2D( circle);
                        if( castCheckSuccess)
                            ImplicitCircleList.Add( circle);
                    }
                }
                else
                    castCheckSuccess = true;
                
                castAttempts ++;
            }
            while( castAttempts < MaxCastAttempts && ! castCheckSuccess);
            
            // Points that fail every attempt are dropped, so the result can hold fewer entries
            // than positions.
            if( castCheckSuccess)
            {
                var finalRotation = RotationRange.Random() + RotationOffsetScalar;
                if( InheritParentRotation)
                    finalRotation += masterRotationZ;
                if( RotateTowardsSpawnDirection)
                {
                    // Points from the spawn point toward this object's position, so each object
                    // faces the grid centre.
                    Vector3 direction = masterPosition - offsetCastOrigin;
                    finalRotation += direction.ToAngleDegrees();
                }
                var finalRotationQuaternion = Quaternion.Euler( 0f, 0f, finalRotation);
                result.Add( new PoolSpawnObjectData( prefab, offsetCastOrigin, finalRotationQuaternion, prefabScale, false));
            }
        }
        // Cleared so the next call does not test against this call's circles.
        ImplicitCircleList.Clear();
        if( ShouldCheckTriggers)
            Physics2D.queriesHitTriggers = previousTriggerValue;

        return result;
    }

    /// <summary>
    /// Returns true when any collider on CurrentLayerMask overlaps the circle. A negative override
    /// falls back to DefaultCastRadius, while an override of 0 is used as given.
    /// </summary>
    public bool CastForOtherObjects( Vector2 origin, float radiusOverride = -1f)
    {
        var circleRadius = DefaultCastRadius;
        if( radiusOverride >= 0f)
            circleRadius = radiusOverride;
            
        var potentialObjectInTheWay = Physics2D.OverlapCircle( origin, circleRadius, (int)CurrentLayerMask);
        return potentialObjectInTheWay != null;
    }

    void OnDrawGizmos()
    {
        if( AlwaysDrawGizmos)
            DrawGizmos();
    }

    void OnDrawGizmosSelected()
    {
        if( DrawGizmosSelected)
            DrawGizmos();
    }

    void DrawGizmos()
    {
        if( ! CanDrawGizmos())
            return;

        var xTransform = transform.position;
        var finalXTransform = transform.right;
        var finalYTransform = transform.up;
        // Despite its name, this is the grid's lower-left corner. With 10 cells of size 1 it lies
        // 5 units left and 5 units down from the transform.
        var xyCenter = xTransform - finalXTransform * CellSize.x * GridWidthCount * 0.5f
                                  - finalYTransform * CellSize.y * GridHeightCount * 0.5f;
        
        //cell lines
        Gizmos.color = GizmoColorGrid;
        // Uses <= so that W cells get W+1 boundary lines.
        for( int i = 0; i <= GridWidthCount; i ++)
        {
            var xTransform1 = xyCenter + i * finalXTransform * CellSize.x;
            Vector3 flippedAxisTransform1 = xTransform1 + finalYTransform * CellSize.y * GridHeightCount;
            
            Gizmos.DrawLine( xTransform1, flippedAxisTransform1);
        }

        Gizmos.color = new Color(1f, 1f, 1f, 1f);
        for( int i = 0; i <= GridHeightCount; i ++)
        {
            var xTransform1 = xyCenter + i * finalYTransform * CellSize.y;
            Vector3 flippedAxisTransform1 = xTransform1 + finalXTransform * CellSize.x * GridWidthCount;
            
            Gizmos.DrawLine(xTransform1, flippedAxisTransform1);
        }

        var radiusScale = PositionRadiusAroundGridPoints * Vector2.one;
        if( ScalePositionRadiusWithCellSize)
            radiusScale = PositionRadiusAroundGridPoints * CellSize;
        
        // Moves half a cell inward, from the corner to the centre of the first cell.
        xyCenter += finalXTransform * CellSize.x * 0.5f // move to center
                    + finalYTransform * CellSize.y * 0.5f; // move to center
        for( int x = 0; x < GridWidthCount; x ++)
        {
            for( int y = 0; y < GridHeightCount; y ++)
            {
                var xTransform1 = xyCenter + x * finalXTransform * CellSize.x + y * finalYTransform * CellSize.y;
                GizmoUtilities.DrawX( xTransform1, 0.1f, GizmoColorRadius);
            }
        }
        GizmoUtilities.DrawElypsis( xyCenter, radiusScale, GizmoColorRadius);
    }

    public override List< Vector3> GetPositions( int itemCount = -1)
    {
        // Only a zero or negative argument is replaced by a draw from PositionCountRange.
        if( itemCount <= 0)
            itemCount = PositionCountRange.Random();
        
        var result = new List<Vector3>();

        var finalXTransform = MyTransform.right;
        var finalYTransform = MyTransform.up;
        var masterPosition = MyTransform.position;
        // Same corner-then-half-cell math as DrawGizmos. With 10 cells of size 1, the first centre
        // is at -4.5 and the last at +4.5 along each axis.
        var xyCenter = masterPosition - finalXTransform * CellSize.x * GridWidthCount * 0.5f
                               - finalYTransform * CellSize.y * GridHeightCount * 0.5f;
        
        xyCenter += finalXTransform * CellSize.x * 0.5f // move to center
                    + finalYTransform * CellSize.y * 0.5f; // move to center

        if( itemCount < 0)
        {
            for( int x = 0; x < GridWidthCount; x ++)
            {
                for( int y = 0; y < GridHeightCount; y ++)
                {
                    var xTransform1 = xyCenter + x * finalXTransform * CellSize.x + y * finalYTransform * CellSize.y;

                    // Each of the SpawnCountPerCell attempts rolls the chance on its own; for
                    // example, 3 attempts at chance 0.5 give 1.5 points per cell on average.
                    for( int i = 0; i < SpawnCountPerCell; i ++)
                    {
                        if( SpawnChancePerCell < 1f && Random.value > SpawnChancePerCell)
                            continue;
                        var finalPositionTransform = xTransform1;
                        // The jitter is added along world x and y, not along the grid's rotated
                        // axes.
                        Vector2 inCircle = Vector2Extension.InsideUnitCircle2D( PositionRadiusAroundGridPoints);
                        
                        if( ScalePositionRadiusWithCellSize)
                            inCircle.Scale( CellSize);
                        
                        finalPositionTransform += (Vector3)inCircle;
                        result.Add( finalPositionTransform);
                    }
                }
            }
        }
        else
        {
            var totalGridCount = GridWidthCount * GridHeightCount;
            for( int i = 0; i < itemCount; i ++)
            {
                // Cells are picked with repetition allowed, and the flat index maps to x and y.
                // With width 10, index 37 gives x 7 and y 3.
                var totalIndex = Random.Range( 0, totalGridCount);
                var x = totalIndex % GridWidthCount;
                var y = totalIndex / GridWidthCount;
                var xTransform1 = xyCenter + x * finalXTransform * CellSize.x + y * finalYTransform * CellSize.y;
                var count = ApplySpawnCountPerCellOnCustomObjectCount ? SpawnCountPerCell : 1;
                
                for( int j = 0; j < count; j ++)
                {
                    if( ApplySpawnChancePerCellOnCustomObjectCount && SpawnChancePerCell < 1f && Random.value > SpawnChancePerCell)
                        continue;
                    var finalPositionTransform = xTransform1;
                    Vector2 inCircle = Vector2Extension.InsideUnitCircle2D( PositionRadiusAroundGridPoints);
                    
                    if( ScalePositionRadiusWithCellSize)
                        inCircle.Scale( CellSize);
                    
                    finalPositionTransform += (Vector3)inCircle;
                    result.Add( finalPositionTransform);
                }
            }
        }
        
        //zPosition modification
        PositionerUtilities.PostProcessPositionsZ( gameObject, ZPositionRange, EnsureZSeparation, MinimumZSeparation, ref result);
        
        return result;
    }

    public bool CanDrawGizmos()
    {
        return false;
    }
}
