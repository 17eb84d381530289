/*
 * Extends the boss controller for the final boss. On Awake it spawns shield parts in a ring and a
 * pooled Lea ship set up to orbit the boss, hides the bullet shield zone and starts watching the
 * boss's health. States read ShieldPartControllers, LeaShip and IsLeaPilotInScene, and
 * CheckPlayersData sets the last of these when a player flies the Lea pilot. Leaving the default
 * state installs a player-death override in the loading state. The first time health drops to
 * ShieldActivationHPPercentage of maximum, the bullet shield may switch on. On death, a live Lea
 * ship is frozen and decorrupted, the shield parts are despawned, and then the base teardown runs.
 */
using System.Collections.Generic;
using StatSystem;
using UnityEngine;
using UnityEngine.Events;

public class FinalBoss_BossStateController : BossStateController
{
    [Header("Custom State Variables")]
    public ShieldPartController ShieldPartPrefab;
    [Header("Lea")]
    public LeaShipController LeaShipPrefab;
    public Transform LeaSpawnPoint;
    public GameObject BulletShieldZone;
    public Collider2D VoidMainCollider;
    
    public LeaShipController LeaShip;
    public bool IsLeaPilotInScene;
    
    public int NumOfShieldParts = 4;
    public float Radius = 5;
    public float AngleOffset = 45;
    
    public string LeaPilotID = "Pilot10";

    [Header("Bullet Shield Variables")]
    public bool UseProgressionFlagCheck = true;
    [Tooltip("If follwoing Progression Flag is set, Shield will be disabled")]
    public string ShieldDisableProgressionFlag = "VoidDies1stTime";
    [Range(0,1)]
    public float ShieldActivationHPPercentage = 0.5f;
    public string VoidColliderSwitchLayerName = "Environment";
    [Header("Player death override")]
    public UnityEvent OnPlayersDead = new UnityEvent();
    
    [Header("Special Events")]
    public UnityEvent OnBossDieAndLeaDie = new UnityEvent();
    public UnityEvent OnBossDieAndLeaLives = new UnityEvent();
    public UnityEvent OnLeaMeetCorruptedLea = new UnityEvent();
    public UnityEvent OnNonLeaMeetCorruptedLea = new UnityEvent();

    [Header("Read-only")]
    public List<ShieldPartController> ShieldPartControllers = new List<ShieldPartController>();

    protected override void Awake()
    {
        // base.Awake enters DefaultState before the shield parts and the Lea ship exist, so the
        // default state's StateEnter must not rely on them.
        base.Awake();

        SpawnShieldParts();

        IsLeaPilotInScene = false;
        // Spawned at the spawn point as a child of this controller. Center must be set before
        // CustomStart, which measures the orbit radius and start angle from it.
        LeaShip = Utilities.Pool.Instance.Spawn(LeaShipPrefab.transform, LeaSpawnPoint.position, Quaternion.identity, transform).GetComponent<LeaShipController>();
        LeaShip.Center = BossEnemyEntity.transform;
        LeaShip.CustomAwake();
        LeaShip.CustomStart();
        // Turns the ship so its x axis points away from the boss; for example, a ship straight
        // above the boss gets angle 90.
        Vector3 toShip = LeaShip.transform.position - BossEnemyEntity.transform.position;
        var angle = Mathf.Atan2(toShip.y, toShip.x) * Mathf.Rad2Deg;
        LeaShip.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

        BulletShieldZone.SetActive(false);
        
        BossEnemyEntity.OnHealthChanged.AddListener(OnHealthChangedListener);
    }

    public void CheckPlayersData()
    {
        PlayerReferenceManager.Instance.ForeachActivePlayer(CheckPlayerShips);
    }

    private void CheckPlayerShips(PlayerData pData)
    {
        // Each active player raises one of the two events, so with several players both events can
        // fire. The flag is only reset in Awake.
        if (!string.IsNullOrEmpty(pData.SessionData.PlayerAvatarDataID) && pData.SessionData.PlayerAvatarDataID.Equals(LeaPilotID))
        {
            IsLeaPilotInScene = true;
            OnLeaMeetCorruptedLea.Invoke();
        }
        else
        {
            OnNonLeaMeetCorruptedLea.Invoke();
        }
    }

