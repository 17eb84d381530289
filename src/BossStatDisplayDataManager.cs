/*
 * Shows a bound entity's health on a slider and tints UI overrides while that entity is
 * invulnerable. Setup, which the common UI manager calls with whatever data it has, matches the
 * canvas to the gameplay UI setting and registers the static instance. Bind then subscribes to the
 * entity's health and invulnerability events and pushes their current values at once. Unbind, also
 * run on destroy, removes those listeners and clears both references.
 */
using UnityEngine;
using System.Collections.Generic;
using StatSystem;

public class BossStatDisplayDataManager : AbstractDataManager
{
    /// <summary>
    /// Null until Setup has run; afterwards it holds the component whose Setup ran most recently.
    /// </summary>
    private static BossStatDisplayDataManager _instance;

    public Canvas MainCanvas;
    public UISliderTextDisplay HealthSlider;

    private ConsumableStat _healthStat;

    public List<UIColorOverride> InvulnerableUIColorOverrides = new List<UIColorOverride>();

    // Singleton

    public static BossStatDisplayDataManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public override void Setup(AbstractData data)
    {
        if (MainCanvas.enabled != RuntimeGameplaySettings.Instance.ShowGameplayUI)
        {
            MainCanvas.enabled = RuntimeGameplaySettings.Instance.ShowGameplayUI;
        }
        _instance = this;
    }

    public DestroyableStatEntity CurrentlyBound {get; private set;}

    public void Bind(DestroyableStatEntity statEntity)
    {
        CurrentlyBound = statEntity; 

        if (statEntity != null)
        {
            // Health is looked up as a ConsumableStat; if it is missing or of another stat type,
            // the slider is left as it was and no health listener is added.
            _healthStat = statEntity.GetStatOfType(StatType.Health) as ConsumableStat;
            if (_healthStat != null)
            {
                _healthStat.OnCurrentValueChanged.AddListener(OnHealthChanged);
                // Pushes the current values at once, so the slider is correct before any change
                // event fires.
                HealthSlider.UpdateValue(_healthStat.CurrentValue, _healthStat.FinalValue);
            }

            statEntity.OnIsInvulnerableChanged.AddListener(OnIsInvulnerableChangedListener);
            // Calling the listener directly applies the current invulnerable state to the
            // overrides at bind time.
            OnIsInvulnerableChangedListener(statEntity, statEntity.IsInvulnerable);
        }
    }

    public void Unbind()
    {
        if (_healthStat != null)
        {
            _healthStat.OnCurrentValueChanged.RemoveListener(OnHealthChanged);
        }

        if(CurrentlyBound != null)
        {
            CurrentlyBound.OnIsInvulnerableChanged.RemoveListener(OnIsInvulnerableChangedListener); 
        }

        _healthStat = null;
        CurrentlyBound = null; 
    }

    void OnDestroy()
    {  
        Unbind(); 
    }

    /// <summary>
    /// Takes the stat from the event, replacing the cached reference, and redraws from CurrentValue
    /// and FinalValue rather than from the event's old and new values.
    /// </summary>
    void OnHealthChanged(ConsumableStat stat, float oldValue, float newValue)
    {
        _healthStat = stat;

        if (_healthStat != null)
        {
            HealthSlider.UpdateValue(_healthStat.CurrentValue, _healthStat.FinalValue);
        }
        else
        {
            Debug.LogError("Health stat is null?");
        }
    }

    void OnIsInvulnerableChangedListener(DestroyableStatEntity entity, bool isInvulnerable)
    {
        for (int i = 0; i < InvulnerableUIColorOverrides.Count; i++)
        {
            InvulnerableUIColorOverrides[i].SetOverride(isInvulnerable);
        }
    }
}
