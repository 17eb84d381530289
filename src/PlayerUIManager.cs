/*
 * Keeps one player's HUD canvas in step with that player's entity: health, shield and
 * boost-cooldown readouts, hurt and low-health tweens, invulnerable, hidden, down and dead
 * markers, the active ability, the pilot image and the weapon and passive displays. Setup
 * subscribes to the entity's stat and state events and pushes every current value once, so the HUD
 * is correct before the first event fires. Unsetup removes the same listeners and relies on state
 * cached by Setup, so it must get the same entity. Health, shield and boost stats share one pair
 * of stat listeners, which route each change by StatType through UpdateValues.
 */
using UnityEngine;
using System.Collections.Generic;
using StatSystem;
using UnityEngine.UI;

public class PlayerUIManager : MonoBehaviour
{
    public static string Infinity = "∞";

    public Canvas MainCanvas;

    [Header("Health And Shield Display")]
    public UISliderTextDisplay HealthSliderText;
    public UISliderTextDisplay ShieldSliderText;

    [Header("Nitro Display")]
    public UINitroCooldownDisplay NitroDisplay;

    /// <summary>
    /// Cached by Setup; HandleRevived reads health from it.
    /// </summary>
    private PlayerWeaponSystemManager _weaponManager;
    private PlayerEntity _playerEntity;
    /// <summary>
    /// Found under the entity during Setup and reused by Unsetup to detach, so Unsetup depends on
    /// Setup having run first.
    /// </summary>
    private ActiveAbilityController _activeAbilityController;

    [Header("Down Display")]
    public GameObject DownMarkerObject;
    public Text DownTimerText;

    [Header("Dead Display")]
    public GameObject DeadMarkerObject;

    [Header("Active Ability Display")]
    public UIActiveAbilityDisplay ActiveAbilityDisplay;

    [Header("Hidden Display")]
    public GameObject HiddenDisplayParent;

    [Header("Debug And State")]
    public bool IsSetup;

    [Header("Player Low Health Blink Effect")]
    public SinglePhaseTweenColorGraphic LowHealthBlinkTween;

    /// <summary>
    /// Lag targets are fractions from 0 to 1 of current over final value, not raw stat amounts.
    /// </summary>
    public UISliderLagValue HealthLagValue;
    public UISliderLagValue ShieldLagValue;

    [Header("Invulnerable Display")]
    public List<UIColorOverride> InvulnerableColorOverrides = new List<UIColorOverride>();
    public List<UIImageSwitchSprite> InvulnerableImageSwitchSprite = new List<UIImageSwitchSprite>();
    public List<UIColorOverride> DownColorOverrides = new List<UIColorOverride>();
    public List<UIColorOverride> DeadColorOverrides = new List<UIColorOverride>();

    [Header("New Component System")]
    public PlayerWeaponComponentUIManager PlayerWeaponComponentUIManager;

    [Header("Avatar / Pilot Display")]
    public UIPilotDisplay PilotDisplay;

    [Header("Passive Abilities")]
    public UIPassiveAbilityDisplay PassiveAbilityDisplay;

    private PlayerData _myPlayerData;

    [Header("Player Color")]
    public List<Graphic> GraphicsInPlayerColorList = new List<Graphic>();

    [Header("Player Hurt Effects")]
    public List<SinglePhaseTweenColorGraphic> HealthHurtTweens = new List<SinglePhaseTweenColorGraphic>();

    public List<SinglePhaseTweenColorGraphic> ShieldHurtTweens = new List<SinglePhaseTweenColorGraphic>();

    [Header("Health Fill Lagging Sliders")]
    public bool UseStatSliderLag = true;

    private void StartHealthHurtTweens()
    {
        for (int i = 0; i < HealthHurtTweens.Count; i++)
        {
            HealthHurtTweens[i].StartTween();
        }
    }

    private void StartShieldHurtTweens()
    {
        for (int i = 0; i < ShieldHurtTweens.Count; i++)
        {
            ShieldHurtTweens[i].StartTween();
        }
    }

    private void SetLowHealthBlinkActive(bool active)
    {
        // Turning the blink off also snaps the graphic back to its reset state, so a blink stopped
        // mid-phase does not stay frozen in a half-tinted colour.
        if (active)
        {
            LowHealthBlinkTween.StartTween();
        }
        else
        {
            LowHealthBlinkTween.StopTween();
            //hard reset in case the UI is broken
            LowHealthBlinkTween.ResetInstantCustom();
        }
    }

    /// <summary>
    /// Keeps the down-timer listener from being added twice when the down marker is set on
    /// repeatedly.
    /// </summary>
    private bool _isSubscribedOnTimer;

