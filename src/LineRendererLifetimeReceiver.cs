/*
 * Base lifetime receiver that stores the latest value so that other components can read it through
 * LastTime.
 */
using UnityEngine;

public class LineRendererLifetimeReceiver : MonoBehaviour
{
	private float _lastTime;

	public float LastTime => _lastTime;

	public virtual void UpdateLifetime(float time)
	{
		_lastTime = time;
	}
}
