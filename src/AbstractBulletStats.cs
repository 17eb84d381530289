/*
 * Declares the contract a bullet reads its tuning from: fixed values such as lifetime, start
 * offsets and hit flags, and values sampled at a float t such as speed, damage, cast radius and
 * lateral offset. BaseBulletStats backs it with serialized fields, and FrameCacheBulletStats wraps
 * another instance to reuse the values sampled at one t.
 */
using System.Collections.Generic;

using StatSystem;

public abstract class AbstractBulletStats
{
    public abstract float GetLifetime();
    public abstract FloatRange GetBaseDistanceOffset();
    public abstract FloatRange GetBaseSpeedOffset();

    public abstract float EvaluateSpeed(float t);
    public abstract float EvaluateDamageModifier(float t);
    public abstract float EvaluateDamage(float t);

    public abstract bool GetDespawnOnEnd();
    public abstract bool GetStopOnHit();
    public abstract bool GetEndOnHit();

    public abstract FloatRange GetCircleCastAmplitude(float t);
    public abstract float EvaluateCircleCastCurve(float t);
    public abstract FloatRange GetOffsetAmplitude(float t);
    public abstract float EvaluateOffsetCurve(float t);

    public abstract bool DoUseHoming { get; }

    public abstract HomingDefinition GetHomingDefinition();
    public abstract PiercingDefinition GetPiercingDefinition();
    public abstract BounceDefinition GetBounceDefinition();

    /// <summary>
    /// The list getters may return null, and BaseBulletStats does so for all three, so callers must
    /// check before iterating.
    /// </summary>
    public abstract List<SplitDefinition> GetSplits();

    public abstract List<BuffData> GetBuffs();

    public abstract List<AbstractBulletAddon> GetAddons();

    public abstract float TargetKnockback { get; }

    public abstract float OwnerKnockback { get; }
}
