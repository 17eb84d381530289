/*
 * Defines the mergeable bullet behaviours and the firing shapes that schedule shots. Bounce,
 * homing and piercing each have a Union that folds another definition in. A realiser calls
 * GetFireParameters(from, to) with times measured from burst start. Each shape places its bursts
 * at pre-burst delays and collects every burst whose time falls in [from, to). It reports done
 * once the final burst time is before to. Each shape asset reuses one result list, so the list
 * returned by one call is overwritten by the next call on that asset.
 */
using System;
using Random = UnityEngine.Random;
using System.Collections.Generic;
using StatSystem;
using UnityEngine;
using Utilities;
using DallaTec;

#region BounceDefinition
[System.Serializable]
public struct BounceDefinition
{
    public int BounceTimes;
    public float DamageBaseModifier;

    /// <summary>
    /// Bounce counts add, and the damage modifier keeps the smaller value; merging 0.8 with 0.5
    /// gives 0.5 applied over the combined bounces.
    /// </summary>
    public void Union(BounceDefinition other)
    {
        BounceTimes += other.BounceTimes;

        DamageBaseModifier = Mathf.Min(other.DamageBaseModifier, DamageBaseModifier);
    }
}
#endregion

#region HomingDefinition
[System.Serializable]
public struct HomingDefinition
{
    public WeaponPropertySingle Range;
    public WeaponPropertySingle Acceleration;

    public bool IgnoreInvulnerable;

    /// <summary>
    /// When the other side samples a time curve, its curve and sample type replace this one's, so
    /// among successive unions the last curve wins. Base values always add, and invulnerable
    /// targets are ignored if either side ignores them.
    /// </summary>
    public void Union(HomingDefinition other)
    {
        if (other.Acceleration.Sample == WeaponPropertySingle.SampleType.TimeCurve)
        {
            Acceleration.Curve = other.Acceleration.Curve;
            Acceleration.Sample = WeaponPropertySingle.SampleType.TimeCurve;
        }

        if (other.Range.Sample == WeaponPropertySingle.SampleType.TimeCurve)
        {
            Range.Curve = other.Range.Curve;
            Range.Sample = WeaponPropertySingle.SampleType.TimeCurve;
        }

        Range.BaseValue += other.Range.BaseValue;
        Acceleration.BaseValue += other.Acceleration.BaseValue;

        IgnoreInvulnerable = IgnoreInvulnerable || other.IgnoreInvulnerable;
    }
}
#endregion

#region PiercingDefinition
[Serializable]
public struct PiercingDefinition
{
    public enum PiercingType
    {
        Count,
        Infinite,
    }

    public PiercingType Type;

    [ConditionalHide("Type", true, (int) PiercingType.Count)]
    public int PierceCount;

    /// <summary>
    /// Infinite on either side wins, and counts still add; Count 2 merged with Count 3 gives 5.
    /// </summary>
    public void Union(PiercingDefinition other)
    {
        if (other.Type == PiercingType.Infinite)
        {
            Type = PiercingType.Infinite;
        }
        PierceCount += other.PierceCount;
    }
}
#endregion

#region FiringShapeDefinition
public abstract class BaseFiringShapeDefinition : ScriptableObject
{
    public abstract List<FireParameter> GetFireParameters(float fromTime, float toTime, out bool isDone);
}

[CreateAssetMenu(menuName = "Data/Firing Shapes/CircleFiringShapeDefinition", fileName = "NewCircleFiringShapeDefinition")]
public class CircleFiringShapeDefinition : BaseFiringShapeDefinition
{
    public List<FiringCircleDefinition> Circles = new List<FiringCircleDefinition>();

    /// <summary>
    /// Shared by every call on this asset and cleared at the start of each, so callers must finish
    /// with the list before calling again; NonSerialized keeps it out of the asset data.
    /// </summary>
    [NonSerialized]
    private List<FireParameter> _results = new List<FireParameter>();

    public override List<FireParameter> GetFireParameters(float fromTime, float toTime, out bool isDone)
    {
        float t = 0f;

        _results.Clear();
        isDone = false;
        for (int i = 0; i < Circles.Count; i++)
        {
            t += Circles[i].PreBurstDelay;
            if (t >= fromTime && t < toTime)
            {
                _results.AddRange(Circles[i].GetParameters());
            }

            // Resetting t after every circle but the last means each circle's delay is measured
            // from burst start, not summed. Delays 0.1 and 0.3 fire at 0.1 and 0.3, and only the
            // last circle's delay decides isDone.
            if (i < Circles.Count - 1)
            {
                t = 0;
            }
        }
        // Done once the last scheduled time is strictly before toTime; with no circles t stays 0,
        // so any window ending after 0 reports done.
        isDone = t < toTime;
        return _results;
    }

    [System.Serializable]
    public struct FiringCircleDefinition
    {
        public float PreBurstDelay;
        public int Count;
        public WeaponPropertyRange Radius;
        public WeaponPropertyRange Angle;
        public float AdditionalSpread;
        public bool IgnoreRadiiAngle;

        private FireParameter[] _fps; 

