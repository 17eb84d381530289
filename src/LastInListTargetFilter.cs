/*
 * Target filter that picks the last entry of AvailableTargets after the base filter runs, and
 * succeeds whenever such an entry exists. With no candidates, it fails and keeps an existing
 * Target for TimeToKeepTargetInterface seconds, then clears it.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("Belvaren"), TaskDescription("Returns success if a NEW target was found, otherwise returns failure")]
public class LastInListTargetFilter : TargetFilter
{
    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();

        // Becomes -1 when the list is empty, which selects between the branches below.
        int choice = AvailableTargets.Value.Count - 1;

        if (choice < 0 && Target.Value != null)
        {
            if (_lastTimeTargetLost < 0)
            {
                // Marks the start of the grace period on the first empty update. Any update with
                // candidates resets it.
                _lastTimeTargetLost = Time.time;
            }

            if (_lastTimeTargetLost + TimeToKeepTargetInterface > Time.time)
                return TaskStatus.Failure;

            //Target no longer in range and enough time has passed since we lost the target
            _lastTimeTargetLost = -1;
            Target.Value = null;
            return TaskStatus.Failure;
        }

        if (choice >= 0)
        {
            _lastTimeTargetLost = -1;
            // Reassigned on every update, so Target follows whatever entry is last, and the task
            // succeeds even if that entry did not change.
            Target.Value = AvailableTargets.Value[choice];
            return TaskStatus.Success;
        }

        _lastTimeTargetLost = -1;
        Target.Value = null;
        return TaskStatus.Failure;
    }
}
