/*
 * Adds objects to the reported set when their colliders enter the trigger and removes them on
 * exit, optionally only for colliders that pass the tag check.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerScanner<T> : Scanner<T> where T : UnityEngine.Component
{
    public bool UseTags = false;
    public TagMaskCheck Tags;

    protected virtual void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the collider's own object is searched, not its parents.
        var c = collision.GetComponent<T>();

        if (c != null)
        {
            if (!UseTags || Tags.CheckCollider(collision))
            {
                sm.Add(c);
            }
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D collision)
    {
        var c = collision.GetComponent<T>();

        if (c != null)
        {
            if (!UseTags || Tags.CheckCollider(collision))
            {
                sm.Remove(c);
            }
        }
    }
}
