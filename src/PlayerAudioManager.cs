/*
 * Plays the player's sound effects in response to events from its health, shield, weapon,
 * movement, ability and weapon-component systems. Cache must run first: it stores the
 * PlayerInterface, seeds the shield-damage timer and subscribes to player death. OnSetup then
 * calls SetupAudio, which subscribes the remaining listeners and plays the spawn clip. The health
 * and shield handlers compare old and new values against thresholds so that many small changes do
 * not each trigger a hurt sound. A low-health loop runs on its own AudioSource while health stays
 * below a fraction of the maximum, and DidPlaySharedDown records whether the player-down loop was
 * started so that death and destruction stop it only then.
 */
using UnityEngine;

public class PlayerAudioManager : MonoBehaviour, IInterfaceInitializable
{
    [Header("Shield Audio Play Data")]
    public bool UseShieldRechargeAudio = true;

    [Header("Health Audio Play Data")]
    public AudioClipPlayData AudioData_O_Player_Down;
    public AudioClipPlayData AudioData_L_Player_Low_Health;
    public AudioClipPlayData AudioData_O_Player_Dead;
    public AudioClipPlayData AudioData_O_Player_Hurt;
    public AudioClipPlayData AudioData_O_Player_Revive;
    public AudioClipPlayData AudioData_O_Player_Spawn;
    public bool UsePlayerDownAudioLoop;
    /// <summary>
    /// Set to true when the down loop starts. Revive, death and destruction set it back to false
    /// when they stop that loop.
    /// </summary>
    public bool DidPlaySharedDown;
    public AudioClipPlayData AudioData_L_Player_Down;

    [Header("Health Audio Sources")]
    public AudioSource AudioSource_L_Player_Down;
    public bool UseLowHealthAudio;
    public AudioSource AudioSource_L_Player_Low_Health;

    [Header("Conditionals")]
    public float LowHealthPercentageThreshold = 0.25f;
    public float HurtHealthDifferenceThreshold = 2f;
    /// <summary>
    /// Health value at the moment the last hurt sound played. float.MaxValue means no hurt sound
    /// has played since spawn or revive, so the first drop after that always plays one.
    /// </summary>
    private float _lastHurtHealthDifferenceSound = float.MaxValue;

    public float HurtShieldDifferenceThreshold = 2f;

    public AudioClipPlayData AudioData_O_Shield_Damage;
    public AudioClipPlayData AudioData_O_Shield_Recharge_Start;
    public AudioClipPlayData AudioData_O_Shield_Recharge_End;
    public AudioClipPlayData AudioData_L_Shield_Recharge;
    public AudioClipPlayData AudioData_O_Shield_Recharge_Full;
    public AudioClipPlayData AudioData_O_Shield_Break;

    [Header("Shield Audio Sources")]
    public AudioSource AudioSource_L_Shield_Recharge;

    [Header("New Timeout On Shield Damaged")]
    public bool UseShieldChangeWithTimeout;
    /// <summary>
    /// In timeout mode, the minimum number of real-time seconds between two shield damage sounds.
    /// _lastTime holds the realtimeSinceStartup of the last one.
    /// </summary>
    public float ChangeTimeout = 0.35f;
    private float _lastTime;

    [Header("Weapon Sounds")]
    public AudioClipPlayData AudioData_UI_O_out_of_ammo;
    public AudioClipPlayData AudioData_UI_O_weapon_switch;
    public AudioClipPlayData AudioData_UI_O_weapon_component_break;

    [Header("Weapon Component System Sounds")]
    public AudioClipPlayData AudioData_UI_O_SlotSwitch;
    public AudioClipPlayData AudioData_UI_O_PartSwitch;
    public AudioClipPlayData AudioData_UI_O_PartNotAvailable;

    [Header("Status Sounds")]
    public AudioClipPlayData AudioData_PUP_O_hidden_start;
    public AudioClipPlayData AudioData_PUP_O_hidden_end;
    public AudioClipPlayData AudioData_PUP_O_invulnerable_start;
    public AudioClipPlayData AudioData_PUP_O_invulnerable_end;

    [Header("Movement Sounds")]
    public AudioClipPlayData AudioData_MOV_O_nitro;
    public AudioClipPlayData AudioData_MOV_O_nitro_on_cooldown;
    public AudioClipPlayData AudioData_MOV_O_nitro_ready;

    [Header("Active Ability Sounds")]
    public AudioClipPlayData AudioData_O_active_ability_activated;
    public AudioClipPlayData AudioData_O_active_ability_on_cooldown;
    public AudioClipPlayData AudioData_O_active_ability_ready;

