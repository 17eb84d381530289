/*
 * Base for effects driven by a float. SampleValue optionally flips the input to 1 - value, then
 * optionally remaps it through Curve. Subclasses implement Trigger.
 */
using UnityEngine;

public abstract class AbstractFloatValueEffect : PoolSpawnedMonoBehaviour {
    [Header("AbstractFloatValueEffect")]
    public bool Invert;
    public bool UseAnimationCurve;
    public AnimationCurve Curve;

    public float SampleValue(float value)
    {
        if (Invert)
        {
            value = 1 - value;
        }

        if (UseAnimationCurve)
        {
            return Curve.Evaluate(value);
        }
        else
        {
            return value;
        }

    }

    public abstract void Trigger(float value);

}
