/*
 * Variant of the scaler that drives a TrailRenderer's width multiplier instead of the transform,
 * using the captured width as OriginalX.
 */
using UnityEngine;

public class RendererScalerTrail : RendererScaler
{
	[Header("Renderer Scaler Trail")]
	public TrailRenderer TrailRenderer;

	protected override void Cache()
	{
        // The capture happens only while TrailRenderer is unassigned. GetComponent must find a
        // TrailRenderer on this object, or reading its width throws.
        if(TrailRenderer == null)
        {
            /* Can't do this in Reset anymore */
            TrailRenderer = GetComponent<TrailRenderer>();

            OriginalX = TrailRenderer.widthMultiplier;
        }
	}

    public override void ResetScale()
    {
        Cache();

        TrailRenderer.widthMultiplier = OriginalX;
    }

	protected override void SetScaleFromFactor(float scale)
	{
		// Unlike the base class, MyTransform is never set or scaled here.
		TrailRenderer.widthMultiplier = OriginalX * scale;
	}
}
