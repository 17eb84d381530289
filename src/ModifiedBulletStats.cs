/*
 * Combines a base bullet stat set with an array of modifiers laid over it. The constructor gathers
 * some modifier contributions once into lists: damage and offset properties, splits, buffs and
 * addons. Other getters recompute from the base and the Modifiers array on each call. Each stat
 * has its own rule: lifetime multiplies, knockback adds, the speed range widens, and homing,
 * piercing and bounce merge through Union. Stats that no modifier touches pass straight through to
 * the base. The split, buff and addon lists stay null unless some modifier contributes to them.
 */
using System;
using System.Collections.Generic;
using StatSystem;
using UnityEngine;

/// <summary>
///     This class wraps around a BaseBulletStats (abstract) and layers a list of BulletModifiers as properties
///     Implements AbtractBulletStats as well and pulls from the Base, unless a modifier supercedes it
///     Might be simpler in the end to just build a subclass of this class (sloppier, since these stats really just
///     amount to some numbers that could easily be serialized, might up the build size).
/// </summary>
public class ModifiedBulletStats : AbstractBulletStats
{
    /// <summary>
    ///     The 'base' class that this modifier is wrapping around.
    ///     It's expected that all the setters on this class are bypassed.
    /// </summary>
    BaseBulletStats _baseStats;

    /// <summary>
    /// Read by several getters on every call, so replacing it after construction changes those
    /// results but not the lists the constructor built.
    /// </summary>
    public BulletModifier[] Modifiers;

    /// <summary>
    /// Fed to WeaponComponentManager.CalculateResult when damage and offset are evaluated.
    /// </summary>
    List<WeaponPropertySingle> _damageProperties;
    List<WeaponPropertySingle> _movementOffsetProperties;

    List<SplitDefinition> _splitDefinitions;
    List<BuffData> _buffsToApply;
    List<AbstractBulletAddon> _addons;

    /// <summary>
    /// One modifier can contribute to several lists at once. The bullet pool builds sub-bullet
    /// stats from modifiers with DoSplit cleared, so those stats get no split list.
    /// </summary>
    public ModifiedBulletStats(BaseBulletStats baseStats, params BulletModifier[] modifiers) : base()
    {
        this._baseStats = baseStats;
        this.Modifiers = modifiers;

        _damageProperties = new List<WeaponPropertySingle>();
        _movementOffsetProperties = new List<WeaponPropertySingle>();

        for (int i = 0; i < Modifiers.Length; i++)
        {
            if (Modifiers[i].DoMultiplyDamage)
            {
                _damageProperties.Add(Modifiers[i].DamageMultiplier);
            }
            if (Modifiers[i].DoUseOffsetAmplitude)
            {
                _movementOffsetProperties.Add(Modifiers[i].MovementOffsetAmplitude);
            }

            if (Modifiers[i].DoSplit)
            {
                if (_splitDefinitions == null)
                {
                    _splitDefinitions = new List<SplitDefinition>();
                }
                _splitDefinitions.AddRange(Modifiers[i].Splits);
            }

            if (Modifiers[i].DoApplyBuffs)
            {
                if (_buffsToApply == null)
                {
                    _buffsToApply = new List<BuffData>();
                }
                // The buff list is created as soon as any modifier sets DoApplyBuffs, even if its
                // Buffs is null, so GetBuffs can return an empty list rather than null.
                if (Modifiers[i].Buffs != null)
                {
                    _buffsToApply.AddRange(Modifiers[i].Buffs);
                }
            }

            // Unlike the other contributions, addons are gathered whenever a modifier has any,
            // with no enabling flag.
            if (Modifiers[i].BulletAddons != null)
            {
                if (_addons == null)
                {
                    _addons = new List<AbstractBulletAddon>();
                }
                _addons.AddRange(Modifiers[i].BulletAddons);
            }
        }

        // Sorted with WeaponPropertySingle's default comparison, so the order handed to
        // CalculateResult does not depend on modifier order.
        _damageProperties.Sort();
        _movementOffsetProperties.Sort();
    }

