/*
 * Maps a float onto configured ranges and triggers the effect lists of the ranges that contain it,
 * with this GameObject as the target. Prioritize stops at the first matching range. OncePerRange
 * lets each range fire only once per spawn.
 */
using Belvaren.Systems.TriggerEffect;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DiscretizeFloatValueEffect : AbstractFloatValueEffect {
    [System.Serializable]
    public struct DiscreteRangeDefinition
    {
        public Vector2 Range;
        public List<AbstractEffect> Effects;

        public bool TriggerIfInRange(float value, GameObject target)
        {
            // Ranges are half-open: with Range (0, 0.5), the value 0.5 itself falls outside and
            // can only match another range.
            if(value >= Range.x && value < Range.y)
            {
                if(Effects != null)
                {
                    Effects.TriggerAll(target);
                }

                return true;
            }

            return false;
        }
    }

    public bool Prioritize = false;
    public bool OncePerRange = false;

    private HashSet<int> _passedOnce = new HashSet<int>();

    public List<DiscreteRangeDefinition> Ranges = new List<DiscreteRangeDefinition>();

    protected override void OnSpawnEnable()
    {
        base.OnSpawnEnable();
        _passedOnce.Clear();
    }

    public override void Trigger(float value)
    {
        // Applies this effect's own Invert and curve before the ranges are matched.
        value = SampleValue(value);

        for(int i = 0; i < Ranges.Count; i++)
        {
            if (OncePerRange && _passedOnce.Contains(i)) continue;

            var triggered = Ranges[i].TriggerIfInRange(value, gameObject);

            if (triggered)
            {
                // Recorded even when OncePerRange is off. The set is cleared only on spawn-enable.
                _passedOnce.Add(i);

                if (Prioritize)
                {
                    break;
                }
            }
        }
    }
}