    public override void ChangeState(BossState newState)
    {
        // Entering any non-default state replaces the loading state's all-players-died handling
        // with OnPlayersDead; the assignment repeats on each such change.
        if (newState != DefaultState)
        {
            GameLogic.Instance.GetState<GameStateLoading>().OverrideAllPlayersDied = () => { OnPlayersDead.Invoke(); };
        }
        base.ChangeState(newState);
    }

    public void SpawnShieldParts()
    {
        // With 4 parts and AngleOffset 45, the parts sit at 45, 135, 225 and 315 degrees, each
        // Radius units from the boss. With 0 parts the loop does not run.
        var anglePerShield = 360f / NumOfShieldParts;
        for (int i = 0; i < NumOfShieldParts; i++)
        {
            // angle in rad
            float angle = (i * anglePerShield + AngleOffset) * Mathf.Deg2Rad;
            var randomPos = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * Radius;
            randomPos += BossEnemyEntity.transform.position;

            var shieldPart = Utilities.Pool.Instance.Spawn(ShieldPartPrefab.transform, randomPos, Quaternion.identity, transform);
            // Each part is turned so its x axis faces the boss.
            Vector3 fromShieldPart = BossEnemyEntity.transform.position - shieldPart.position;
            var rotation = Mathf.Atan2(fromShieldPart.y, fromShieldPart.x) * Mathf.Rad2Deg;
            shieldPart.rotation = Quaternion.AngleAxis(rotation, Vector3.forward);
            
            var shieldController = shieldPart.GetComponent<ShieldPartController>();
            ShieldPartControllers.Add(shieldController);
        }
    }
    
    public void DespawnAllLaserTriangles()
    {
        // The list is not cleared, so it still holds the despawned parts afterwards.
        foreach (var shieldPartController in ShieldPartControllers)
        {
            Utilities.Pool.Instance.Despawn(shieldPartController.transform, true);
        }
    }
    
    protected override void BossEnemyEntityOnDiedListener(DestroyableStatEntity destroyableStatEntity)
    {
        // A Lea ship that is still active when the boss dies survives: it is stopped, made
        // invulnerable and held in place while it decorrupts.
        if (LeaShip != null && LeaShip.isActiveAndEnabled)
        {
            LeaShip.Deactivate();

            LeaShip.GetComponentInChildren<DestroyableStatEntity>(true).IsInvulnerableOverride = true;
            var entityMovement = LeaShip.GetComponentInChildren<EntityMovement>(true);
            entityMovement.Stop();
            entityMovement.MaxSpeed = 0f;

            OnBossDieAndLeaLives.Invoke();
        }
        else
        {
            OnBossDieAndLeaDie.Invoke();
        }

        // Runs before the base listener, which raises OnBossDiedEvent and may spawn the portal.
        DespawnAllLaserTriangles();
        
        base.BossEnemyEntityOnDiedListener(destroyableStatEntity);
    }
    
    private void OnHealthChangedListener(DestroyableStatEntity destroyableStatEntity, float oldValue, float newValue)
    {
        // Compares the health fraction. With HealthMax 1000 and the default 0.5, any health of 500
        // or below triggers this. The listener then removes itself, so the check runs once whether
        // or not the shield turns on.
        if (ShieldActivationHPPercentage >= newValue / destroyableStatEntity.HealthMax)
        {
            // The shield is skipped when the progression flag is set (if the check is enabled) or
            // when a player flies the Lea pilot.
            if (!UseProgressionFlagCheck || !AccountReferenceManager.Instance.GlobalProgressionManager.Data.ProgressionEventFlags.Contains(ShieldDisableProgressionFlag))
            {
                if (!IsLeaPilotInScene)
                {
                    if (VoidMainCollider != null)
                    {
                        VoidMainCollider.gameObject.layer = LayerMask.NameToLayer(VoidColliderSwitchLayerName);
                    }
                    BulletShieldZone.gameObject.SetActive(true);
                }
            }
            BossEnemyEntity.OnHealthChanged.RemoveListener(OnHealthChangedListener);
        }
    }
}
