/*
 * Extension methods on Renderer. One fetches a VisibilityChangeListener from the same GameObject
 * or adds one, and the other recolours sprite or trail renderers and logs an error for any other
 * renderer type.
 */
using UnityEngine;

public static class RendererExtension
{
	/// <summary>
	/// Gets the visibility change listener of the renderer, adding one if it is missing.
	/// </summary>
	/// <returns>The changed trigger.</returns>
	/// <param name="renderer">Renderer.</param>
	public static VisibilityChangeListener VisibilityChangedTrigger(this Renderer renderer)
	{
		VisibilityChangeListener listener = renderer.GetComponent<VisibilityChangeListener>();
		if(listener == null)
		{
			listener = renderer.gameObject.AddComponent<VisibilityChangeListener>();
		}
		return listener;
	}

	public static void ChangeColor(this Renderer renderer, Color c)
	{
		SpriteRenderer sprite = (renderer as SpriteRenderer);
		if(sprite != null)
		{
			sprite.color = c;
			return;
		}

		TrailRenderer trailRenderer = (renderer as TrailRenderer);
		if(trailRenderer != null)
		{
			// Only the RGB of each colour key is replaced, so every alpha stays as it was. The
			// edited keys are written back into the gradient and the gradient into the renderer,
			// and they take effect only through those two assignments.
			Gradient gradient2 = trailRenderer.colorGradient;
			GradientColorKey[] colorKeys = gradient2.colorKeys;
			for(int i = 0; i < colorKeys.Length; i++)
			{
				Color tempColor = colorKeys[i].color;
				tempColor.r = c.r;
				tempColor.g = c.g;
				tempColor.b = c.b;
				colorKeys[i].color = tempColor;
			}
			gradient2.colorKeys = colorKeys;
			trailRenderer.colorGradient = gradient2;
			return;
		}

		Debug.LogError("How do i convert " + renderer + "?", renderer);
	}
}
