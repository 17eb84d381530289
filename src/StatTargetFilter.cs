/*
 * Target filter that ranks entity candidates by one field of one stat and selects the lowest or
 * highest. After the base filter, OnUpdate scores every candidate with GetStatValue. If the
 * current Target passes CheckFilter and strictly beats the best score, or there are no candidates,
 * Target is kept and the task succeeds until TimeToKeepTargetInterface seconds have passed since
 * that first held; then Target is cleared and the task fails. Otherwise the best candidate becomes
 * Target. Unlike HitpointTargetFilter, keeping the target returns success.
 */
using System;
using BehaviorDesigner.Runtime.Tasks;
using StatSystem;
using UnityEngine;

[TaskCategory("Belvaren")]
public class StatTargetFilter : TargetFilter
{
    public enum ExtremeType
    {
        Maximum,
        Minimum
    }

    public enum StatFieldType
    {
        BaseValue,
        FinalValue,
        CurrentValue
    }

    /// <summary>
    /// Stat looked up on each candidate's DestroyableStatEntity by GetStatValue.
    /// </summary>
    public StatType Type;
    /// <summary>
    /// CurrentValue reads the stat as a ConsumableStat; the other two fields read the stat
    /// directly.
    /// </summary>
    public StatFieldType TargetField;
    public ExtremeType Comparison;

    public override void OnStart()
    {
        base.OnStart();
        // Forced off after the base start, since the ranking below dereferences AsEntityInterface
        // on every candidate.
        AcceptNonEntity = false;
    }

    public override TaskStatus OnUpdate()
    {
        base.OnUpdate();

        float bestValue = 0;
        int bestIndex = -1;

        if (AvailableTargets.Value.Count > 0)
        {
            bestIndex = 0;
            bestValue = GetStatValue(AvailableTargets.Value[0].AsEntityInterface.DestroyableStatEntity);
            // The first candidate seeds the best value, and strict comparisons keep the earliest
            // index on ties. With Maximum and values 5, 9, 9, index 1 is chosen.
            for (int i = 0; i < AvailableTargets.Value.Count; ++i)
            {
                var statValue = GetStatValue(AvailableTargets.Value[i].AsEntityInterface.DestroyableStatEntity);
                if (statValue < bestValue && Comparison == ExtremeType.Minimum
                    || statValue > bestValue && Comparison == ExtremeType.Maximum
                   )
                {
                    bestIndex = i;
                    bestValue = statValue;
                }
            }
        }

        // With Minimum, a best candidate at 40 and a current target at 30 that passes the filter,
        // the target is kept. At 40 or more, the candidate replaces it.
        bool checkResult = (Target.Value != null 
            && CheckFilter(Target.Value) 
            && (bestIndex < 0
            || (GetStatValue(Target.Value.AsEntityInterface.DestroyableStatEntity) < bestValue && Comparison == ExtremeType.Minimum)
            || (GetStatValue(Target.Value.AsEntityInterface.DestroyableStatEntity) > bestValue && Comparison == ExtremeType.Maximum))
        );

        if (checkResult)
        {
            if (_lastTimeTargetLost < 0)
            {
                _lastTimeTargetLost = Time.time;
            }

            if (Target.Value != null)
            {
                // With a period of 3 starting at time 20, updates before 23 succeed with the same
                // Target. The first update at 23 or later clears it and fails.
                if (_lastTimeTargetLost + TimeToKeepTargetInterface > Time.time)
                    return TaskStatus.Success;
            }

            //Target no longer in range and enough time has passed since we lost the target
            _lastTimeTargetLost = -1;
            Target.Value = null;
            return TaskStatus.Failure;
        }

        // Replaces the current target whenever it is missing, fails the filter or does not beat
        // the best candidate, and closes any open grace period.
        if (bestIndex >= 0)
        {
            _lastTimeTargetLost = -1;
            Target.Value = AvailableTargets.Value[bestIndex];
            return TaskStatus.Success;
        }

        _lastTimeTargetLost = -1;
        Target.Value = null;
        return TaskStatus.Failure;
    }

    /// <summary>
    /// Reads the chosen field of stat Type. An entity without that stat scores 0, so under Minimum
    /// it outranks entities with positive values.
    /// </summary>
    private float GetStatValue(DestroyableStatEntity statEntity)
    {
        if (statEntity.HasStatType(Type))
        {
            NonConsumableStat stat = statEntity.GetStatOfType(Type);

            {
                switch (TargetField)
                {
                    case StatFieldType.BaseValue:
                        return stat.BaseValue;
                    case StatFieldType.FinalValue:
                        return stat.FinalValue;
                    case StatFieldType.CurrentValue:
                        // The explicit cast requires this stat to be a ConsumableStat at runtime.
                        return ((ConsumableStat)stat).CurrentValue;
                }
            }
        }

        // Also reached if TargetField holds a value outside the three listed fields.
        return 0.0f;
    }
}
