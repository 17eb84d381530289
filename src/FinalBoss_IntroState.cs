/*
 * Opens the final boss fight. The boss is invulnerable while the shield parts move out to random
 * radii, the laser charge effect plays and, unless a player flies the Lea pilot, the Lea ship is
 * activated with LeaRotationSpeed. Once LaserChargeTime has passed, the boss weapon trigger is
 * pressed once and held. Once StateDuration has passed, the state moves to NextState. On exit the
 * boss becomes vulnerable, the trigger is released and the firing flags are reset. The boss is
 * also added as a camera target and removed again when it dies.
 */
using UnityEngine;

public class FinalBoss_IntroState : BossState
{
    [Header("Read-only")]
    [SerializeField] private float _stateStopwatch;
    [SerializeField] private float _chargeStopwatch;
    [SerializeField] private bool _isFiring;

    private FinalBoss_BossStateController _finalBoss_BossStateController;
    private EntityWeaponSystemManager _bossEntityWeaponSystemManager;
    private GameObject _bossEnemyEntity;
    
    public float StateDuration = 5f;
    public float ShieldPartMovementTime = 1.5f;
    public float LeaRotationSpeed = 25f;
    public float LaserChargeTime = 1.5f;
    public Vector2 RadiusExtremeValues;
    public ParticleSystem LaserChargeParticleSystem;
    
    public override void StateEnter(BossStateController bossStateController)
    {
        base.StateEnter(bossStateController);
        _BossStateController.BossEnemyEntity.IsInvulnerableOverride = true;

        _finalBoss_BossStateController = (bossStateController as FinalBoss_BossStateController);

        // Stored as a float so that 360 divided by the count is a float division. The directions
        // match the controller's spawn ring; only the radius is re-rolled, between
        // RadiusExtremeValues.x and .y.
        float numOfShieldParts = _finalBoss_BossStateController.ShieldPartControllers.Count;
        var anglePerShield = 360f / numOfShieldParts;
        for (int i = 0; i < numOfShieldParts; i++)
        {
            // angle in rad
            float angle = (i * anglePerShield + _finalBoss_BossStateController.AngleOffset) * Mathf.Deg2Rad;
            float randomRadius = Random.Range(RadiusExtremeValues.x, RadiusExtremeValues.y);
            var randomPos = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * randomRadius;
            randomPos += _BossStateController.BossEnemyEntity.transform.position;
            _finalBoss_BossStateController.ShieldPartControllers[i].MoveToPosition(randomPos, ShieldPartMovementTime);
            _finalBoss_BossStateController.ShieldPartControllers[i].GetComponentInChildren<Collider2D>().enabled = true;
        }

        _bossEntityWeaponSystemManager = _BossStateController.BossEnemyEntity.GetComponentInChildren<EntityWeaponSystemManager>();

        // Setting the main module duration to LaserChargeTime makes one emission cycle last as
        // long as the charge.
        var mainModule = LaserChargeParticleSystem.main;
        mainModule.duration = LaserChargeTime;
        LaserChargeParticleSystem.Play();
        
        // The ship is activated only if it is still active and no player flies the Lea pilot.
        if (_finalBoss_BossStateController.LeaShip != null && _finalBoss_BossStateController.LeaShip.isActiveAndEnabled && !_finalBoss_BossStateController.IsLeaPilotInScene)
        {
            _finalBoss_BossStateController.LeaShip.Activate(LeaRotationSpeed);
        }

        _bossEnemyEntity = bossStateController.BossEnemyEntity.gameObject;
        // The listener added next removes this camera target when the boss dies.
        CameraManager.Instance.AddTarget(_bossEnemyEntity.transform, 1);
        bossStateController.BossEnemyEntity.OnDied.AddListener(BossEnemyEntityOnDiedListener);
    }

    public override void StateUpdate()
    {
        base.StateUpdate();
        
        _stateStopwatch += Time.deltaTime;

        _chargeStopwatch += Time.deltaTime;
        // _isFiring stops the trigger from being pressed again. After firing, _chargeStopwatch
        // keeps counting but is ignored until StateExit resets both.
        if (!_isFiring && _chargeStopwatch >= LaserChargeTime)
        {
            LaserChargeParticleSystem.Stop();
            _chargeStopwatch = 0f;
            _isFiring = true;
            _bossEntityWeaponSystemManager =  _BossStateController.BossEnemyEntity.GetComponentInChildren<EntityWeaponSystemManager>();
            _bossEntityWeaponSystemManager.PressTrigger();
        }
        
        // With the defaults (charge 1.5, duration 5), the boss fires at about 1.5 s and holds the
        // trigger for the remaining 3.5 s.
        if (_stateStopwatch >= StateDuration)
        {
            _stateStopwatch = 0f;
            _BossStateController.ChangeState(NextState);
        }
    }

    public override void StateExit()
    {
        base.StateExit();

        _BossStateController.BossEnemyEntity.IsInvulnerableOverride = false;

        // Uses the manager fetched in StateEnter, so ReleaseTrigger is called whether or not the
        // trigger was pressed.
        _bossEntityWeaponSystemManager.ReleaseTrigger();
        _chargeStopwatch = 0f;
        _isFiring = false;
    }
    
    private void BossEnemyEntityOnDiedListener(StatSystem.DestroyableStatEntity destroyableStatEntity)
    {
        CameraManager.Instance.RemoveTarget(_bossEnemyEntity.transform);
    }
}
