/*
 * Base for components that turn a position into a shape-relative distance, optionally remapped
 * through Curve.
 */
using UnityEngine;

public abstract class AbstractShapeDistanceProvider : MonoBehaviour
{
    public bool UseAnimationCurve;
    public AnimationCurve Curve;
    public abstract float GetDistanceTo(Vector3 position);

    public virtual float GetValueByCurve(float value)
    {
        if (UseAnimationCurve)
            return Curve.Evaluate(value);
        else
            return value;
    }
}
