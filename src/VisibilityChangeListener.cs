using UnityEngine;

/// <summary>
/// Sits beside a renderer and reports when it becomes visible to a camera or stops being visible.
/// </summary>
public class VisibilityChangeListener : MonoBehaviour
{
	public SafeEvent<bool> OnVisibilityChanged = new SafeEvent<bool>();

	private void OnBecameVisible()
	{
		OnVisibilityChanged.Invoke(true);
	}

	private void OnBecameInvisible()
	{
		OnVisibilityChanged.Invoke(false);
	}
}
