/*
 * Shapes an incoming float once and sends the result to every non-null entry in Effects and to the
 * OnTrigger UnityEvent. Shaping uses the same invert-then-curve rule as the effects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public abstract class AbstractFloatValueTrigger : PoolSpawnedMonoBehaviour {

    public bool Invert;
    public bool UseAnimationCurve;
    public AnimationCurve Curve;

    public List<AbstractFloatValueEffect> Effects = new List<AbstractFloatValueEffect>();

    public virtual void Trigger(float value)
    {
        var hasDoneSomething = false;

        // Example: with Invert set and no curve, 0.25 becomes 0.75 before any effect or listener
        // sees it.
        float finalValue = SampleValue(value);

        if (Effects != null && Effects.Count > 0)
        {
            for (int i = 0; i < Effects.Count; i++)
            {
                if (Effects[i] != null)
                {
                    Effects[i].Trigger(finalValue);

                }
                else
                {
                    Debug.LogWarning("A nullreference effect was triggered", this);
                }
            }
            // Counts as work whenever the list is non-empty, even if every entry was null and only
            // warnings were logged.
            hasDoneSomething = true;
        }

        if (OnTrigger != null)
        {
            OnTrigger.Invoke(finalValue);

            hasDoneSomething = true;
        }

        // Reached only when Effects is null or empty and OnTrigger is null.
        if(!hasDoneSomething)
        {
            Debug.LogWarning("Unused trigger on object " + gameObject.name, gameObject);
        }
    }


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

    public TriggerEventFloat OnTrigger = new TriggerEventFloat();


    [System.Serializable]
    public class TriggerEventFloat : UnityEvent<float> { };
}
