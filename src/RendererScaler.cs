/*
 * Scales a transform uniformly from an input factor. The factor is mapped from FactorRange onto
 * ScaleRange and multiplied by the original x scale that Cache captures the first time it runs.
 */
using UnityEngine;

public class RendererScaler : MonoBehaviour 
{
	[Header("Base Renderer Scaler")]
	public Transform MyTransform;
	public float OriginalX = 1f;

	public Vector2 ScaleRange = new Vector2(0.5f, 1.5f);
	public Vector2 FactorRange = new Vector2(0.5f, 1.5f);

	private void Reset()
	{
        Cache();
	}

    protected virtual void Cache()
    {
        // The original scale is captured only while MyTransform is unassigned. If MyTransform is
        // set in the inspector, OriginalX keeps its serialized value.
        if (MyTransform == null)
        {
            MyTransform = transform;
            OriginalX = MyTransform.localScale.x;
        }
    }

    public virtual void ResetScale()
    {
        Cache();
		// All three axes are set from the original x scale.
		MyTransform.localScale = Vector3.one * OriginalX;
	}

	protected virtual void SetScaleFromFactor(float scale)
    {
		MyTransform.localScale = (Vector3.one * OriginalX) * scale;
	}

	public virtual void SetScale(float factor)
	{
        Cache();

        // Example: with both ranges 0.5 to 1.5 and a factor of 1.0, the inverse lerp gives 0.5 and
        // the lerp gives a scale of 1.0. Factors outside FactorRange are clamped to the ends of
        // ScaleRange.
        float f = Mathf.Lerp(ScaleRange.x, ScaleRange.y, Mathf.Clamp01(Mathf.InverseLerp(FactorRange.x, FactorRange.y, factor)));
		SetScaleFromFactor(f);
	}
}
