/*
 * Enemy entity with an optional energy stat, which a repeating coroutine raises or lowers
 * alongside shield and health regeneration. The entity has energy only when it has an Energy stat;
 * Initialize then caches that stat and its regeneration and drain speed stats, and listens for
 * changes to the energy value. Each reported change raises OnEnergyChanged, plus OnEnergyEmpty at
 * or below zero and OnEnergyFull at or above the stat's final value. RegenerationUpdate
 * regenerates energy while ShouldRegenerateEnergy is set and draining is off, drains it while
 * ShouldDrainEnergy is set, and does neither while IsEnergyRegAndDrainBlocked is set.
 */
using StatSystem;
using System.Collections;
using UnityEngine;

public class EnergyEnemyEntity : EnemyEntity
{
    [Header("Energy Properties")]
    public bool IsEnergyRegAndDrainBlocked;
    public bool ShouldRegenerateEnergy;
    public bool ShouldDrainEnergy;
    [System.NonSerialized]
    public ConsumableStat EnergyStat;
    [HideInInspector]
    public NonConsumableStat EnergyRegenerationSpeedStat;
    [HideInInspector]
    public NonConsumableStat EnergyDrainSpeedStat;

    /// <summary>
    /// The arguments are the entity, the old energy value and the new energy value.
    /// </summary>
    public SafeEvent<DestroyableStatEntity, float, float> OnEnergyChanged = new SafeEvent<DestroyableStatEntity, float, float>();
    public SafeEvent<DestroyableStatEntity> OnEnergyFull = new SafeEvent<DestroyableStatEntity>();
    public SafeEvent<DestroyableStatEntity> OnEnergyEmpty = new SafeEvent<DestroyableStatEntity>();
    public SafeEvent<DestroyableStatEntity> OnEnergyChargingStarted = new SafeEvent<DestroyableStatEntity>();
    public SafeEvent<DestroyableStatEntity> OnEnergyChargingEndedFull = new SafeEvent<DestroyableStatEntity>();
    public SafeEvent<DestroyableStatEntity> OnEnergyChargingStopped = new SafeEvent<DestroyableStatEntity>();
    public SafeEvent<DestroyableStatEntity> OnEnergyDrainedStarted = new SafeEvent<DestroyableStatEntity>();
    public SafeEvent<DestroyableStatEntity> OnEnergyDrainedEndedEmpty = new SafeEvent<DestroyableStatEntity>();
    public SafeEvent<DestroyableStatEntity> OnEnergyDrainedStopped = new SafeEvent<DestroyableStatEntity>();
    
    /// <summary>
    /// A null EnergyStat means the entity has no Energy stat; Energy and EnergyMax then log a
    /// warning and read as 0, and writes to Energy are dropped.
    /// </summary>
    public bool HasEnergy { get { return EnergyStat != null; } }

    public float Energy
    {
        get {
            if (HasEnergy) {
                return EnergyStat.CurrentValue;
            }
            Debug.LogWarning("Attempting to get Energy on entity without it. ", gameObject);
            return 0;
        }
        set {
            if (HasEnergy) {
                EnergyStat.CurrentValue = value;
            }
            else {
                Debug.LogWarning("Attempting to set Energy on entity without it. ", gameObject);
            }
        }
    }

    /// <summary>
    /// The stat's FinalValue serves as the energy cap, which is the same bound the change listener
    /// compares against before raising OnEnergyFull.
    /// </summary>
    public float EnergyMax
    {
        get {
            if (HasEnergy) {
                return EnergyStat.FinalValue;
            }
            Debug.LogWarning("Attempting to get Energy on entity without it. ", gameObject);
            return 0;
        }
    }

    #region Base Events

