/*
 * Target filter that finds, among the available targets, the one nearest to or farthest from the
 * agent in the plane and decides whether to assign it to Target. A current target that passes the
 * filter and beats that candidate sets off a timer: Target is held for TimeToKeepTargetInterface
 * seconds, then cleared. Success is returned only when a candidate is assigned.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using System;


[TaskCategory("Belvaren")]
[TaskDescription("Returns success if a NEW target was found, otherwise returns failure")]
public class DistanceTargetFilter : TargetFilter
{

    public SharedTargetInterface MyInterface;

    public enum ExtremeType { Maximum, Minimum };
    public ExtremeType Comparison;


    /// <summary>
    /// z is dropped before squaring, so an offset of (3,4,10) gives 25.
    /// </summary>
    private float SqrDistance(Transform transform) {
        return ((Vector2)(transform.position - MyInterface.Value.Position)).sqrMagnitude;
    }
    public override TaskStatus OnUpdate() {
        base.OnUpdate();

        int returnIndex = -1;
        float checkValue = 0;
        if (AvailableTargets.Value.Count > 0) {
            returnIndex = 0;
            checkValue = SqrDistance(AvailableTargets.Value[0].ObjectTransform);

            // Index 0 is compared again as the seed, and strict comparisons keep the earliest of
            // equal distances.
            for (int i = 0; i < AvailableTargets.Value.Count; i++) {
                var sqrDist = SqrDistance(AvailableTargets.Value[i].ObjectTransform);
                if (sqrDist < checkValue && Comparison == ExtremeType.Minimum || sqrDist > checkValue && Comparison == ExtremeType.Maximum) {
                    returnIndex = i;
                    checkValue = sqrDist;
                }
            }

        }

        var requestNewTarget = Target.Value != null && CheckFilter(Target.Value) && (returnIndex < 0 || (SqrDistance(Target.Value.ObjectTransform) < checkValue && Comparison == ExtremeType.Minimum || SqrDistance(Target.Value.ObjectTransform) > checkValue && Comparison == ExtremeType.Maximum));

        if (requestNewTarget) {

            // -1 means no timer is running, so the first frame in this case starts it.
            if (_lastTimeTargetLost < 0) {
                _lastTimeTargetLost = Time.time;
            }

            // Within the hold window Target keeps its value, yet the task still reports Failure.
            if (Target.Value != null && _lastTimeTargetLost + TimeToKeepTargetInterface > Time.time) {
                // do not set but retain the value
                return TaskStatus.Failure;
            }
            _lastTimeTargetLost = -1;
            Target.Value = null;
            return TaskStatus.Failure;

        } else if(returnIndex >= 0){
            _lastTimeTargetLost = -1;
            Target.Value = AvailableTargets.Value[returnIndex];
            return TaskStatus.Success;
        } else {
            _lastTimeTargetLost = -1;
            Target.Value = null;
            return TaskStatus.Failure;
        }
    }
}
