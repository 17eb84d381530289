/*
 * Ranks the candidates in AvailableTargets by EffectiveHp and writes the winner to Target.
 * OnUpdate runs the base filter and scans for the extreme value. It then tests whether the current
 * Target passes CheckFilter and is strictly more extreme than the best candidate, or whether no
 * candidates exist. If so, the task fails while keeping Target through the grace period, then
 * clears it. Otherwise the best candidate becomes Target and the task succeeds.
 * _lastTimeTargetLost records when the grace period began, and -1 means no period is open.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

/// <summary>
/// Picks the available target with the lowest or highest health, optionally counting shield. A
/// current target that has left the candidates but still passes the filter is kept for
/// TimeToKeepTargetInterface seconds, then dropped.
/// </summary>
[TaskCategory("Belvaren"), TaskDescription("Returns success if a NEW target was found, otherwise returns failure")]
public class HitpointTargetFilter : TargetFilter
{
    public enum ExtremeType
    {
        Maximum,
        Minimum
    }

    public SharedTargetInterface MyInterface;
    public ExtremeType Comparison;
    public bool UseShield;

    /// <summary>
    /// Reads the candidate's current health through its entity interface and DestroyableStatEntity,
    /// adding the shield's current value when UseShield is set.
    /// </summary>
    private float EffectiveHp(SharedTargetInterface targetInterface)
    {
        if (UseShield)
            return targetInterface.Value.AsEntityInterface.DestroyableStatEntity.HealthStat.CurrentValue
                   + targetInterface.Value.AsEntityInterface.DestroyableStatEntity.ShieldStat.CurrentValue;

        return targetInterface.Value.AsEntityInterface.DestroyableStatEntity.HealthStat.CurrentValue;
    }


    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();

        // A value of -1 means no candidate. bestValue is meaningful only once bestIndex is 0 or
        // more.
        int bestIndex = -1;
        float bestValue = 0;

        if (AvailableTargets.Value.Count > 0)
        {
            bestIndex = 0;
            bestValue = EffectiveHp((SharedTargetInterface)AvailableTargets.Value[0]);
            // The loop starts at 0 again, so the first candidate is compared with itself, which
            // changes nothing. Comparisons are strict, so ties keep the earlier index: with
            // Minimum and values 50, 30, 30, index 1 wins.
            for (int i = 0; i < AvailableTargets.Value.Count; ++i)
            {
                var statValue = EffectiveHp((SharedTargetInterface)AvailableTargets.Value[i]);
                if (statValue < bestValue && Comparison == ExtremeType.Minimum
                    || statValue > bestValue && Comparison == ExtremeType.Maximum
                   )
                {
                    bestIndex = i;
                    bestValue = statValue;
                }
            }
        }

        // With Maximum, a current target at 90 against a best candidate at 80 takes this branch.
        // At exactly 80 it does not, and the candidate replaces it.
        bool checkResult = (Target.Value != null
                            && CheckFilter(Target.Value)
                            && (bestIndex < 0
                                || (EffectiveHp(Target.Value) < bestValue && Comparison == ExtremeType.Minimum)
                                || (EffectiveHp(Target.Value) > bestValue && Comparison == ExtremeType.Maximum))
                           );

        if (checkResult)
        {
            // The grace period starts on the first update where the check holds, and every other
            // branch resets it to -1.
            if (_lastTimeTargetLost < 0)
            {
                _lastTimeTargetLost = Time.time;
            }

            if (Target.Value != null)
            {
                // With TimeToKeepTargetInterface 2 and the period starting at 10, updates before
                // 12 fail and keep Target. The first update at 12 or later falls through and
                // clears it.
                if (_lastTimeTargetLost + TimeToKeepTargetInterface > Time.time)
                    return TaskStatus.Failure;
            }

            //Target no longer in range and enough time has passed since we lost the target
            _lastTimeTargetLost = -1;
            Target.Value = null;
            return TaskStatus.Failure;
        }

        // Reached when the current target is missing, fails the filter or is not more extreme than
        // the best candidate. Success is returned even if the best candidate is the same target as
        // before.
        if (bestIndex >= 0)
        {
            _lastTimeTargetLost = -1;
            Target.Value = AvailableTargets.Value[bestIndex];
            return TaskStatus.Success;
        }

        // No candidates and no target worth keeping, so Target is cleared.
        _lastTimeTargetLost = -1;
        Target.Value = null;
        return TaskStatus.Failure;
    }
}
