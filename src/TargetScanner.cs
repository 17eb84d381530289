/*
 * Cone scanner for targets that measures angles from each target's Position and raycasts for line
 * of sight with trigger colliders excluded.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetScanner : TriggerConeScanner<TargetInterface>
{
    protected override void FilterByAngle()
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
            var c = _itemsInTrigger.Count;
            var r = MyTransform.right;
            var p = MyTransform.position;

            for (int i = 0; i < c; i++)
            {
                var ph = _itemsInTrigger[i];
                angle = Mathf.DeltaAngle(ConeOffset, Vector2.SignedAngle(r, ph.Position - p));

                if (angle > -ConeAngle / 2f && angle < ConeAngle / 2f)
                {
                    CheckCast(ph);
                }
            }
        }
    }

    /// <summary>
    /// With no mask, every target in the cone is accepted. Otherwise a ray toward the target must
    /// hit nothing on the mask, or hit a collider whose parent TargetInterface is the target
    /// itself.
    /// </summary>
    public override void CheckCast(TargetInterface item)
    {
        if (RaycastMask == 0)
        {
            sm.Add(item);

            return;
        }

        var dir = (Vector2)(item.Position - MyTransform.position);
        var m = RaycastMask;

        bool b = Physics2D.queriesHitTriggers;
        // Turned off only for this ray, so trigger colliders such as scanner volumes do not block
        // the line of sight; the global setting is restored right after.
        Physics2D.queriesHitTriggers = false;
        var result = Physics2D.Raycast(MyTransform.position, dir, dir.magnitude, m);
        Physics2D.queriesHitTriggers = b;

        if (result.collider == null || result.collider.GetComponentInParent<TargetInterface>() == item)
        {
            sm.Add(item);
        }
        else
        {
            sm.Remove(item);
        }
    }
}