    public override bool DoUseHoming
    {
        // Homing is on if the base or any modifier enables it.
        get
        {
            if (_baseStats.UseHoming)
            {
                return true;
            }

            for (int i = 0; i < Modifiers.Length; i++)
            {
                if (Modifiers[i].DoHoming)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public override float GetLifetime()
    {
        // Despite its name, this holds the lifetime, which each lifetime modifier multiplies; base
        // 2 with multipliers 1.5 and 0.5 gives 1.5.
        float baseChance = _baseStats.GetLifetime();

        for (int i = 0; i < Modifiers.Length; i++)
        {
            if (Modifiers[i].DoModifyLifetime)
            {
                baseChance *= Modifiers[i].LifetimeMultiplier;
            }
        }

        return baseChance;
    }

    public override FloatRange GetBaseDistanceOffset()
    {
        return _baseStats.GetBaseDistanceOffset();
    }

    public override FloatRange GetBaseSpeedOffset()
    {
        var val = _baseStats.GetBaseSpeedOffset();

        for (int i = 0; i < Modifiers.Length; i++)
        {
            if (Modifiers[i].DoModifySpeed)
            {
                // The range widens to cover every modifier's range; base [1, 2] with modifier
                // [0.5, 1.5] gives [0.5, 2].
                val.Min = Mathf.Min(val.Min, Modifiers[i].BaseSpeedModifier.Min);
                val.Max = Mathf.Max(val.Max, Modifiers[i].BaseSpeedModifier.Max);
            }
        }

        return val;
    }

    public override float EvaluateSpeed(float t)
    {
        return _baseStats.EvaluateSpeed(t);
    }

    public override float EvaluateDamageModifier(float t)
    {
        // Starts CalculateResult from 1 over the sorted damage properties; EvaluateDamage
        // multiplies this by the base damage at the same t.
        return WeaponComponentManager.CalculateResult(WeaponComponentManager.StatType.Damage, t, 1f, _damageProperties);
    }

    public override float EvaluateDamage(float t)
    {
        return EvaluateDamageModifier(t) * _baseStats.EvaluateDamage(t);
    }


    public override bool GetDespawnOnEnd()
    {
        return _baseStats.GetDespawnOnEnd();
    }

    public override bool GetStopOnHit()
    {
        return _baseStats.GetStopOnHit();
    }

    public override bool GetEndOnHit()
    {
        return _baseStats.GetEndOnHit();
    }

    public override float EvaluateCircleCastCurve(float t)
    {
        return _baseStats.EvaluateCircleCastCurve(t);
    }

    public override FloatRange GetCircleCastAmplitude(float t)
    {
        return _baseStats.GetCircleCastAmplitude(t);
    }

    public override FloatRange GetOffsetAmplitude(float t)
    {
        return _baseStats.GetOffsetAmplitude(t);
    }

    public override float EvaluateOffsetCurve(float t)
    {
        // Unlike damage, the offset calculation starts from the base curve's value at t rather
        // than 1.
        return WeaponComponentManager.CalculateResult(WeaponComponentManager.StatType.OffsetCurve, t, _baseStats.EvaluateOffsetCurve(t), _movementOffsetProperties);
    }

    public override HomingDefinition GetHomingDefinition()
    {
        // Starts from a default definition and merges in the base only when the base uses homing.
        // Modifiers follow in array order, so a later modifier's time curve replaces an earlier
        // one.
        var hd = new HomingDefinition();

        if(_baseStats.UseHoming)
        {
            hd.Union(_baseStats.HomingDefinition);
        }

        for (int i = 0; i < Modifiers.Length; i++)
        {
            if (Modifiers[i].DoHoming)
            {
                hd.Union(Modifiers[i].Homing);
            }
        }

        return hd;
    }

    public override List<SplitDefinition> GetSplits()
    {
        return _splitDefinitions;
    }

    public override List<BuffData> GetBuffs()
    {
        return _buffsToApply;
    }

    public override List<AbstractBulletAddon> GetAddons()
    {
        return _addons;
    }

    public override PiercingDefinition GetPiercingDefinition()
    {
        // PiercingDefinition is a struct, so this is a copy and the unions below leave the base's
        // definition untouched.
        var pd = _baseStats.PiercingDefinition;

        for (int i = 0; i < Modifiers.Length; i++)
        {
            if (Modifiers[i].DoPierce)
            {
                pd.Union(Modifiers[i].Piercing);
            }
        }

        return pd;
    }

    public override BounceDefinition GetBounceDefinition()
    {
        // Same copy rule as piercing: bounce unions change only this local value.
        var bd = _baseStats.BounceDefinition;

        for (int i = 0; i < Modifiers.Length; i++)
        {
            if (Modifiers[i].DoBounce)
            {
                bd.Union(Modifiers[i].Bouncing);
            }
        }
        return bd;
    }

    public override float OwnerKnockback
    {
        get
        {
            // Knockback modifiers add; base 1 with 0.5 and -0.2 gives 1.3. The same
            // DoModifyKnockback flag gates both owner and target knockback.
            float baseK = _baseStats.OwnerKnockback;

            for (int i = 0; i < Modifiers.Length; i++)
            {
                if (Modifiers[i].DoModifyKnockback)
                {
                    baseK += Modifiers[i].OwnerKnockback;
                }
            }

            return baseK;
        }
    }

    public override float TargetKnockback
    {
        get
        {
            float baseK = _baseStats.TargetKnockback;

            for (int i = 0; i < Modifiers.Length; i++)
            {
                if (Modifiers[i].DoModifyKnockback)
                {
                    baseK += Modifiers[i].TargetKnockback;
                }
            }
            return baseK;
        }
    }
}