    protected override void Initialize()
    {
        base.Initialize();
        
        if (HasStatType(StatType.Energy)) {
            // RegenerationUpdate reads both speed stats whenever it regenerates or drains energy,
            // so an entity with energy needs both of them defined.
            EnergyStat = (ConsumableStat)GetStatOfType(StatType.Energy);

            EnergyRegenerationSpeedStat = GetStatOfType(StatType.EnergyRegenerationSpeed);
            EnergyDrainSpeedStat = GetStatOfType(StatType.EnergyDrainSpeed);

            EnergyStat.OnCurrentValueChanged.AddListener(OnEnergyChangedListener);
        }
    }

    /// <summary>
    /// AllowEvents gates only OnEnergyChanged. The empty and full events fire on every change whose
    /// new value is at or past a bound, not only on the change that first crosses it.
    /// </summary>
    private void OnEnergyChangedListener(NonConsumableStat stat, float oldValue, float newValue)
    {
        if (AllowEvents) {
            OnEnergyChanged.Invoke(this, oldValue, newValue);
        }
        if (newValue <= 0) {
            OnEnergyEmpty.Invoke(this);
        }
        if (newValue >= stat.FinalValue) {
            OnEnergyFull.Invoke(this);
        }

    }

    public void SetEnergyToMaximum()
    {
        if (HasEnergy) {
            EnergyStat.SetToMaximum();
        }
        else {
            Debug.LogWarning("Attempting to set Shield on entity without it.", gameObject);
        }
    }
    #endregion

    #region RegenerationUpdate

    /// <summary>
    /// Loops forever with one pass every REGENERATION_UPDATE_DELTATIME seconds, and each gain is
    /// the speed times that step; for example, a speed of 10 with a step of 0.1 would add 1 per
    /// pass.
    /// </summary>
    protected override IEnumerator RegenerationUpdate()
    {
        if (RegenerationWFS == null) {
            RegenerationWFS = new WaitForSeconds(REGENERATION_UPDATE_DELTATIME);
        }

        while (true) {
            #region Energy
            if (HasEnergy && !IsEnergyRegAndDrainBlocked) {
                // Draining takes priority over regeneration: once ShouldDrainEnergy is set, as
                // EnergyEntityController does on full, energy only goes down until the empty event
                // clears the flag.
                if (!ShouldDrainEnergy && ShouldRegenerateEnergy) {
                    if (Energy < EnergyMax) {
                        Energy += EnergyRegenerationSpeedStat.FinalValue * REGENERATION_UPDATE_DELTATIME;
                        if (Energy >= EnergyMax) {
                            OnEnergyChargingEndedFull.Invoke(this);
                        }
                    }
                }
                if (ShouldDrainEnergy) {
                    if (Energy >= 0) {
                        Energy -= EnergyDrainSpeedStat.FinalValue * REGENERATION_UPDATE_DELTATIME;
                        if (Energy <= 0) {
                            OnEnergyDrainedEndedEmpty.Invoke(this);
                        }
                    }
                }
            }
            #endregion

            #region Shield
            // While the shield countdown is above zero the pass only counts it down; regeneration
            // starts once the countdown reaches zero and continues until the shield is full.
            if (HasShield) {
                if (_currentShieldRenenerationCountdownTime > 0) {
                    CurrentShieldRenenerationCountdownTime -= REGENERATION_UPDATE_DELTATIME;
                }
                else if (Shield < ShieldMax) {
                    Shield += ShieldRegenerationAmountStat.FinalValue * REGENERATION_UPDATE_DELTATIME;
                    if (Shield >= ShieldMax) {
                        OnShieldChargingEndedFull.Invoke(this);
                    }
                }
            }
            #endregion

            // Health regenerates only when the regeneration speed is positive and health is below
            // its maximum.
            if (HasHealthRegenerationSpeedStat && HealthRegenerationSpeedStat.FinalValue > 0 && Health < HealthMax) {
                Health += HealthRegenerationSpeedStat.FinalValue * REGENERATION_UPDATE_DELTATIME;
            }

            yield return RegenerationWFS;
        }
    }
    #endregion
}
