/*
 * Wraps another AbstractBulletStats and keeps every t-dependent value for a single t. Cache(t)
 * samples speed, damage, damage modifier and the circle-cast and offset curves and amplitudes once
 * and stores them. Later calls with exactly that t return the stored copies, while any other t is
 * forwarded to the wrapped stats without changing the cache. All t-independent getters pass
 * straight through to the wrapped instance.
 */
using System.Collections.Generic;

using StatSystem;

public class FrameCacheBulletStats : AbstractBulletStats
{
    /// <summary>
    /// Set once in the constructor; every value is read from this instance.
    /// </summary>
    private AbstractBulletStats _wrapped;

    /* EvaluateDamageModifier */
    private float _cachedDamageModifier;

    /* EvaluateDamage */
    private float _cachedDamage;

    /* EvaluateCircleCast */
    private float _cachedCircleCast;

    /* GetCircleCastAmplitude */
    private FloatRange _cachedCircleCastAmplitude;

    /* EvaluateOffset */
    private float _cachedOffset;

    /* EvaluateSpeed */
    private float _cachedSpeed;

    /* GetOffsetAmplitude */
    private FloatRange _cachedOffsetAmplitude;
    
    /// <summary>
    /// Starts at -1, so before the first Cache call a lookup at any other t goes straight to the
    /// wrapped stats.
    /// </summary>
    private float _cachedT = -1f;

    public FrameCacheBulletStats(AbstractBulletStats wrapped)
    {
        _wrapped = wrapped;
    }

    public override bool DoUseHoming => _wrapped.DoUseHoming;

    public override FloatRange GetBaseDistanceOffset()
    {
        return _wrapped.GetBaseDistanceOffset();
    }

    public override FloatRange GetBaseSpeedOffset()
    {
        return _wrapped.GetBaseSpeedOffset();
    }

    public override BounceDefinition GetBounceDefinition()
    {
        return _wrapped.GetBounceDefinition();
    }

    public override bool GetDespawnOnEnd()
    {
        return _wrapped.GetDespawnOnEnd();
    }

    public override HomingDefinition GetHomingDefinition()
    {
        return _wrapped.GetHomingDefinition();
    }

    public override float GetLifetime()
    {
        return _wrapped.GetLifetime();
    }

    public override PiercingDefinition GetPiercingDefinition()
    {
        return _wrapped.GetPiercingDefinition();
    }

    public override List<SplitDefinition> GetSplits()
    {
        return _wrapped.GetSplits();
    }

    public override List<BuffData> GetBuffs()
    {
        return _wrapped.GetBuffs();
    }

    public override List<AbstractBulletAddon> GetAddons()
    {
        return _wrapped.GetAddons();
    }

    public override bool GetStopOnHit()
    {
        return _wrapped.GetStopOnHit();
    }

    public override bool GetEndOnHit()
    {
        return _wrapped.GetEndOnHit();
    }

    public override float OwnerKnockback => _wrapped.OwnerKnockback;

    public override float TargetKnockback => _wrapped.TargetKnockback;

    /// <summary>
    /// Samples all seven values in one pass. Values changed on the wrapped stats after this call,
    /// such as its damage modifier, are not seen at this t until Cache runs again.
    /// </summary>
    public void Cache(float t)
    {
        _cachedT = t;

        _cachedDamageModifier = _wrapped.EvaluateDamageModifier(_cachedT);
        _cachedDamage = _wrapped.EvaluateDamage(_cachedT);
        _cachedCircleCast = _wrapped.EvaluateCircleCastCurve(_cachedT);
        _cachedCircleCastAmplitude = _wrapped.GetCircleCastAmplitude(_cachedT);
        _cachedOffset = _wrapped.EvaluateOffsetCurve(_cachedT);
        _cachedSpeed = _wrapped.EvaluateSpeed(_cachedT);
        _cachedOffsetAmplitude = _wrapped.GetOffsetAmplitude(_cachedT);
    }

    public override float EvaluateDamageModifier(float t)
    {
        // The match uses exact float equality. For example, after Cache(0.25),
        // EvaluateDamageModifier(0.25) returns the stored value, while 0.2501 is computed fresh
        // and the cache stays at 0.25.
        if (t != _cachedT)
        {
            return _wrapped.EvaluateDamageModifier(t);
        }

        return _cachedDamageModifier;
    }

    public override float EvaluateDamage(float t)
    {
        // EvaluateDamage is stored separately from the modifier, so the cached damage already
        // includes the modifier as it was at Cache time.
        if (t != _cachedT)
        {
            return _wrapped.EvaluateDamage(t);
        }

        return _cachedDamage;
    }

    public override float EvaluateCircleCastCurve(float t)
    {
        if (t != _cachedT)
        {
            return _wrapped.EvaluateCircleCastCurve(t);
        }

        return _cachedCircleCast;
    }

    public override FloatRange GetCircleCastAmplitude(float t)
    {
        if (t != _cachedT)
        {
            return _wrapped.GetCircleCastAmplitude(t);
        }

        return _cachedCircleCastAmplitude;
    }

    public override float EvaluateOffsetCurve(float t)
    {
        if (t != _cachedT)
        {
            return _wrapped.EvaluateOffsetCurve(t);
        }

        return _cachedOffset;
    }

    public override float EvaluateSpeed(float t)
    {
        if (t != _cachedT)
        {
            return _wrapped.EvaluateSpeed(t);
        }

        return _cachedSpeed;
    }

    public override FloatRange GetOffsetAmplitude(float t)
    {
        if (t != _cachedT)
        {
            return _wrapped.GetOffsetAmplitude(t);
        }

        return _cachedOffsetAmplitude;
    }
}
