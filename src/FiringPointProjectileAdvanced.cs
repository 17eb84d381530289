using UnityEngine;


/// <summary>
/// Projectile firing point with more advanced hooks.
/// </summary>
public class FiringPointProjectileAdvanced : FiringPointProjectile
{
    #region Variables

    [Header("Spawn Position Properties")]
    // how far along the gun's "up" direction we spawn the projectiles away from each other (gives it the "shotgun" look)
    public float                    BaseUpOffsetPerBullet = 0.0f;
    // how far we spawn the projectile away from our "base position" wrt the spawn's "up" direction (gives it the "spread out radially" look)
    public float                    BaseRadiusOffset = 0.0f;
    // degrees away from up of our gun as we spawn "burst projectiles"
    public float                    BaseAngleOffsetPerBullet;
    public bool                     IsFirstBulletMiddleOrBase = true;
    [Header("Spawn Rotation Properties")]
    public bool                     OffsetByHalf = true;
    // Rotate our entire shot by our base angle offset
    public bool                     RotateByBaseAngleOffset = true;

    #endregion

    #region Methods
    
    /// <summary>
    /// Places each bullet of a burst at its own position and angle offset instead of using the
    /// distribution bands, and skips the speed randomisation.
    /// </summary>
    protected override void Shoot()
    {
        // how far along the burst we are
        int bulletNumber = BulletsInClip - _shotsRemainingInBurst;
        // our direction "vertical" to local space
        Vector3 up = _myTransform.up;
        // our parent transform's rotation
        float parentRotation = _myTransform.rotation.eulerAngles.z;
        // the halfway point to divide the "distance required to shoot all of the projectiles"
        float totalDistanceRequiredHalfway = BulletsInClip * 0.5f;
        if (!IsFirstBulletMiddleOrBase)
        {
            // this is used to spawn the bullets from their "first spawn point" (as opposed to spawning at the half-way "middle point" of ALL of the projectiles)
            totalDistanceRequiredHalfway = 0;
        }
        
        //first make sure that we can actually fire!
        if (HasAmmo)
        {
            //position and rotation offsets of the bullet!
            Vector3 localOffset = Vector3.zero;
            float localAngleOffset = 0;
            if (BulletsInClip > 1)
            {
                // compute vertical offset
                localOffset = (bulletNumber - totalDistanceRequiredHalfway) * up * BaseUpOffsetPerBullet;
                // compute our angle offset
                localAngleOffset = (bulletNumber - totalDistanceRequiredHalfway) * BaseAngleOffsetPerBullet;
            }
            // fix local offset based on angle
            localOffset += _myTransform.rotation * (BaseRadiusOffset * new Vector3(Mathf.Cos(localAngleOffset * Mathf.Deg2Rad), Mathf.Sin(localAngleOffset * Mathf.Deg2Rad), 0));

            //figure out this bullet's angle
            float angle = SpreadAngle.RandomSignedAmount();
            if (RotateByBaseAngleOffset)
            {
               angle += localAngleOffset;
            }
            if (OffsetByHalf)
            {
                // Shifts the fan back by half a step; bullets count from 1, so with an even count
                // offsets -1..2 become -1.5..1.5.
                angle -= BaseAngleOffsetPerBullet * 0.5f;
            }

            //shoot the bullet!
            Shoot(_myTransform.position + localOffset, parentRotation + angle);
        }
    }

    /// <summary>
    /// Unlike the base class, this has no null check, so the prefab must carry an IDamageCarrier.
    /// </summary>
    private void Shoot(Vector3 position, float rotation)
    {
        //now poll pool
        Transform bullet = Utilities.Pool.Instance.Spawn(BulletPrefab, position, Quaternion.Euler(0, 0, rotation), null);

        IDamageCarrier damageCarrier = bullet.GetComponent<IDamageCarrier>();
        damageCarrier.Setup(ParentInterface, null);
        damageCarrier.SetDamageModifier(WeaponDamageModifier);

        //send a message to anybody who is listening!
        // transform passed in arguments is THIS! not the bullet!
        bullet.BroadcastMessage(SETUP_MESSAGE_NAME, _myTransform, SendMessageOptions.DontRequireReceiver);

        ShotFired();
    }

    #endregion
}
