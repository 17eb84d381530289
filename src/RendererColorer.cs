/*
 * Colors a renderer through ColorShiftControl. An input factor is mapped into FactorRange, and the
 * result picks a color from TargetGradient.
 */
using UnityEngine;

public class RendererColorer : MonoBehaviour
{
    public ColorShiftControl ColorShiftControl;

    [Header("Gradient - left is the start, right the final color value sampled")]
    public Gradient TargetGradient;
    public Vector2 FactorRange = new Vector2(0.5f, 1.5f);

    public void Cache()
    {
        ColorShiftControl.CacheColors();
    }

    public virtual void ResetColor()
    {
        ColorShiftControl.ResetColors();
    }

    protected virtual void SetColorFromFactor(float factor)
    {
        ColorShiftControl.SetColor(TargetGradient.Evaluate(factor));
    }

    public virtual void SetColorFactor(float factor)
    {
        // Example: with FactorRange 0.5 to 1.5, a factor of 1.25 samples the gradient at 0.75.
        // Factors outside the range are clamped to the gradient's ends.
        float t = Mathf.Clamp01(Mathf.InverseLerp(FactorRange.x, FactorRange.y, factor));
        SetColorFromFactor(t);
    }
}
