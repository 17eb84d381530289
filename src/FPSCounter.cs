/*
 * Measures frames per second with a coroutine started on enable and stopped on disable. Each cycle
 * notes the frame count and the real time, then waits until UpdateInterval real seconds have
 * passed. It sets FPS to the frames elapsed divided by the time elapsed: 30 frames over 0.5 s
 * gives 60. Real time is used, so the time scale does not affect the result.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FPSCounter : MonoBehaviour {

	public float FPS;
	public float UpdateInterval = 0.5f;

	private void OnEnable()
	{
		StartCoroutine(Count());
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private IEnumerator Count()
	{
		for(;;)
		{
			int lastFrameCount = Time.frameCount;
			float lastTime = Time.realtimeSinceStartup;
			float newTime = lastTime + UpdateInterval;
			while(newTime > Time.realtimeSinceStartup)
			{
				yield return null;
			}

			float timeSpan = Time.realtimeSinceStartup - lastTime;
			int frameCount = Time.frameCount - lastFrameCount;
			FPS = frameCount / timeSpan;
		}
	}
}