    private void OnEnable()
    {
        // Re-applies the global show-UI setting each time the component is enabled, because the
        // setting may have changed while it was disabled.
        SetUIActive(RuntimeGameplaySettings.Instance.ShowGameplayUI);
    }

    public void SetUIActive(bool value)
    {
        // Writes the canvas flag only when it differs from the requested value.
        if (MainCanvas.enabled != value)
            MainCanvas.enabled = value;
    }

    public void SetupPilotDisplayUI()
    {
        PilotDisplay.SetPilotImage(_myPlayerData);
    }

    public void Setup(PlayerData playerData, PlayerEntity playerEntity)
    {
        SetUIActive(RuntimeGameplaySettings.Instance.ShowGameplayUI);

        IsSetup = true;

        _myPlayerData = playerData;

        // The player's HUD tint is the ship trail colour indexed by PlayerID, so the ID must be a
        // valid index into ShipTrailColors.
        Color color = ShipDataManager.Instance.ShipTrailColors[playerData.PlayerID];

        for (int i = 0; i < GraphicsInPlayerColorList.Count; i++)
        {
            GraphicsInPlayerColorList[i].color = color;
        }

        _playerEntity = playerEntity;

        // The cast assumes the entity stores health as a ConsumableStat; the same two listeners
        // serve all three stats and tell them apart by StatType.
        ConsumableStat healthStat = (ConsumableStat)playerEntity.GetStatOfType(StatType.Health);
        healthStat.OnFinalValueChanged.AddListener(OnFinalValueChangedListener);
        healthStat.OnCurrentValueChanged.AddListener(OnCurrentValueChangedListener);

        ConsumableStat shieldStat = (ConsumableStat)playerEntity.GetStatOfType(StatType.Shield);
        shieldStat.OnFinalValueChanged.AddListener(OnFinalValueChangedListener);
        shieldStat.OnCurrentValueChanged.AddListener(OnCurrentValueChangedListener);

        ConsumableStat boostStat = (ConsumableStat)playerEntity.GetStatOfType(StatType.BoostCooldownTime);
        boostStat.OnFinalValueChanged.AddListener(OnFinalValueChangedListener);
        boostStat.OnCurrentValueChanged.AddListener(OnCurrentValueChangedListener);

        HealthSliderText.UpdateValue(healthStat.CurrentValue, healthStat.FinalValue);
        ShieldSliderText.UpdateValue(shieldStat.CurrentValue, shieldStat.FinalValue);
        // The nitro display shows the elapsed part of the cooldown, e.g. final 5 and current 2
        // gives 3 of 5.
        NitroDisplay.UpdateValue(boostStat.FinalValue - boostStat.CurrentValue, boostStat.FinalValue);

        // The lag sliders are snapped straight to the current fraction here, so they do not
        // animate in from a stale value.
        HealthLagValue.SetNewTargetValue(healthStat.CurrentValue / healthStat.FinalValue, immediate: true);
        ShieldLagValue.SetNewTargetValue(shieldStat.CurrentValue / shieldStat.FinalValue, immediate: true);

        playerEntity.OnIsInvulnerableChanged.AddListener(OnInvulnerableChanged);
        // Calling the handler directly applies the entity's present invulnerability state, since
        // the event only fires on later changes.
        OnInvulnerableChanged(playerEntity, playerEntity.IsInvulnerable);

        _activeAbilityController = _playerEntity.GetComponentInChildren<ActiveAbilityController>();

        // The ability display is only set up when an ability already exists; later swaps arrive
        // through OnActiveAbilityChanged.
        if (_activeAbilityController.CurrentActiveAbility != null)
            ActiveAbilityDisplay.Setup(_activeAbilityController);

        _activeAbilityController.OnActiveAbilityChanged.AddListener(OnActiveAbilityChanged);

        playerEntity.OnIsHiddenChanged.AddListener(OnIsHiddenChanged);
        // As with invulnerability, the hidden state is applied once by hand.
        OnIsHiddenChanged(playerEntity, playerEntity.IsHidden);

        SetupPilotDisplayUI();
        // Both markers start cleared; SetPlayerDownMarker reads _myPlayerData, so it can only run
        // after that field is assigned above.
        SetPlayerDeadMarker(false);
        SetPlayerDownMarker(false);

        // The weapon-component and passive-ability displays are driven by the PlayerInterface
        // found on the entity or one of its parents.
        var playerInterface = playerEntity.GetComponentInParent<PlayerInterface>();

        PlayerWeaponComponentUIManager.Setup(playerInterface);

        PassiveAbilityDisplay.Setup(playerInterface);
    }

