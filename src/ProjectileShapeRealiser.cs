/*
 * Spawns one pooled projectile per fire parameter at that parameter's world position and
 * direction, with Gaussian spread applied. Each projectile is advanced by the parameter's
 * TimeDelta before the shot-fired event is raised.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ProjectileShapeRealiser : BaseShapeRealiser
{

    public override void Fire(List<FireParameter> fps, Single damageModifier)
    {
        for(Int32 i = 0; i < fps.Count; i++)
        {
            Fire(fps[i], damageModifier);
        }
    }

    public void Fire(FireParameter fp, Single damageModifier)
    {
        //我們有spread，這時要做高斯分布所以要sigma=1/6
        float spawnAngleDev = _spreadAngle.NextGaussianLimited6Sigma();
        Vector3 uberPos     = _transform.TransformPoint(fp.LocalPosition);
        Vector2 spawnDir    = (fp.LocalAngle + spawnAngleDev).AngleDegreesToNormalizedVector2();
        // The Vector2 becomes a Vector4 with w = 0, so the matrix rotates and scales the direction
        // without translating it.
        spawnDir            = _transform.localToWorldMatrix * spawnDir;
        AbstractBullet spawned = Pool.Spawn(uberPos, spawnDir, _targetInterface, _parent);
        spawned.SetDamageModifier(damageModifier);
        //NOTE: 還不確定怎樣的排序比較正確，這樣就好了。
        //在這邊……發射之後自己做更新，然後透過每一個System自己的Update過程回收算了(就不用後面另外去做時間重疊檢測)。
        spawned.UpdateState(fp.TimeDelta);
        OnShotFired.Invoke();
    }
}
