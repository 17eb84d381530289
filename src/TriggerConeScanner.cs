/*
 * Tracks objects whose colliders are inside the trigger, and on each Scan rebuilds the reported
 * set from them. It keeps the objects inside the cone around the right axis rotated by ConeOffset,
 * then, if RaycastMask is set, only those with a clear line of sight. Tracking and reporting use
 * separate collections, so an object that enters the trigger is not reported until the next Scan.
 * MyTransform is cached in OnEnable, which must run before Scan.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerConeScanner<T> : TriggerScanner<T>, IDrawGizmoControl where T : UnityEngine.Component
{
    public float ConeOffset;

    /// <summary>
    /// Everything currently inside the trigger, found through the collider's parents so that child
    /// colliders count.
    /// </summary>
    protected PoolObjectCollection<T> _itemsInTrigger = new PoolObjectCollection<T>();

    /// <summary>
    /// Full cone width in degrees; 360 or more skips the angle test.
    /// </summary>
    public float ConeAngle = 45f;

    public LayerMask RaycastMask = 0;

    protected Transform MyTransform;

    protected virtual void OnEnable()
    {
        MyTransform = transform;
    }

    /// <summary>
    /// Adds objects to the tracked set without a trigger event.
    /// </summary>
    public void InitializeCollider(List<T> startupObjects)
    {
        _itemsInTrigger.AddRange(startupObjects);
    }

    protected virtual void FilterByAngle()
    {
        sm.Clear();

        float angle;
        if (ConeAngle >= 360f)
        {
            if (RaycastMask == 0)
            {
                sm.AddRange(_itemsInTrigger);
            }
            else
            {
                for (int i = 0; i < _itemsInTrigger.Count; i++)
                {
                    CheckCast(_itemsInTrigger[i]);
                }
            }
        }
        else
        {
            foreach (var ph in _itemsInTrigger)
            {
                angle = Mathf.DeltaAngle(ConeOffset, Vector2.SignedAngle(MyTransform.right, ph.transform.position - MyTransform.position));

                // The bounds are strict, so a target exactly on the cone edge is excluded.
                if (angle > -ConeAngle / 2f && angle < ConeAngle / 2f)
                {
                    CheckCast(ph);
                }
                else
                {
                    sm.Remove(ph);
                }
            }
        }
    }
    /// <summary>
    /// Accepts an item when no mask is set, or when a ray toward it hits nothing on the mask or
    /// hits a collider that belongs to the item.
    /// </summary>
    public virtual void CheckCast(T item)
    {
        Debug.Log("CAST FOR " + item);

        if (RaycastMask == 0)
        {
            sm.Add(item);

            return;
        }

        Debug.Log("CAST FOR " + item);

        Vector2 dir = (item.transform.position - MyTransform.position);
        LayerMask m = RaycastMask;

        var result = Physics2D.Raycast(MyTransform.position, dir, dir.magnitude, m);

        if (result.collider == null || result.collider.GetComponentInParent<T>() == item)
        {
            sm.Add(item);
        }
        else
        {
            sm.Remove(item);
        }
    }

    public override List<T> Scan()
    {
        FilterByAngle();
        return sm.Direct();
    }

    protected override void OnTriggerEnter2D(Collider2D collision)
    {
        var c = collision.GetComponentInParent<T>();

        if (c != null)
        {
            if (!UseTags || Tags.CheckCollider(collision))
            {
                _itemsInTrigger.Add(c);
            }
        }
    }

    protected override void OnTriggerExit2D(Collider2D collision)
    {
        var c = collision.GetComponentInParent<T>();

        if (c != null)
        {
            if (!UseTags || Tags.CheckCollider(collision))
            {
                _itemsInTrigger.Remove(c);
            }
        }
    }

    /// <summary>
    /// Clearing both collections means that after re-enabling, nothing is tracked until new trigger
    /// enters arrive.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        sm.Clear();
        _itemsInTrigger.Clear();
    }

    public bool CanDrawGizmos()
    {
        return false;
    }
}
