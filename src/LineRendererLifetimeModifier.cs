/*
 * Sets the LineRenderer's width from a curve sampled at the received lifetime value; for example,
 * a curve value of 0.5 with Amplitude 2 gives a widthMultiplier of 1.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineRendererLifetimeModifier : LineRendererLifetimeReceiver
{
	public LineRenderer MyLineRenderer;

	public AnimationCurve WidthOverLifetime;
	public float Amplitude = 1f;

	private void Reset()
	{
		MyLineRenderer = GetComponent<LineRenderer>();
	}

	/// <summary>
	/// Does not call the base method, so LastTime on this component stays unchanged.
	/// </summary>
	public override void UpdateLifetime(float time)
	{
		MyLineRenderer.widthMultiplier = WidthOverLifetime.Evaluate(time) * Amplitude;
	}
}
