/*
 * Serializable implementation of the bullet stats contract that can be edited in the inspector.
 * The t-dependent getters sample a WeaponPropertySingle, a WeaponPropertyRange or an
 * AnimationCurve at t, and every other getter returns its stored field unchanged. Damage is the
 * only derived value: the sampled damage times a runtime modifier that is not saved with the data.
 * Splits, buffs and addons are not supported here and come back as null.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Serialization;

using StatSystem;

[Serializable]
public class BaseBulletStats : AbstractBulletStats
{
    /// <summary>
    /// The attribute lets Unity load values saved under the old field name MaxDistance into this
    /// field, so renaming it again needs the same care.
    /// </summary>
    [FormerlySerializedAs("MaxDistance")]
    public float Lifetime;

    public WeaponPropertySingle Speed;

    public WeaponPropertySingle Damage;

    /// <summary>
    /// Not serialized, so it starts at 1 and can only be changed from code; it scales every
    /// EvaluateDamage result.
    /// </summary>
    [NonSerialized]
    public float BaseDamageModifier = 1f;

    [Header("Physics")]
    public bool DespawnOnEnd;

    public bool StopOnHit;

    public bool EndOnHit;

    public WeaponPropertyRange CircleCastAmplitude;

    public AnimationCurve CircleCastRadiusCurve;

    public WeaponPropertyRange OffsetAmplitude;

    public AnimationCurve OffsetCurve;

    /// <summary>
    /// Both offset ranges default to zero, so a bullet gets no random start offset unless they are
    /// set.
    /// </summary>
    public FloatRange BaseDistanceOffset = new FloatRange(0f, 0f);

    public FloatRange BaseSpeedOffset = new FloatRange(0f, 0f);

    public bool UseHoming;

    public PiercingDefinition PiercingDefinition;

    public BounceDefinition BounceDefinition;

    public HomingDefinition HomingDefinition;

    public float TargetKnockbackImpulse;
    public float OwnerKnockbackImpulse;

    public override bool DoUseHoming
    {
        get
        {
            return UseHoming;
        }
    }

    /// <summary>
    /// Ignores t and returns the flat modifier.
    /// </summary>
    public override float EvaluateDamageModifier(float t)
    {
        return BaseDamageModifier;
    }

    /// <summary>
    /// Example: if Damage evaluates to 20 at t and BaseDamageModifier is 1.5, this returns 30.
    /// </summary>
    public override float EvaluateDamage(float t)
    {
        return Damage.Evaluate(t) * EvaluateDamageModifier(t);
    }

    public override float EvaluateCircleCastCurve(float t)
    {
        return CircleCastRadiusCurve.Evaluate(t);
    }

    public override FloatRange GetCircleCastAmplitude(float t)
    {
        return CircleCastAmplitude.EvaluateFloatRange(t);
    }

    public override float EvaluateOffsetCurve(float t)
    {
        return OffsetCurve.Evaluate(t);
    }

    public override float EvaluateSpeed(float t)
    {
        return Speed.Evaluate(t);
    }

    public override FloatRange GetBaseDistanceOffset()
    {
        return BaseDistanceOffset;
    }

    public override FloatRange GetBaseSpeedOffset()
    {
        return BaseSpeedOffset;
    }

    public override bool GetDespawnOnEnd()
    {
        return DespawnOnEnd;
    }

    public override float GetLifetime()
    {
        return Lifetime;
    }

    public override FloatRange GetOffsetAmplitude(float t)
    {
        return OffsetAmplitude.EvaluateFloatRange(t);
    }

    public override bool GetStopOnHit()
    {
        return StopOnHit;
    }

    public override bool GetEndOnHit()
    {
        return EndOnHit;
    }

    public override HomingDefinition GetHomingDefinition()
    {
        return HomingDefinition;
    }

    /// <summary>
    /// Returns null rather than an empty list, as do GetBuffs and GetAddons below.
    /// </summary>
    public override List<SplitDefinition> GetSplits()
    {
        return null;
    }

    public override List<BuffData> GetBuffs()
    {
        return null;
    }

    public override List<AbstractBulletAddon> GetAddons()
    {
        return null;
    }

    public override PiercingDefinition GetPiercingDefinition()
    {
        return PiercingDefinition;
    }

    public override BounceDefinition GetBounceDefinition()
    {
        return BounceDefinition;
    }

    public override float TargetKnockback => TargetKnockbackImpulse;

    public override float OwnerKnockback => OwnerKnockbackImpulse;
}
