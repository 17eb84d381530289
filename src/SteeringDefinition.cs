/*
 * Turns steering settings into a 2D steering vector for a rigidbody. CalculateCast gathers nearby
 * colliders with one overlap circle and passes them to Calculate. Calculate adds an optional
 * raycast avoidance term, a fixed-length pull toward the target, and one normalized term per
 * steering curve. The result is zero when it is too short. The non-serialized fields are filled on
 * first use and reused on later calls.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Steering Definition", fileName = "NewSteeringDefinition")]
public class SteeringDefinition : ScriptableObject {

    /// <summary>
    /// The range, mask and buffer below are rebuilt each time the asset loads, because they are not
    /// saved.
    /// </summary>
    [System.NonSerialized]
    private float _maxRange;
    [System.NonSerialized]
    private LayerMask _unionMask;
    [System.NonSerialized]
    private Collider2D[] _castResult;

    #region Inspector
    public enum ObstacleAvoidanceType { None, Raycast, CircleCast }

    public ObstacleAvoidanceType ObstacleAvoidance;
    public LayerMask ObstacleAvoidanceCastMask;
    public float ObstacleAvoidanceFactor = 1;

    /// <summary>
    /// Size of the overlap buffer; colliders beyond this count are not returned.
    /// </summary>
    public int MaxExpectedCastResults = 10;

    /// <summary>
    /// Results shorter than this length count as zero steering.
    /// </summary>
    public float SteeringIgnoreAmount = 0.05f;

    /// <summary>Factor for target attraction: Will be a straight line regardless where the owner is in relation to the target regarding angles.</summary>
    public float TargetAttractionFactor = 1;

    /// <summary>Will be added to the end vector.</summary>
    public List<SteeringCurve> Steerings = new List<SteeringCurve>();
    #endregion
    [System.Serializable]
    public struct SteeringCurve {
        public LayerMask CastMask;
        public float BaseFactor;
        public float Range;
    }

    public Vector2 CalculateCast(Rigidbody2D owner, Vector2 targetPosition, float lookaheadTime) {
        if (_castResult == null) {
            // The union mask and largest range are computed once together with the buffer, so
            // editing Steerings later does not change them.
            _castResult = new Collider2D[MaxExpectedCastResults];

            //Precalc
            for (int i = 0; i < Steerings.Count; i++) {
                _unionMask |= Steerings[i].CastMask;
                _maxRange = Mathf.Max(_maxRange, Steerings[i].Range);
            }
        }

        Vector2 start = owner.position;

        // One circle cast with the largest range and all masks covers every curve; Calculate then
        // filters by each curve's own range and mask.
        int castResCount = Physics2D.OverlapCircleNonAlloc(start, _maxRange, _castResult, _unionMask);

        return Calculate(owner, targetPosition, lookaheadTime, castResCount, _castResult);
    }

    public Vector2 Calculate(Rigidbody2D owner, Vector2 targetPosition, float lookaheadTime, int targetCount, Collider2D[] targetObjects) {

        Vector2 endVector = Vector2.zero;

        //Obstacle Avoidance
        if (ObstacleAvoidance == ObstacleAvoidanceType.Raycast) {
            // The cast runs along the velocity scaled by lookaheadTime with a maximum distance of
            // 1, and a hit pushes away along the surface normal.
            RaycastHit2D hit = Physics2D.Raycast(owner.position, owner.velocity * lookaheadTime, 1, ObstacleAvoidanceCastMask);

            if (hit.collider != null) {
                endVector += hit.normal * ObstacleAvoidanceFactor;
            }
        }

        Vector2 start = owner.position;

        //Target Attraction
        endVector += TargetAttractionFactor * (targetPosition - owner.position).normalized;

        //Steerings
        for (int j = 0; j < Steerings.Count; j++) {
            SteeringCurve currSteering = Steerings[j];

            Vector2 currAcc = Vector2.zero;
            float range = currSteering.Range;
            float sqrRange = range * range;

            for (int i = 0; i < targetCount; i++) {
                // Colliders without an attached rigidbody are skipped, because the position is
                // taken from the rigidbody.
                if (targetObjects[i].attachedRigidbody == null) {
                    continue;
                }

                if (Steerings[j].CastMask.Contains(targetObjects[i].gameObject.layer)) {

                    Vector2 diff = targetObjects[i].attachedRigidbody.position - start;

                    float sqrDist = diff.sqrMagnitude;

                    // Squared distances are compared, so no square root is needed; a range of 3
                    // accepts sqrDist up to 9.
                    if(sqrDist <= sqrRange) {
                        // Offsets to all neighbors in range are summed. For example, neighbors at
                        // (1,0) and (0,1) sum to (1,1).
                        currAcc += diff;
                    }
                }
            }

            // After normalizing, only direction counts: (1,1) becomes about (0.707,0.707), and a
            // BaseFactor of -2 turns it into about (-1.414,-1.414), pushing away. An empty sum
            // stays zero.
            currAcc.Normalize();
            currAcc *= currSteering.BaseFactor;

            endVector += currAcc;
        }

        // With the default 0.05, any vector whose squared length is below 0.0025 is dropped.
        if(endVector.sqrMagnitude < SteeringIgnoreAmount*SteeringIgnoreAmount) {
            return Vector2.zero;
        }

        return endVector;
    }
}
