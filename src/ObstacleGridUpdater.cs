/*
 * Tells the pathfinding grid to re-check the area this object covers when the object goes away or
 * its owning entity dies. On first enable it caches the transform and, for die updates, fills
 * Entities from parents if none were assigned. On each pool spawn it subscribes to those entities'
 * death events and computes a world-space bounds, either from OverrideBounds or from all child 2D
 * colliders. That cached bounds is handed to PathfindingGridManager.Recalculate2D on disable, on
 * despawn or on death, depending on the flags. Recalculate offers a ring-shaped variant that
 * updates single nodes.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using StatSystem;


public class ObstacleGridUpdater : PoolSpawnedMonoBehaviour {
    [Header("Circle")]
    public bool UseCircleBounds;
    public float CircleOutterRadius;
    public float CircleInnerRadius;

    [Header("Bounds")]
    public bool OverrideColliderBounds;
    public Bounds OverrideBounds;

    [Header("Timed update")]
    public bool UseTimedUpdate;
    public float Period = -1;
    public float ThresholdMoveDistance = 1;

    [Header("Movement update")]
    public bool UseMovementUpdate;
    private Transform _myTransform;

    [Header("Pool")]
    public bool UseDisableUpdate;
    public bool UseDespawnUpdate;

    [Header("Entity update")]
    public bool UseOnDieUpdate;
    /// <summary>
    /// Death of any of these entities triggers a grid update over the cached bounds.
    /// </summary>
    public DestroyableStatEntity[] Entities;

    /// <summary>
    /// World-space snapshot taken in OnSpawnEnable; every update uses it, so movement after
    /// spawning is not reflected until the next spawn.
    /// </summary>
    private Bounds _boundCache;
    private List<Vector3> POSDEBUG = new List<Vector3>();

    private void OnDrawGizmosSelected() {
        Gizmos.color = Color.green;
        if (OverrideColliderBounds) {
            Gizmos.DrawWireCube(OverrideBounds.center + transform.position, OverrideBounds.extents);
        }
        if (UseCircleBounds) {
            GizmoUtilities.DrawCircle(OverrideBounds.center + transform.position, CircleInnerRadius, Color.green);
            GizmoUtilities.DrawCircle(OverrideBounds.center + transform.position, CircleOutterRadius, Color.green);
        }

        // Before any spawn, the cache is a default Bounds, a zero-size box at the origin.
        if (!OverrideColliderBounds) {
            GizmoUtilities.DrawRect(_boundCache.min, _boundCache.max, Color.green);
        }

        {
            // Shows in red the nodes picked by the last ring-shaped Recalculate.
            if (POSDEBUG != null) {
                foreach (Vector3 vec3 in POSDEBUG) {
                    Debug.Log(vec3);
                    GizmoUtilities.DrawCircle(vec3, 0.5f, Color.red);
                }
            }
        }
    }

    /// <summary>
    /// Caches the transform that the bounds code in OnSpawnEnable reads.
    /// </summary>
    protected override void OnFirstEnable() {
        base.OnFirstEnable();
        _myTransform = transform;

        if (UseOnDieUpdate) {
            // Entities assigned in the inspector take precedence; only a null or empty array is
            // filled from this object and its parents.
            if (Entities == null || Entities.Length == 0) {
                Entities = GetComponentsInParent<DestroyableStatEntity>();
            }
        }
    }
    protected override void OnSpawnEnable() {
        base.OnSpawnEnable();

        // Listeners are added on every spawn and removed in both disable hooks, so they do not
        // pile up as the object is reused.
        if (Entities != null) {
            for (int i = 0; i < Entities.Length; i++) {
                Entities[i].OnDied.AddListener(OnDiedListener);
            }
        }

        // Override bounds are authored relative to the object, so only the center is moved into
        // world space.
        if (OverrideColliderBounds) {
            _boundCache = OverrideBounds;
            _boundCache.center += _myTransform.position;
        }
        else {
            // Each collider bounds is moved into object-local space before Encapsulate and the
            // result moved back. Because a new Bounds is zero-size at the origin, the object's own
            // position is always included. Example: object at x 10 with one collider spanning 12
            // to 14 gives local 2 to 4, widened to 0 to 4, then world 10 to 14.
            _boundCache = new Bounds();
            Collider2D[] colliders = GetComponentsInChildren<Collider2D>();
            Vector3 position = _myTransform.position;
            for (int i = 0; i < colliders.Length; i++) {
                Bounds pos = colliders[i].bounds;
                pos.center -= position;
                _boundCache.Encapsulate(pos);
            }
            _boundCache.center += position;
        }
    }
    protected override void OnEachDisable() {
        base.OnEachDisable();

        if (Entities != null) {
            for (int i = 0; i < Entities.Length; i++) {
                Entities[i].OnDied.RemoveListener(OnDiedListener);
            }
        }

        // Disable and despawn are separate hooks with separate flags, so the grid can refresh on
        // either or on both.
        if (UseDisableUpdate) {
            PathfindingGridManager.Recalculate2D(_boundCache);
        }
    }
    protected override void OnDespawnDisable() {
        base.OnDespawnDisable();

        if (Entities != null) {
            for (int i = 0; i < Entities.Length; i++) {
                Entities[i].OnDied.RemoveListener(OnDiedListener);
            }
        }

        if (UseDespawnUpdate) {
            PathfindingGridManager.Recalculate2D(_boundCache);
        }
    }

    /// <summary>
    /// An entity dying frees its area even while this object stays active.
    /// </summary>
    private void OnDiedListener(DestroyableStatEntity entity) {
        PathfindingGridManager.Recalculate2D(_boundCache);
    }

    /// <summary>
    /// With circle bounds, nodes in the cached bounds are updated one by one, but only those
    /// strictly between the inner and outer radius from its center; otherwise the whole bounds is
    /// updated at once.
    /// </summary>
    void Recalculate() {
        if (UseCircleBounds) {
            POSDEBUG.Clear();

            GridGraph grid = AstarPath.active.astarData.gridGraph;
            Bounds bounds = _boundCache;
            var list = grid.GetNodesInArea(_boundCache);
            for (int i = 0; i < list.Count; i++) {
                GraphNode graphNode = list[i];
                var position = grid.GraphPointToWorld(graphNode.position.x, graphNode.position.z, graphNode.position.y);
                var vec3Position = new Vector3(position.x, position.y, position.z);
                var sqrDistance = (vec3Position - bounds.center).sqrMagnitude;

                Debug.Log(position);
                // Squared distances avoid a square root. With radii 2 and 5, a node 3 units away
                // gives 9, which lies between 4 and 25, so it is updated.
                if (sqrDistance < CircleOutterRadius * CircleOutterRadius && sqrDistance > CircleInnerRadius * CircleInnerRadius) {
                    PathfindingGridManager.Recalculate2D(new Pathfinding.Int2(graphNode.position.x, graphNode.position.z));

                    POSDEBUG.Add(vec3Position);
                }
            }
        }
        else {
            PathfindingGridManager.Recalculate2D(_boundCache);
        }
    }
}