    private PlayerInterface _playerInterface;
    public PlayerInterface PlayerInterface
    {
        get { return _playerInterface; }
    }

    private bool _isQuitting;

    private void OnHealthChangedListener(StatSystem.DestroyableStatEntity entity, float oldValue, float newValue)
    {
        if (newValue < oldValue)
        {

            // A drop plays the hurt sound if the single step, or the total drop since the last
            // hurt sound, exceeds the threshold. With threshold 2: 10 → 9 plays because the
            // reference is MaxValue, and the reference becomes 9. Then 9 → 8 is silent (steps of
            // 1). Then 8 → 6.5 plays, because 9 − 6.5 = 2.5 > 2.
            if ((oldValue - newValue) > HurtHealthDifferenceThreshold ||
                _lastHurtHealthDifferenceSound - newValue > HurtHealthDifferenceThreshold)
            {
                AudioData_O_Player_Hurt.PlayClip();
                _lastHurtHealthDifferenceSound = newValue;
            }
        }
        else
        {
            //We set this so that next change back that might be slow will stop this single damaged sounds causing a series of damaged sounds to play.
            _lastHurtHealthDifferenceSound = newValue;
        }

        // With HealthMax 100 and the default 0.25, a health of 24 gives 0.24 and starts the loop,
        // while a health of 25 stops it. The isPlaying check keeps repeated changes from
        // restarting a loop that is already running.
        if (newValue / entity.HealthMax < LowHealthPercentageThreshold)
        {
            if (UseLowHealthAudio && !AudioSource_L_Player_Low_Health.isPlaying)
            {
                AudioData_L_Player_Low_Health.PlayClip(AudioSource_L_Player_Low_Health);
            }
        }
        else
        {
            if (UseLowHealthAudio)
            {
                // Runs on every change at or above the threshold, whether or not the loop is
                // playing.
                AudioSource_L_Player_Low_Health.Stop();
            }
        }
    }

    #region Health Stuff

    private void OnPlayerDownListener(PlayerInterface playerInterface)
    {
        AudioData_O_Player_Down.PlayClip();
        if (UsePlayerDownAudioLoop)
        {
            DidPlaySharedDown = true;
            AudioData_L_Player_Down.PlayClip();
        }

        if (UseLowHealthAudio)
        {
            // The low-health loop is silenced while the player is down.
            AudioSource_L_Player_Low_Health.Stop();
        }
    }

    private void OnPlayerReviveListener()
    {
        if (UsePlayerDownAudioLoop)
        {
            DidPlaySharedDown = false;
            AudioData_L_Player_Down.StopShared();
        }

        AudioData_O_Player_Revive.PlayClip();

        // The next hit after revive plays a hurt sound whatever its size.
        _lastHurtHealthDifferenceSound = float.MaxValue;
    }

    private void OnShieldBreakListener(StatSystem.DestroyableStatEntity entity)
    {
        AudioData_O_Shield_Break.PlayClip();
    }

    private void OnShieldStartChargingListener(StatSystem.DestroyableStatEntity entity)
    {
        // Only the recharge start and full sounds depend on UseShieldRechargeAudio; the break
        // sound always plays.
        if (!UseShieldRechargeAudio) return;
        AudioData_O_Shield_Recharge_Start.PlayClip();
        AudioData_L_Shield_Recharge.PlayClip(AudioSource_L_Shield_Recharge);
    }

    private void OnShieldEndedChargingFullListener(StatSystem.DestroyableStatEntity entity)
    {
        if (!UseShieldRechargeAudio) return;
        AudioData_O_Shield_Recharge_Full.PlayClip();
        AudioSource_L_Shield_Recharge.Stop();
    }

    private void OnShieldChangedListener(StatSystem.DestroyableStatEntity entity, float oldValue, float newValue)
    {
        if (newValue < oldValue)
        {
            // Any drop in shield cuts off the recharge loop, even if the drop is too small to play
            // a damage sound.
            if (UseShieldRechargeAudio && AudioSource_L_Shield_Recharge.isPlaying)
            {
                AudioSource_L_Shield_Recharge.Stop();
            }

            if (UseShieldChangeWithTimeout)
            {
                // Uses unscaled real time, so the timeout still runs while timeScale is zero. With
                // ChangeTimeout 0.35 and a last sound at 10.0, a hit at 10.2 is silent and a hit
                // at 10.35 plays.
                if (_lastTime + ChangeTimeout <= Time.realtimeSinceStartup)
                {
                    _lastTime = Time.realtimeSinceStartup;

                    AudioData_O_Shield_Damage.PlayClip();
                }
            }
            else if (oldValue - newValue > HurtShieldDifferenceThreshold)
            {
                // Without the timeout, a single drop must exceed HurtShieldDifferenceThreshold:
                // with threshold 2, 5 → 2 plays and 5 → 4 does not. Unlike health, no running
                // reference value is kept.
                AudioData_O_Shield_Damage.PlayClip();
            }
        }
    }

