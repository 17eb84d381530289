using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Fires pooled bullets in bursts of BulletsInClip shots, with angle spread and speed drawn from
/// configured ranges; timing is driven by OnUpdate rather than Unity's Update.
/// </summary>
public class FiringPointProjectile : FiringPointBase
{
    //====================================================
    #region Projectile Properties
    //====================================================

    [Header("Projectile Properties")]
    public Transform BulletPrefab;


    public float AmmoUsagePerShot;
    public override float AmmoSpentPerShot { get { return AmmoUsagePerShot; } }
    /// <summary>
    /// Spread bounds in degrees, x to y, split into BulletsInClip equal bands in Awake.
    /// </summary>
    public Vector2 SpreadAngle = Vector2.zero;
    public bool UseGaussianSpreadAngle = true;
    public bool UseUnsignedSpread;

    /// <summary>
    /// If we are bursting, we want to equalize all bullets in the burst.
    /// Regardless of if we are firing them.
    /// </summary>
    public bool EquilizeBurstSpread;

    public SafeEvent OnBurstDone = new SafeEvent();

    #endregion

    //====================================================
    #region Shot
    //====================================================

    [Header("Shot")]
    public float DelayBetweenBullets;
    public float FinalTimeBetweenShots { get { return DelayBetweenBullets * FireDelayFactor; } }
    protected float _deltaTimeFromLastShot;

    #endregion

    //====================================================
    #region Burst
    //====================================================

    [Header("Burst")]
    public bool IsSemiAutomatic = false;
    public int BulletsInClip = 3;
    public float DelayAfterClip = 1f;
    // the final delay period after a clip, including the multiplier
    public float FinalDelayAfterClip { get { return DelayAfterClip * FireDelayFactor; } }
    /// <summary>
    /// Time since the last burst finished; a new burst starts only once it reaches
    /// FinalDelayAfterClip.
    /// </summary>
    protected float                     _deltaTimeFromLastBurst;
    protected int                       _shotsRemainingInBurst      = 0;
    protected bool                      _burstDoneCalled            = false;
    protected int                       _distributionIndex          = 0;
    /// <summary>
    /// One angle band per bullet in a burst, built once in Awake, so later edits to SpreadAngle or
    /// BulletsInClip are not picked up.
    /// </summary>
    protected List<Vector2>             _distributionRanges         = new List<Vector2>();


    #endregion

    //====================================================
    #region Speed Modification
    //====================================================

    [Header("Bullet Speed Modification")]
    public Vector2          SpeedRange                  = Vector2.one;
    /// <summary>
    /// The following variables are mostly used for legacy reasons. 
    /// It probably doesn't make sense for us to shoot in strictly linear distribution, unless.
    /// We want to guarantee shots are more spread out.
    /// In many legacy situations we wouldn't want this to be the case.
    /// </summary>
    public bool             UseGaussianSpeedRange       = true;
    public float            BoostPositionOffset         = 0.0f; //gets away from the centroid

    #endregion

    //====================================================
    #region Methods
    //====================================================

    protected override void Awake()
    {
        base.Awake();

        //cache these at the start
        _deltaTimeFromLastBurst = FinalDelayAfterClip;
        _deltaTimeFromLastShot = FinalTimeBetweenShots;
        _shotsRemainingInBurst = 0;

        //setup distribution ranges
        float bandEdgeAngle = (SpreadAngle.y - SpreadAngle.x) / BulletsInClip;
        for (int i = 0; i < BulletsInClip; ++i)
        {
            //get the spread range for the equally distributed shot
            Vector2 spreadRange;
            spreadRange.x = SpreadAngle.x + bandEdgeAngle * i;
            spreadRange.y = SpreadAngle.x + bandEdgeAngle * (i + 1);
            //equalize it if we are using equal shot distribution
            if (EquilizeBurstSpread)
            {
                // equalize!
                spreadRange.x = spreadRange.y = (spreadRange.x + spreadRange.y) / 2f;
            }
            //add it
            _distributionRanges.Add(spreadRange);
        }
    }

    [ContextMenu("Fire once!")]
    public override void ShootOnce()
    {
        base.ShootOnce();
        // A shot requested during the cooldown does not start a new burst; it only fires once the
        // cooldown has run out.
        if (_deltaTimeFromLastBurst >= FinalDelayAfterClip)
        {
            ResetBurst();
        }
    }

    public override void StartShooting()
    {
        base.StartShooting();
        if (_deltaTimeFromLastBurst >= FinalDelayAfterClip)
        {
            ResetBurst();
        }
    }

    public override void StopShooting()
    {
        base.StopShooting();
        // Rearms the start-up delay so the next StartShooting waits again before its first shot.
        _delayBeforeFirstShotRemaining = DelayBeforeFirstFire;
    }