    private void OnDownTimerUpdate(float timeRemaining)
    {
        // Shows the remaining time with one decimal, e.g. 3.14 becomes "3.1".
        DownTimerText.text = timeRemaining.ToString("F1");
    }

    private void OnIsHiddenChanged(DestroyableStatEntity entity, bool isChanged)
    {
        if (HiddenDisplayParent != null)
            HiddenDisplayParent.SetActive(isChanged);
        else
            Debug.LogError("PlayerUI - HiddenDisplayParent is null", gameObject);
    }

    private void OnActiveAbilityChanged(AbstractActiveAbility oldAbility, AbstractActiveAbility newAbility)
    {
        // Rebuilds the display from the controller's current ability whenever it changes; old and
        // new ability arguments are not used.
        ActiveAbilityDisplay.Setup(_activeAbilityController);
    }

    public void Unsetup(PlayerData playerData, PlayerEntity playerEntity)
    {

        Debug.Log("Unsetup " + IsSetup);

        // Returns without doing anything if Setup has not run or Unsetup already ran.
        if (!IsSetup)
            return;
        IsSetup = false;

        ConsumableStat healthStat = (ConsumableStat)playerEntity.GetStatOfType(StatType.Health);
        healthStat.OnFinalValueChanged.RemoveListener(OnFinalValueChangedListener);
        healthStat.OnCurrentValueChanged.RemoveListener(OnCurrentValueChangedListener);

        ConsumableStat shieldStat = (ConsumableStat)playerEntity.GetStatOfType(StatType.Shield);
        shieldStat.OnFinalValueChanged.RemoveListener(OnFinalValueChangedListener);
        shieldStat.OnCurrentValueChanged.RemoveListener(OnCurrentValueChangedListener);

        ConsumableStat boostStat = (ConsumableStat)playerEntity.GetStatOfType(StatType.BoostCooldownTime);
        boostStat.OnFinalValueChanged.RemoveListener(OnFinalValueChangedListener);
        boostStat.OnCurrentValueChanged.RemoveListener(OnCurrentValueChangedListener);

        playerEntity.OnIsInvulnerableChanged.RemoveListener(OnInvulnerableChanged);

        if (_activeAbilityController.CurrentActiveAbility != null)
            ActiveAbilityDisplay.Unsetup(_activeAbilityController);

        _activeAbilityController.OnActiveAbilityChanged.RemoveListener(OnActiveAbilityChanged);

        playerEntity.OnIsHiddenChanged.RemoveListener(OnIsHiddenChanged);

        var playerInterface = playerEntity.GetComponentInParent<PlayerInterface>();

        PlayerWeaponComponentUIManager.Unsetup(playerInterface);

        PassiveAbilityDisplay.Unsetup(playerInterface);
    }

    public void SetPlayerDownMarker(bool state)
    {
        if (DownMarkerObject != null)
            DownMarkerObject.SetActive(state);

        for (int i = 0; i < DownColorOverrides.Count; i++)
        {
            DownColorOverrides[i].SetOverride(state);
        }

        // The countdown text appears only while the session timer has time left (zero or more);
        // otherwise it is hidden and the subscription is left as it is.
        if (_myPlayerData.SessionData.Timer.RemainingTime >= 0)
        {
            if (DownTimerText.gameObject.activeSelf == false)
                DownTimerText.gameObject.SetActive(true);

            if (state)
            {
                // Subscribes when the player goes down and unsubscribes when the marker is
                // cleared, each only once per transition.
                if (!_isSubscribedOnTimer)
                {
                    _myPlayerData.SessionData.Timer.OnUpdate.AddListener(OnDownTimerUpdate);
                    _isSubscribedOnTimer = true;
                }
            }
            else if (_isSubscribedOnTimer)
            {
                _myPlayerData.SessionData.Timer.OnUpdate.RemoveListener(OnDownTimerUpdate);
                _isSubscribedOnTimer = false;
            }
        }
        else if (DownTimerText.gameObject.activeSelf)
        {
            DownTimerText.gameObject.SetActive(false);
        }
    }

    public void SetPlayerDeadMarker(bool state)
    {
        if (DeadMarkerObject != null)
            DeadMarkerObject.SetActive(state);

        for (int i = 0; i < DeadColorOverrides.Count; i++)
        {
            DeadColorOverrides[i].SetOverride(state);
        }
    }

    public void HandleRevived()
    {
        // Only switches the blink on when health is below the low-health fraction; it never
        // switches it off.
        float healthPercentage = _playerEntity.Health / _playerEntity.HealthMax;

        if (healthPercentage < ShipDataManager.Instance.UILowHealthBlinkPercentage)
        {
            SetLowHealthBlinkActive(true);
        }
    }