    public void Cache(TargetInterface ownerInterface)
    {
        // A direct cast, so it throws if the owner is not a PlayerInterface.
        _playerInterface = (PlayerInterface)ownerInterface;

        if (UseShieldChangeWithTimeout)
        {
            // Setting the last time to minus the timeout lets the very first shield hit play, even
            // at realtimeSinceStartup 0: −0.35 + 0.35 ≤ 0.
            _lastTime = -ChangeTimeout;
        }

        // Death is subscribed here, while every other listener is added later in SetupAudio.
        _playerInterface.OnPlayerDie.AddListener(OnPlayerDieListener);
    }

    #endregion Health Stuff

    #region Mobility Stuff

    private void OnEntityBoostListener()
    {
        AudioData_MOV_O_nitro.PlayClip();
    }

    private void OnEntityBoostFailedOnCooldownListener()
    {
        AudioData_MOV_O_nitro_on_cooldown.PlayClip();
    }

    private void OnCurrentBoostCooldownStatChangedListener(StatSystem.NonConsumableStat stat, float oldValue, float newValue)
    {
        // Plays only on the change that crosses from a positive cooldown to zero or below, for
        // example 0.2 → 0. Later changes that stay at or below zero stay silent.
        if (oldValue > 0f && newValue <= 0f)
        {
            AudioData_MOV_O_nitro_ready.PlayClip();
        }
    }

    #endregion Mobility Stuff

    #region Misc Status Stuff

    private void OnPlayerDieListener(PlayerInterface playerInterface, DestroyPlayerEntityReasonType reason)
    {
        // The loop is stopped only if this component started it.
        if (UsePlayerDownAudioLoop && DidPlaySharedDown)
        {
            DidPlaySharedDown = false;
            AudioData_L_Player_Down.StopShared();
        }
    }

    private void OnIsHiddenChangedListener(StatSystem.DestroyableStatEntity entity, bool value)
    {
        if (value)
        {
            AudioData_PUP_O_hidden_start.PlayClip();
        }
        else
        {
            AudioData_PUP_O_hidden_end.PlayClip();
        }
    }

    private void OnIsInvulnerableChangedListener(StatSystem.DestroyableStatEntity entity, bool value)
    {
        if (value)
        {
            AudioData_PUP_O_invulnerable_start.PlayClip();
        }
        else
        {
            AudioData_PUP_O_invulnerable_end.PlayClip();
        }
    }

    #endregion Misc Status Stuff

    #region Weapon Stuff

    private void OnAttemptFireOutOfAmmoListener()
    {
        AudioData_UI_O_out_of_ammo.PlayClip();
    }

    private void OnWeaponChangedListener()
    {
        AudioData_UI_O_weapon_switch.PlayClip();
    }

    #endregion Weapon Stuff

    #region Ability Stuff

    private void OnActiveAbilityAppliedListener(AbstractActiveAbility ability)
    {
        AudioData_O_active_ability_activated.PlayClip();
    }

    private void OnActiveAbilityReadyListener(AbstractActiveAbility ability)
    {
        AudioData_O_active_ability_ready.PlayClip();
    }

    private void OnActiveAbilityFailedToApplyListener(AbstractActiveAbility ability)
    {
        AudioData_O_active_ability_on_cooldown.PlayClip();
    }

    #endregion Ability Stuff

