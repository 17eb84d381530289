/*
 * Blinks a list of renderers on and off at BaseFrequency cycles per second from a coroutine
 * started on enable, and switches them all back on when the component is disabled, unless
 * OnDestroy has already run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RendererBlink : MonoBehaviour
{
    public List<Renderer> TargetRenderers = new List<Renderer>();
    [Range(.01f, 60f)]
    public float BaseFrequency = 10;

    bool _isBeingDestroyed = false;
  
    void OnEnable()
    {
        StartCoroutine(BlinkRoutine());
    }

    void OnDestroy()
    {
        _isBeingDestroyed = true;
    }

    void OnDisable()
    {
        if (!_isBeingDestroyed)
        {
            for (int i = 0; i < TargetRenderers.Count; i++)
            {
                TargetRenderers[i].enabled = true;
            }
        }
    }
    
    IEnumerator BlinkRoutine()
    {
        float startTime = Time.time;
        // The period is computed once per enable, so changing BaseFrequency mid-blink takes effect
        // only at the next enable.
        float period = 1.0f / BaseFrequency;

        while (true)
        {
            yield return null;
            
            // With BaseFrequency 10 the period is 0.1 s: at 0.03 s the remainder 0.03 is not above
            // 0.05, so the renderers are hidden; at 0.07 s they are shown.
            bool enabled = ((Time.time - startTime) % period) > period / 2f;
            for (int i = 0; i < TargetRenderers.Count; i++)
            {
                TargetRenderers[i].enabled = enabled;
            }
        }
    }
}