    private void OnInvulnerableChanged(DestroyableStatEntity entity, bool isInvulnerable)
    {
        // While invulnerable, running hurt flashes are stopped and reset before the invulnerable
        // colours and sprites are applied.
        if (isInvulnerable)
        {
            for (int i = 0; i < HealthHurtTweens.Count; i++)
            {
                var item = HealthHurtTweens[i];
                item.StopTween();
                item.ResetInstant(false);
            }

            for (int i = 0; i < ShieldHurtTweens.Count; i++)
            {
                var item = ShieldHurtTweens[i];
                item.StopTween();
                item.ResetInstant(false);
            }
        }

        for (int i = 0; i < InvulnerableColorOverrides.Count; i++)
        {
            InvulnerableColorOverrides[i].SetOverride(isInvulnerable);
        }

        for (int i = 0; i < InvulnerableImageSwitchSprite.Count; i++)
        {
            InvulnerableImageSwitchSprite[i].SetGraphicsActive(isInvulnerable);
        }
    }

    private void OnFinalValueChangedListener(NonConsumableStat stat, float oldValue, float newValue)
    {
        // Final-value events arrive typed as NonConsumableStat; the cast assumes only the
        // consumable stats subscribed in Setup send them.
        ConsumableStat consumableStat = (ConsumableStat)stat;
        UpdateValues(consumableStat);
    }

    private void OnCurrentValueChangedListener(ConsumableStat stat, float oldValue, float newValue)
    {
        UpdateValues(stat);

        // A drop in current value counts as a hit and starts that stat's hurt flash; boost
        // cooldown drops trigger nothing.
        if(newValue < oldValue)
        {
            if(stat.StatType == StatType.Health)
            {
                //health hurt
                StartHealthHurtTweens();
            }
            else if(stat.StatType == StatType.Shield)
            {
                //shield hurt
                StartShieldHurtTweens();
            }
        }

        if(stat.StatType == StatType.Health)
        {
            // Example: with 20 of 100 health the fraction is 0.2, and with a threshold of 0.25 the
            // blink starts; at 0 the blink is stopped as death.
            float healthPercentage = newValue / stat.FinalValue;

            if(healthPercentage < ShipDataManager.Instance.UILowHealthBlinkPercentage)
            {
                if (healthPercentage <= 0f)
                {
                    //this is dead
                    SetLowHealthBlinkActive(false);
                }
                else
                {
                    SetLowHealthBlinkActive(true);
                }                
            }
            else
            {
                SetLowHealthBlinkActive(false);
            }

            if (UseStatSliderLag)
            {
                // On death both lag bars animate to zero, including the shield bar, whose own stat
                // may not report a change.
                if (newValue <= 0f)
                {
                    //this is dead
                    HealthLagValue.SetNewTargetValue(0f, immediate: false);
                    ShieldLagValue.SetNewTargetValue(0f, immediate: false);
                }
                else if(newValue < oldValue)
                {
                    //this is damage
                    HealthLagValue.SetNewTargetValue(healthPercentage, immediate: true);
                }
                else
                {
                    //this is a heal
                    HealthLagValue.SetNewTargetValue(healthPercentage, immediate: false);
                }
            }
        }

        // Shield follows the same rule: damage snaps the bar and any non-decrease animates it.
        if (UseStatSliderLag)
        {
            if (stat.StatType == StatType.Shield)
            {
                float shieldPercentage = newValue / stat.FinalValue;

                if (newValue < oldValue)
                {
                    //this is damage
                    ShieldLagValue.SetNewTargetValue(shieldPercentage, immediate: true);
                }
                else
                {
                    //this is a heal
                    ShieldLagValue.SetNewTargetValue(shieldPercentage, immediate: false);
                }
            }
        }
    }

    private void UpdateValues(ConsumableStat stat)
    {
        float maxValue = stat.FinalValue;
        float currentValue = stat.CurrentValue;

        switch (stat.StatType)
        {
            case StatType.Health:
                HealthSliderText.UpdateValue(currentValue, maxValue);  
                break;
            case StatType.Shield:
                ShieldSliderText.UpdateValue(currentValue, maxValue);
                break;
            case StatType.BoostCooldownTime:
                // Inverted as in Setup, so the nitro display fills as the cooldown runs down.
                NitroDisplay.UpdateValue(maxValue - currentValue, maxValue);
                break;
            default:
                // Any other stat type only logs a warning.
                Debug.LogWarning("Player UI -- unknown stat update! = " + stat.StatType);
                break;
        }
    }
}
