/*
 * Clears the trail each time the object is enabled, for example when the Pool reactivates a pooled
 * copy, so points from its last use are dropped.
 */
using UnityEngine;

public class TrailRendererSpawnControl : MonoBehaviour
{
    public TrailRenderer TrailRenderer;
    public float Time = -1f;


    private void Reset()
    {
        TrailRenderer = GetComponent<TrailRenderer>();
    }

    private void OnEnable()
    {
        if(TrailRenderer == null)
        {
            TrailRenderer = GetComponent<TrailRenderer>();
        }

        if (TrailRenderer != null)
        {
            TrailRenderer.Clear();
        }
    }

}
