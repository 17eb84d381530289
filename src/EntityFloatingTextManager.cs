/*
 * Turns stat changes reported by buffs on an entity into short floating texts such as "+17% <stat>
 * on 5 Sec", spawned above the entity through the world-space floating text manager. Cache stores
 * the owner's entity interface and subscribes to the instant and hold-over-time buff events. Every
 * listener checks CanShowTexts and _didSetup first, so the subscriptions can stay in place while
 * OnReset and OnSetup switch output off and on. All listeners share one StringBuilder, which is
 * emptied before each message is built. A buff's pickup data can supply a color; a buff with no
 * pickup data can instead use UnknownBuffSourceColor.
 */
using System.Collections.Generic;
using System.Text;
using StatSystem;
using UnityEngine;
using UnityEngine.Serialization;

public class EntityFloatingTextManager : PoolSpawnedMonoBehaviour, IInterfaceInitializable
{
    /// <summary>
    /// Only buffs on these stat types produce text; buffs on other stats are ignored.
    /// </summary>
    [Header("For Buff Changes")]
    public List<StatType> AcceptableStatTypes = new List<StatType>()
    {
        StatType.Health, StatType.Shield,
        StatType.CrystalAmmo, StatType.ExplosiveAmmo, StatType.ProjectileAmmo, StatType.WaveAmmo, //ammo
    };

    /// <summary>
    /// Changes whose absolute size is below this are not shown. The check runs on the raw value,
    /// before percentage stats are scaled by 100.
    /// </summary>
    public float ValueChangedDisplayThreshold = 1.0f;

    public bool OverrideUnknownBuffSourceColor = true;

    public Color UnknownBuffSourceColor = Color.white;

    protected EntityInterface _entityInterface;

    /// <summary>
    /// Set by OnSetup and cleared by OnReset. While false, events still arrive but no text is
    /// spawned.
    /// </summary>
    protected bool _didSetup = false;

    protected StringBuilder _builder = new StringBuilder();

    public bool LogInvalidBuffs = false;

    public bool CanShowTexts = true;

    //event setup - note: seperate from OnSetup(), because we need to setup before the entity is alive
    protected virtual void SetupEvents()
    {
        //subscribe to changes in stats
        _entityInterface.DestroyableStatEntity.OnBuffInstantApplied.AddListener(OnBuffInstantAppliedListener);
        // Subscribing here, inside Cache, lets the listeners be in place before OnSetup marks the
        // entity as set up.
        _entityInterface.DestroyableStatEntity.OnBuffHoldOverTimeApplied.AddListener(OnBuffHoldOverTimeAppliedListener);
    }

    //listener
    private void OnSpecificStatChangedListener(NonConsumableStat stat, float oldValue, float newValue)
    {
        if (CanShowTexts && _didSetup)
        {
            float delta = newValue - oldValue;

            if (Mathf.Abs(delta) >= ValueChangedDisplayThreshold)
                    
            {
                //clear
                if (_builder == null) _builder = new StringBuilder();
                else _builder.Remove(0, _builder.Length);

                if (delta > 0.0f) _builder.Append("+");

                // Rounds toward zero, so a delta of 2.7 shows "+2" and -2.7 shows "-2".
                _builder.Append((delta > 0.0f ? Mathf.FloorToInt(delta) : Mathf.CeilToInt(delta)).ToString());
                _builder.Append(" ");
                _builder.Append(StatTypeConsumabilityMap.Instance.GetDisplayNameForType(stat.StatType));
                
                    
                WorldSpaceFloatingTextManager.Instance.SpawnText(_entityInterface.ObjectTransform, true, _builder.ToString());
            }
        }
    }