        public FireParameter[] GetParameters()
        {
            if(_fps == null || _fps.Length != Count)
            {
                _fps = new FireParameter[Count];
            }

            for (int i = 0; i < Count; i++)
            {
                // Spreads bullets evenly over 0..1 for evaluating Angle and Radius; Count 3 gives
                // 0, 0.5 and 1, and a single bullet sits at 0.5.
                float pos = Count > 1 ? i * 1f / (Count - 1) : 0.5f;
                float angle = 0f;
                if (Count > 1)
                {
                    angle = Angle.Evaluate(pos);
                }
                else
                {
                    angle = Angle.Evaluate(0.5f);
                }
                // The random offset scaled by AdditionalSpread is added before the position is
                // computed, so position and heading share the same jitter.
                angle += Vector2Extension.NextGaussianLimited6Sigma(AdditionalSpread);

                // Places the bullet on the circle in the jittered direction, at the radius
                // evaluated for the same pos.
                Vector2 localPos = (Vector2Extension.AngleDegreesToNormalizedVector2(angle) * Radius.Evaluate(pos));


                // With IgnoreRadiiAngle the bullet still starts on the circle but gets a local
                // angle of 0, so every bullet from this circle faces the same way.
                _fps[i] = new FireParameter()
                {
                    LocalAngle = IgnoreRadiiAngle ? 0f : angle,
                    LocalPosition = localPos,
                };
            }

            return _fps;
        }

    }
}


[CreateAssetMenu(menuName = "Data/Firing Shapes/FiringPointCartesianShapeDefinition", fileName = "NewFiringPointCartesianShapeDefinition")]
public class FiringPointCartesianShapeDefinition : BaseFiringShapeDefinition
{
    public List<FireParameter> FiringParameters = new List<FireParameter>();
    public List<BurstDefinition> Bursts = new List<BurstDefinition>();


    [NonSerialized]
    private List<FireParameter> _results = new List<FireParameter>();

    [DallaTec.TODO("Cache the list!!!")]
    public override List<FireParameter> GetFireParameters(float fromTime, float toTime, out bool isDone)
    {
        float t = 0f;

        _results.Clear();
        isDone = false;
        for (int i = 0; i < Bursts.Count; i++)
        {
            // Unlike the circle shape, delays accumulate here; delays 0.1 and 0.2 fire bursts at
            // 0.1 and 0.3.
            t += Bursts[i].PreBurstDelay;
            if (t >= fromTime && t < toTime)
            {
                //Form the fire parameters for Burst[i]
                foreach (var index in Bursts[i].FiringPointIndices)
                {
                    // Indices point into FiringParameters, so one stored parameter can be used by
                    // several bursts or repeated within one.
                    _results.Add(FiringParameters[index]);
                }
            }
        }
        isDone = t < toTime;
        return _results;
    }

    [System.Serializable]
    public struct BurstDefinition
    {
        public float PreBurstDelay;
        public List<int> FiringPointIndices;
    }
}

[CreateAssetMenu(menuName = "Data/Firing Shapes/FiringPointShapeDefinition", fileName = "NewFiringPointShapeDefinition")]
public class FiringPointShapeDefinition : BaseFiringShapeDefinition
{
    public List<FiringPoint> FiringPoints = new List<FiringPoint>();
    public List<BurstDefinition> Bursts = new List<BurstDefinition>();


    [NonSerialized]
    private List<FireParameter> _results = new List<FireParameter>();

    [DallaTec.TODO("Cache the list!!!")]
    public override List<FireParameter> GetFireParameters(float fromTime, float toTime, out bool isDone)
    {
        float t = 0f;

        _results.Clear();
        isDone = false;
        for (int i = 0; i < Bursts.Count; i++)
        {
            t += Bursts[i].PreBurstDelay;
            if (t >= fromTime && t < toTime)
            {
                // toTime - t is how far the window end lies past this burst's time and becomes
                // each shot's TimeDelta; a burst at 0.3 with a window ending at 0.32 gives 0.02.
                _results.AddRange(Bursts[i].GetParameters(FiringPoints,toTime - t));
            }
        }
        isDone = t<toTime;
        return _results;
    }

    [System.Serializable]
    public struct FiringPoint
    {
        public float Angle;
        public float Radius;

        /// <summary>
        /// Position lies along Angle (degrees) at Radius, and the bullet keeps that same angle as
        /// its heading.
        /// </summary>
        public FireParameter GetParameters(float timeDelta)
        {
            return new FireParameter()
            {
                LocalAngle = Angle,
                LocalPosition = Vector2Extension.AngleDegreesToNormalizedVector2(Angle) * Radius,
                TimeDelta = timeDelta,
            };
        }
    }

    [System.Serializable]
    public struct BurstDefinition
    {
        public float PreBurstDelay;
        public List<int> FiringPointIndices;

        /// <summary>
        /// One parameter per listed index, in list order, all sharing the burst's TimeDelta.
        /// </summary>
        public FireParameter[] GetParameters(List<FiringPoint> firingPoints, float timeDelta)
        {
            FireParameter[] retVal = new FireParameter[FiringPointIndices.Count];

            for (int i = 0; i < retVal.Length; i++)
            {
                retVal[i] = firingPoints[FiringPointIndices[i]].GetParameters(timeDelta);
            }
            return retVal;
        }
    }
}
#endregion
