/*
 * On each enable, waits one frame and then logs an error if a non-trigger collider in
 * CollidingMask covers the object's position.
 */
using System.Collections;
using UnityEngine;

public class OverlapStuckCheck : MonoBehaviour
{
    public LayerMask CollidingMask;

    private IEnumerator AfterFrameOverlap()
    {
        yield return null;

        bool qhittriggers = Physics2D.queriesHitTriggers;
        // Triggers are excluded for this one query, and the global setting is restored right after
        // it.
        Physics2D.queriesHitTriggers = false;
        Collider2D hit = Physics2D.OverlapPoint(transform.position, CollidingMask);
        Physics2D.queriesHitTriggers = qhittriggers;

        if (hit != null)
        {
            Debug.LogError("OVERLAP DETECTED FOR PICKUP :: " + name + " at position " + transform.position.ToString("0.00") + " with " + hit, this);
        }
    }

    private void OnEnable()
    {
        StartCoroutine(AfterFrameOverlap());
    }
}
