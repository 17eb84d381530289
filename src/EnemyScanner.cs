/*
 * Cone filter for enemies that uses their Position property. Unlike the base version it never
 * raycasts, so RaycastMask has no effect here.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyScanner : TriggerConeScanner<EnemyInterface>
{
    protected override void FilterByAngle()
    {
        sm.Clear();

        if (ConeAngle >= 360f)
        {
            sm.AddRange(_itemsInTrigger);
        }
        else
        {
            float angle;
            var r = MyTransform.right;
            var p = MyTransform.position;

            var c = _itemsInTrigger.Count;

            for (int i = 0; i < c; i++)
            {
                var ph = _itemsInTrigger[i];
                // The target's angle from the right axis relative to ConeOffset; with ConeAngle
                // 45, a target at 20 degrees is kept and one at 30 degrees is not.
                angle = Mathf.DeltaAngle(ConeOffset, Vector2.SignedAngle(r, ph.Position - p));

                if (angle > -ConeAngle / 2f && angle < ConeAngle / 2f)
                {
                    sm.Add(ph);
                }
            }
        }
    }
}
