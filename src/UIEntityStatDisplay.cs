/*
 * Shows health, shield and energy sliders for one DestroyableStatEntity. Setup subscribes to each
 * shown stat's final-value and current-value events and pushes the current numbers right away;
 * every later event goes through UpdateValues, which picks the slider by StatType. Unsetup removes
 * those listeners, and Setup also registers it on the entity's OnDied. The canvas is enabled only
 * while ShowGameplayUI in RuntimeGameplaySettings allows it, checked on enable, on Setup and on
 * SetVisible(true). Invulnerability changes switch the color overrides.
 */
using System.Collections.Generic;
using StatSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIEntityStatDisplay : MonoBehaviour //destroyable entity stat display
{
    public Canvas MainCanvas;
    public UISliderTextDisplay HealthSliderText;
    public UISliderTextDisplay ShieldSliderText;
    public GameObject ShieldParentObject;

    [Header("Properties for custom stat ui")]
    public UISliderTextDisplay EnergySliderText;

    /// <summary>
    /// Only written by SetVisible; the canvas state itself is what shows or hides the panel.
    /// </summary>
    private bool _isVisible;

    /// <summary>
    /// Each entry is told the invulnerable state on every change and once during Setup.
    /// </summary>
    public List<UIColorOverride> InvulnerableUIColorOverrides = new List<UIColorOverride>();

    /// <summary>
    /// The energy slider is shown only when the entity has an energy stat and is hidden otherwise,
    /// so each Setup sets its visibility either way.
    /// </summary>
    private void SetupDynamicStatSliders(DestroyableStatEntity statEntity)
    {
        // Energy
        if (statEntity.HasStatType(StatType.Energy))
        {
            // The cast expects the energy stat to be a ConsumableStat; any other stat type throws
            // InvalidCastException here.
            var stat = (ConsumableStat)statEntity.GetStatOfType(StatType.Energy);
            SetupStatSlider(stat, EnergySliderText);
            EnergySliderText.gameObject.SetActive(true);
        }
        else
        {
            EnergySliderText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only removes listeners; the energy slider keeps its last active state until the next Setup.
    /// </summary>
    private void UnsetupDynamicStatSliders(DestroyableStatEntity statEntity)
    {
        if (statEntity.HasStatType(StatType.Energy))
        {
            UnsetupStat((ConsumableStat)statEntity.GetStatOfType(StatType.Energy));
        }
    }

    /// <summary>
    /// Subscribes first, then writes the current values, so the slider is correct before any change
    /// event fires.
    /// </summary>
    private void SetupStatSlider(ConsumableStat stat, UISliderTextDisplay sliderText)
    {
        stat.OnFinalValueChanged.AddListener(OnFinalValueChangedListener);
        stat.OnCurrentValueChanged.AddListener(OnCurrentValueChangedListener);
        sliderText.UpdateValue(stat.CurrentValue, stat.FinalValue);
    }

    private void UnsetupStat(ConsumableStat stat)
    {
        stat.OnFinalValueChanged.RemoveListener(OnFinalValueChangedListener);
        stat.OnCurrentValueChanged.RemoveListener(OnCurrentValueChangedListener);
    }
    

    /// <summary>
    /// Keeps the canvas in step with the global gameplay-UI switch each time the object is enabled;
    /// the comparison skips assigning an unchanged value.
    /// </summary>
    void OnEnable()
    {
        if (MainCanvas.enabled != RuntimeGameplaySettings.Instance.ShowGameplayUI)
        {
            MainCanvas.enabled = RuntimeGameplaySettings.Instance.ShowGameplayUI;
        }
    }

    public void Setup(DestroyableStatEntity statEntity)
    {
        if (MainCanvas.enabled != RuntimeGameplaySettings.Instance.ShowGameplayUI)
        {
            MainCanvas.enabled = RuntimeGameplaySettings.Instance.ShowGameplayUI;
        }

        // Health is required: the stat is cast and used without a null check.
        var healthStat = (ConsumableStat)statEntity.GetStatOfType(StatType.Health);
        healthStat.OnFinalValueChanged.AddListener(OnFinalValueChangedListener);
        healthStat.OnCurrentValueChanged.AddListener(OnCurrentValueChangedListener);
        HealthSliderText.UpdateValue(healthStat.CurrentValue, healthStat.FinalValue);

        var shieldStat = statEntity.ShieldStat;
        // The shield is shown only when the stat exists and its BaseValue is above 0; for example,
        // BaseValue 0 hides it and logs a warning, and a missing stat hides it silently.
        if (shieldStat != null && shieldStat.BaseValue > 0)
        {
            shieldStat.OnFinalValueChanged.AddListener(OnFinalValueChangedListener);
            shieldStat.OnCurrentValueChanged.AddListener(OnCurrentValueChangedListener);
            ShieldSliderText.UpdateValue(shieldStat.CurrentValue, shieldStat.FinalValue);
            ShieldSliderText.gameObject.SetActive(true);
            ShieldParentObject.SetActive(true);
        }
        else
        {
            // Only the parent is hidden here, while the shown branch activates both ShieldSliderText
            // and the parent.
            ShieldParentObject.SetActive(false);
            
            if (shieldStat != null) //there is a shield but its value is 0
            {
                // The log names the entity's parent if it has one, otherwise the entity itself,
                // and passes that object as context so the log entry points at it in the editor.
                Debug.LogWarning("Shield stat value is 0 on "+(statEntity.transform.parent == null ? statEntity.gameObject.name : statEntity.transform.parent.name), statEntity.transform.parent == null ? statEntity.gameObject : statEntity.transform.parent.gameObject);    
            }
            
        }

        // Dying calls Unsetup, which removes this listener and the stat listeners.
        statEntity.OnDied.AddListener(Unsetup);
        
        statEntity.OnIsInvulnerableChanged.AddListener(OnIsInvulnerableChangedListener);
        // Called once directly so the overrides match the current state before any change event.
        OnIsInvulnerableChangedListener(statEntity, statEntity.IsInvulnerable);

        SetupDynamicStatSliders(statEntity);
    }

    //This set visible is set by the event / setter in UILinkerEntityStatDisplay, which handles differences between different events/entities for when it should show
    public void SetVisible(bool v)
    {
        _isVisible = v;
        
        // Being visible still defers to ShowGameplayUI, so SetVisible(true) cannot show the canvas
        // while gameplay UI is turned off.
        if (_isVisible)
        {
            MainCanvas.enabled = RuntimeGameplaySettings.Instance.ShowGameplayUI;
        }
        else
        {
            MainCanvas.enabled = false;
        }
    }

    private void OnIsInvulnerableChangedListener(DestroyableStatEntity entity, bool isInvulnerable)
    {
        //itr
        for (int i = 0; i < InvulnerableUIColorOverrides.Count; i++)
        {
            InvulnerableUIColorOverrides[i].SetOverride(isInvulnerable);
        }
    }

    /// <summary>
    /// Removes the listeners Setup added. Shield listeners are removed whenever the entity has a
    /// shield stat, including the zero-base case where Setup did not add them.
    /// </summary>
    public void Unsetup(DestroyableStatEntity statEntity)
    {
        statEntity.OnDied.RemoveListener(Unsetup);

        var healthStat = (ConsumableStat)statEntity.GetStatOfType(StatType.Health);
        healthStat.OnFinalValueChanged.RemoveListener(OnFinalValueChangedListener);
        healthStat.OnCurrentValueChanged.RemoveListener(OnCurrentValueChangedListener);

        if (statEntity.HasStatType(StatType.Shield))
        {
            var shieldStat = (ConsumableStat)statEntity.GetStatOfType(StatType.Shield);
            shieldStat.OnFinalValueChanged.RemoveListener(OnFinalValueChangedListener);
            shieldStat.OnCurrentValueChanged.RemoveListener(OnCurrentValueChangedListener);
        }
        
        UnsetupDynamicStatSliders(statEntity);
    }


    /// <summary>
    /// Final-value events carry a NonConsumableStat, which is cast back; only consumable stats are
    /// subscribed in this class.
    /// </summary>
    private void OnFinalValueChangedListener(NonConsumableStat stat, float oldValue, float newValue)
    {
        var consumableStat = (ConsumableStat)stat;
        UpdateValues(consumableStat);
    }

    private void OnCurrentValueChangedListener(ConsumableStat stat, float oldValue, float newValue)
    {
        UpdateValues(stat);
    }

    /// <summary>
    /// Both listeners end here; the slider is chosen by StatType, and stat types other than health,
    /// shield and energy are ignored.
    /// </summary>
    private void UpdateValues(ConsumableStat stat)
    {
        float maxValue = stat.FinalValue;
        float currentValue = stat.CurrentValue;

        switch (stat.StatType)
        {
            case StatType.Health:
                HealthSliderText.UpdateValue(currentValue, maxValue); //health is always visible
                break;
            case StatType.Shield:
                ShieldSliderText.UpdateValue(currentValue, maxValue);
                break;
            case StatType.Energy:
                EnergySliderText.UpdateValue(currentValue, maxValue);
                break;
        }
    }
}