    public override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);

        if (IsShooting && _delayBeforeFirstShotRemaining > 0.0f)
        {
            _delayBeforeFirstShotRemaining -= deltaTime;
        }
        else
        {
            _deltaTimeFromLastShot += deltaTime;

            if (FireRateModifier <= 0.0f)
            {
                StopShooting();
            }
            else
            {
                //we allow for bursting so shooting is an imperical quantity!
                bool shotWasFired = false;
                //shooting is allowed to be a frame rate agnostic quantity
                while (_shotsRemainingInBurst > 0 && _deltaTimeFromLastShot >= FinalTimeBetweenShots)
                {
                    if (IsShooting && HasAmmo)
                    {
                        --_shotsRemainingInBurst;
                        _deltaTimeFromLastShot -= FinalTimeBetweenShots; //delay between shots for each bullet!
                        Shoot();
                        shotWasFired = true;
                    }
                    else
                    {
                        //cancel the burst
                        _shotsRemainingInBurst = 0;
                        break;
                    }
                }
                //if shots reached zero then reset the burst and start counting from this point!
                if (_shotsRemainingInBurst <= 0)
                {
                    //note that a burst has finished
                    // only do this if a shot was actually fired!
                    if (shotWasFired && !_burstDoneCalled)
                    {
                        OnBurstDone.Invoke();
                        // Zeroing here starts the cooldown from the frame the burst ended.
                        _deltaTimeFromLastBurst = 0.0f;
                        _burstDoneCalled = true;
                    }

                    //start waiting until a new burst begins!
                    _deltaTimeFromLastBurst += deltaTime;
                    if (_deltaTimeFromLastBurst >= FinalDelayAfterClip && IsShooting)
                    {
                        ResetBurst(); //shooting again
                    }

                    //a single requested shot is done, stop shooting
                    if (IsShooting && _shootOnce)
                    {
                        _shootOnce = false;
                        IsShooting = false;
                    }
                }
            }
        }
    }

    protected virtual void Shoot()
    {
        //figure out this bullet's angle
        float angle;
        if (UseGaussianSpreadAngle)
        {
            if (!EquilizeBurstSpread)
                angle = Vector2Extension.NextGaussianLimited6Sigma(SpreadAngle.y);
            else
            {
                Vector2 range = _distributionRanges[_distributionIndex];

                // t is centred on 0.5 and lands inside the band, provided the limited Gaussian
                // stays within ±0.5.
                float t = Vector2Extension.NextGaussianLimited6Sigma(0.5f) + 0.5f;
                angle = range.x + (range.y - range.x) * t;
            }
        }
        else
        {
            //we use linear distribution for spread
            if (UseUnsignedSpread)
                angle = _distributionRanges[_distributionIndex].Random();
            else
                angle = _distributionRanges[_distributionIndex].RandomSignedAmount();
        }

        //increment distribution index
        ++_distributionIndex;
        // Wraps so each burst runs through the bands in order; with an empty list this is a modulo
        // by zero.
        _distributionIndex = _distributionIndex % _distributionRanges.Count;

        //now poll pool
        Quaternion bulletRotation = _myTransform.rotation * Quaternion.Euler(0, 0, angle);
        // The offset goes along the rotated local right axis, which is the bullet's travel
        // direction.
        Vector3 up = bulletRotation * Vector3.right;


        Transform bullet = Utilities.Pool.Instance.Spawn(BulletPrefab, _myTransform.position + up * BoostPositionOffset, _myTransform.rotation * Quaternion.Euler(0, 0, angle), null);


        Movement2DStraight movement = bullet.GetComponent<Movement2DStraight>();
        if (movement != null)
        {
            float temporaryBulletSpeed = 1.0f;
            if (UseGaussianSpeedRange)
            {
                // Example: SpeedRange (1, 3) with t = 0.5 gives a speed multiplier of 2.
                temporaryBulletSpeed = SpeedRange.x + (SpeedRange.y - SpeedRange.x) * (Vector2Extension.NextGaussianLimited6Sigma(0.5f) + 0.5f);
            }
            else
            {
                temporaryBulletSpeed = UnityEngine.Random.Range(SpeedRange.x, SpeedRange.y);
            }
            movement.ModifyVelocity(temporaryBulletSpeed);
        }

        IDamageCarrier damageCarrier = bullet.GetComponent<IDamageCarrier>();
        if (damageCarrier != null)
        {
            damageCarrier.Setup(ParentInterface, null);
            damageCarrier.SetDamageModifier(WeaponDamageModifier);
        }

        //send a message to anybody who is listening!
        // transform passed in arguments is THIS! not the bullet!
        bullet.BroadcastMessage(SETUP_MESSAGE_NAME, _myTransform, SendMessageOptions.DontRequireReceiver);

        ShotFired();
    }

    private void ResetBurst()
    {
        _burstDoneCalled = false;
        // Primes the timer so the first bullet of the new burst fires on the next update with no
        // wait.
        _deltaTimeFromLastShot = FinalTimeBetweenShots;
        _shotsRemainingInBurst = BulletsInClip;
    }

    //====================================================
    #endregion
}