    private void OnBuffHoldOverTimeAppliedListener(Buff buff, float delta)
    {
        if (CanShowTexts && _didSetup && AcceptableStatTypes.Contains(buff.StatType))
        {
            // A hold-over-time buff with zero or negative duration shows no text. It is logged
            // only when LogInvalidBuffs is set.
            if (buff.Duration > 0.0f)
            {
                if (Mathf.Abs(delta) >= ValueChangedDisplayThreshold)

                {
                    //clear
                    if (_builder == null) _builder = new StringBuilder();
                    else _builder.Remove(0, _builder.Length);

                    if (delta > 0.0f) _builder.Append("+");

                    
                    bool isPercentage = StatTypeConsumabilityMap.Instance.GetDataForType(buff.StatType).IsPercentage;
                    if (isPercentage)
                    {
                        // Example: a percentage stat with delta 0.17 becomes 17, which is later
                        // printed as "+17%".
                        delta *= 100.0f; //for display purposes, we want to show integers instead of decimals, aka 17% instead of 0.17%
                    }

                    // Truncates toward zero, like the stat-change listener. The instant listener
                    // rounds instead.
                    _builder.Append((delta > 0.0f ? Mathf.FloorToInt(delta) : Mathf.CeilToInt(delta)).ToString());

                    if (isPercentage)
                    {
                        _builder.Append("%");
                    }

                    _builder.Append(" ");
                    _builder.Append(StatTypeConsumabilityMap.Instance.GetDisplayNameForType(buff.StatType));


                    _builder.Append(" on ");
                    // The "0" format rounds the duration to whole seconds, so 4.6 prints as "5".
                    _builder.Append(buff.Duration.ToString("0"));
                    _builder.Append(" Sec");

                    //special color for buff
                    BuffPickupData data = BuffDataManager.Instance.GetBuffPickupDataByID(buff.ID);

                    // A buff whose ID has pickup data uses that data's color only when
                    // DoOverrideColor is set. Otherwise the manager's default color is used.
                    if (data)
                    {
                        //use data
                        if (data.DoOverrideColor)
                        {
                            WorldSpaceFloatingTextManager.Instance.SpawnText(_entityInterface.ObjectTransform, true, _builder.ToString(), data.OverrideColor);
                        }
                        else
                        {
                            WorldSpaceFloatingTextManager.Instance.SpawnText(_entityInterface.ObjectTransform, true, _builder.ToString());
                        }
                    }
                    else
                    {
                        // Unlike the instant listener, this branch logs a warning for every
                        // unknown buff ID before spawning.
                        Debug.LogWarning("Pickup data is null - unknown source buff with ID \"" + buff.ID + "\"");

                        if (OverrideUnknownBuffSourceColor)
                        {
                            WorldSpaceFloatingTextManager.Instance.SpawnText(_entityInterface.ObjectTransform, true, _builder.ToString(), UnknownBuffSourceColor);
                        }
                        else
                        {
                            WorldSpaceFloatingTextManager.Instance.SpawnText(_entityInterface.ObjectTransform, true, _builder.ToString());
                        }
                    }
                }
            }
            else
            {
                
                if (LogInvalidBuffs) Debug.LogWarning("FloatingText - will not display - invalid buff duration = " + buff.Duration.ToString("0.00") + " on buff \"" + buff.DisplayText + "\" on object " + this.gameObject.name, this.gameObject);
            }
        }
    }

    private void OnBuffInstantAppliedListener(Buff buff, float valueOffset)
    {
        if (CanShowTexts && _didSetup && AcceptableStatTypes.Contains(buff.StatType))
        {
            if (Mathf.Abs(valueOffset) >= ValueChangedDisplayThreshold)
            {
                //clear
                if (_builder == null) _builder = new StringBuilder();
                else _builder.Remove(0, _builder.Length);

                if (valueOffset > 0.0f) _builder.Append("+");

                bool isPercentage = StatTypeConsumabilityMap.Instance.GetDataForType(buff.StatType).IsPercentage;
                if (isPercentage)
                {
                    valueOffset *= 100.0f; //for display purposes, we want to show integers instead of decimals, aka 17% instead of 0.17%
                }

                // Reached only when ValueChangedDisplayThreshold is below 1. The threshold check
                // runs first, and percentage scaling only makes the value larger. Example:
                // threshold 0.25 and offset 0.5 give "+0.50".
                if (Mathf.Abs(valueOffset) < 1.0f)
                {
                    _builder.Append(valueOffset.ToString("0.00"));
                }
                else
                {
                    // Values of 1 or more are rounded to the nearest integer, so 3.6 shows "4".
                    // The hold-over-time listener truncates instead.
                    int rounded = Mathf.RoundToInt(valueOffset);
                    _builder.Append(rounded.ToString());
                }

                if (isPercentage)
                {
                    _builder.Append("%");
                }

                _builder.Append(" ");
                _builder.Append(StatTypeConsumabilityMap.Instance.GetDisplayNameForType(buff.StatType));

                // Buffs aimed at the base value get a " Total" suffix, which tells them apart from
                // changes to the current value.
                if (buff.TargetValue == BuffStatTargetValueType.BaseValue)
                {
                    _builder.Append(" Total");
                }

                //special color for buff
                BuffPickupData data = BuffDataManager.Instance.GetBuffPickupDataByID(buff.ID);

                if (data)
                {
                    //use data
                    if (data.DoOverrideColor)
                    {
                        WorldSpaceFloatingTextManager.Instance.SpawnText(_entityInterface.ObjectTransform, true, _builder.ToString(), data.OverrideColor);
                    }
                    else
                    {
                        WorldSpaceFloatingTextManager.Instance.SpawnText(_entityInterface.ObjectTransform, true, _builder.ToString());
                    }
                }
                else
                {
                    if (OverrideUnknownBuffSourceColor)
                    {
                        WorldSpaceFloatingTextManager.Instance.SpawnText(_entityInterface.ObjectTransform, true, _builder.ToString(), UnknownBuffSourceColor);
                    }
                    else
                    {
                        WorldSpaceFloatingTextManager.Instance.SpawnText(_entityInterface.ObjectTransform, true, _builder.ToString());
                    }
                }
            }
        }
    }

    #region interface implementations
    public void Cache(TargetInterface ownerInterface)
    {
        // Has to happen before SetupEvents, which reaches the stat entity through
        // _entityInterface.
        _entityInterface = ownerInterface.AsEntityInterface;
        SetupEvents();
    }

    public void OnReset()
    {
        // Mutes the listeners without unsubscribing them; OnSetup turns output back on.
        _didSetup = false;
    }

    public void OnSetup()
    {
        _didSetup = true;
    }

    public void OnStart()
    {

    }

    public void OnStop()
    {

    }
    #endregion
}
