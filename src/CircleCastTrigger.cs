/*
 * Each call to Cast finds every collider in CastMask that overlaps a circle of CircleRadius around
 * this object. It then triggers once per collider, passing that collider's object.
 */
using UnityEngine;

using Belvaren.Systems.TriggerEffect;
using Utilities;

public class CircleCastTrigger : AbstractTrigger {

    public float CircleRadius = 1f;
    public LayerMask CastMask;
    Transform MyTransform;

    private void OnDrawGizmosSelected()
    {
        GizmoUtilities.DrawCircle(transform.position, CircleRadius, Color.green);
    }

    public void Cast()
    {
        if (MyTransform == null)
        {
            MyTransform = transform;
        }

        // Returns a new array on each call. An object with several overlapping colliders is
        // triggered once per collider.
        Collider2D[] collider2Ds = Physics2D.OverlapCircleAll(MyTransform.position, CircleRadius, CastMask);

        for (int i = 0; i < collider2Ds.Length; i++)
        {
            Trigger(collider2Ds[i].gameObject);
        }
    }

    public override void Trigger(GameObject gameObject)
    {
        // Adds nothing to the base behaviour.
        base.Trigger(gameObject);
    }
}
