/*
 * Declares shared weapon and bullet vocabulary: enums for activation, ammo kinds and bullet
 * lifecycle events, plus two serializable structs. BulletModifier bundles optional bullet changes
 * such as lifetime, damage, speed, bouncing, piercing, splitting, homing, buffs and knockback,
 * where most settings fields name their Do boolean through ConditionalHide. FireParameter holds
 * one shot's local position, local angle and time delta.
 */
using DallaTec;
using UnityEngine;
using Random = UnityEngine.Random;

public enum ActivateType
{
    Activate,
    Deactivate,
    Despawn
}

public enum AmmoType
{
    Projectile,
    Explosive,
    Wave,
    Crystal
}

public enum BulletEventType
{
    Start,
    Detonate,
    Lifetime,
    Hit,
    DetonateWithoutHit,
    Pierce,
    Bounce
}

[System.Serializable]
public struct BulletModifier
{
    public bool DoModifyLifetime;
    [ConditionalHide("DoModifyLifetime")]
    public float LifetimeMultiplier;
    
    public bool DoUseOffsetAmplitude;
    [ConditionalHide("DoUseOffsetAmplitude")]
    public WeaponPropertySingle MovementOffsetAmplitude;
    
    public bool DoMultiplyDamage;
    [ConditionalHide("DoMultiplyDamage")]
    public WeaponPropertySingle DamageMultiplier;
    
    public bool DoModifySpeed;
    [ConditionalHide("DoModifySpeed")]
    public FloatRange BaseSpeedModifier;
    
    public bool DoBounce;
    [ConditionalHide("DoBounce")]
    public BounceDefinition Bouncing;

    public bool DoPierce;
    [ConditionalHide("DoPierce")]
    public PiercingDefinition Piercing;

    public bool DoSplit;
    public System.Collections.Generic.List<SplitDefinition> Splits;

    public bool DoHoming;
    [ConditionalHide("DoHoming")]
    public HomingDefinition Homing;
    
    public bool DoApplyBuffs;
    public System.Collections.Generic.List<StatSystem.BuffData> Buffs;

    public AbstractBulletAddon[] BulletAddons;

    /// <summary>
    /// Both knockback values name the same DoModifyKnockback flag, so owner and target knockback
    /// are gated together.
    /// </summary>
    [Header("Knockback")]
    public bool DoModifyKnockback;
    [ConditionalHide("DoModifyKnockback")]
    public float OwnerKnockback;
    [ConditionalHide("DoModifyKnockback")]
    public float TargetKnockback;
}

/// <summary>
/// Marked System.Serializable so Unity can store these values when the struct is a field of a
/// component or asset.
/// </summary>
[System.Serializable]
public struct FireParameter
{
    public Vector2 LocalPosition;
    public float LocalAngle;
    
    public float TimeDelta;
}
