// WeaponPropertySingle.cs

using System;
using DallaTec;
using UnityEngine;

[Serializable]
public struct WeaponPropertySingle : IComparable<WeaponPropertySingle>
{
    public enum SampleType
    {
        Constant = 0,
        TimeCurve = 1,
    }

    public SampleType Sample;
    public float BaseValue;

    [ConditionalHide("Sample", true, 1)]
    public AnimationCurve Curve;

    public float Evaluate(float time)
    {
        if (Sample == SampleType.Constant)
        {
            return BaseValue;
        }

        // TimeCurve scales the base: BaseValue 10 with a curve value of 0.5 gives 5.
        return BaseValue * Curve.Evaluate(time);
    }

    /// <summary>
    /// Orders by BaseValue alone, ignoring the sample type and curve.
    /// </summary>
    public int CompareTo(WeaponPropertySingle other)
    {
        return BaseValue<other.BaseValue ? -1 :
               BaseValue>other.BaseValue ? 1 : 0;
    }
}