    private void SetupAudio()
    {
        // Relies on _playerInterface, which Cache sets.
        _playerInterface.OnPlayerDown.AddListener(OnPlayerDownListener);
        _playerInterface.OnPlayerRevive.AddListener(OnPlayerReviveListener);
        _playerInterface.DestroyableStatEntity.OnHealthChanged.AddListener(OnHealthChangedListener);

        AudioData_O_Player_Spawn.PlayClip();

        _playerInterface.PlayerEntity.OnShieldBreak.AddListener(OnShieldBreakListener);
        _playerInterface.PlayerEntity.OnShieldChargingStarted.AddListener(OnShieldStartChargingListener);
        _playerInterface.PlayerEntity.OnShieldChargingEndedFull.AddListener(OnShieldEndedChargingFullListener);
        _playerInterface.PlayerEntity.OnShieldChanged.AddListener(OnShieldChangedListener);

        _playerInterface.PlayerWeaponSystemManager.OnWeaponChanged.AddListener(OnWeaponChangedListener);
        _playerInterface.PlayerWeaponSystemManager.OnAttemptFireOutOfAmmo.AddListener(OnAttemptFireOutOfAmmoListener);

        _playerInterface.PlayerEntity.OnIsInvulnerableChanged.AddListener(OnIsInvulnerableChangedListener);
        _playerInterface.PlayerEntity.OnIsHiddenChanged.AddListener(OnIsHiddenChangedListener);

        _playerInterface.EntityMovement.OnEntityBoost.AddListener(OnEntityBoostListener);
        _playerInterface.PlayerEntity.BoostCooldownStat.OnCurrentValueChanged.AddListener(OnCurrentBoostCooldownStatChangedListener);
        // The cooldown-failure listeners are subscribed only when their clips are assigned, so an
        // empty slot never reaches PlayClip.
        if (AudioData_MOV_O_nitro_on_cooldown != null)
        {
            _playerInterface.EntityMovement.OnEntityBoostFailedOnCooldown.AddListener(OnEntityBoostFailedOnCooldownListener);
        }

        _playerInterface.ActiveAbilityController.OnActiveAbilityApplied.AddListener(OnActiveAbilityAppliedListener);
        _playerInterface.ActiveAbilityController.OnActiveAbilityCooldownExpired.AddListener(OnActiveAbilityReadyListener);
        if (AudioData_O_active_ability_on_cooldown != null)
        {
            _playerInterface.ActiveAbilityController.OnActiveAbilitFailedToApply.AddListener(OnActiveAbilityFailedToApplyListener);
        }

        _playerInterface.PlayerWeaponComponentManager.OnSelectedSlotIndexChanged.AddListener(OnSelectedSlotIndexChangedListener);
        _playerInterface.PlayerWeaponComponentManager.OnNextWeaponPart.AddListener(OnChangeWeaponPartListener);
        _playerInterface.PlayerWeaponComponentManager.OnPreviousWeaponPart.AddListener(OnChangeWeaponPartListener);
        _playerInterface.PlayerWeaponComponentManager.OnWeaponPartNotChanged.AddListener(OnWeaponPartNotChangedListener);
        _playerInterface.PlayerWeaponComponentManager.OnWeaponComponentBreak.AddListener(OnWeaponComponentBreakListener);
    }

    private void OnWeaponComponentBreakListener(WeaponComponent c)
    {
        AudioData_UI_O_weapon_component_break.PlayClip();
    }

    private void OnWeaponPartNotChangedListener(int slotIndex)
    {
        AudioData_UI_O_PartNotAvailable.PlayClip();
    }

    private void OnChangeWeaponPartListener(int slotIndex)
    {
        AudioData_UI_O_PartSwitch.PlayClip();
    }

    private void OnSelectedSlotIndexChangedListener(int oldIndex, int newIndex)
    {
        // No slot-switch sound plays during player setup, or when the new index is −2.
        if (_playerInterface.IsInSetup || newIndex == -2) return;

        AudioData_UI_O_SlotSwitch.PlayClip();
    }

    private void OnApplicationQuit()
    {
        // On application quit, Unity calls OnApplicationQuit before OnDestroy, so this flag lets
        // OnDestroy tell a quit apart from a normal destruction.
        _isQuitting = true;
    }

    private void OnDestroy()
    {
        // On quit, neither the down-loop stop nor the dead sound runs.
        if (!_isQuitting)
        {
            //Remember to turn it off, so it will start at zero next level
            if (UsePlayerDownAudioLoop && DidPlaySharedDown)
            {
                AudioData_L_Player_Down.StopShared();
                DidPlaySharedDown = false;
            }

            // The dead sound plays when the player object is destroyed, except while the game
            // state is GameStateLoading.
            if (!(GameLogic.Instance.CurrentState is GameStateLoading))
                AudioData_O_Player_Dead.PlayClip();
        }
    }

    #region IInterfaceInitializable Members

    public void OnSetup()
    {
        SetupAudio();
    }

    /// <summary>
    /// OnReset, OnStart and OnStop have no audio work; every listener is attached in Cache and
    /// OnSetup.
    /// </summary>
    public void OnReset()
    {
    }

    public void OnStart()
    {
    }

    public void OnStop()
    {
    }

    #endregion IInterfaceInitializable Members
}
