using System.Collections.Generic;
using UnityEngine;

public class EnemyScanner : TriggerConeScanner<EnemyInterface>
{
    /// <summary>
    /// Unlike the base class, skips line-of-sight checks, using Position instead of the transform.
    /// </summary>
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
                angle = Vector2.Angle(r, ph.Position - p) - ConeOffset;

                // Vector2.Angle is unsigned (0 to 180), so the lower bound only matters when
                // ConeOffset is positive.
                if (angle > -ConeAngle / 2f && angle < ConeAngle / 2f)
                {
                    sm.Add(ph);
                }
            }
        }
    }
}
