/*
 * Resolves an easing function for EaseType in Start and samples it at CurrentDuration out of
 * TotalDuration over the 0 to 1 range.
 */
using System;
using UnityEngine;

public class TestEaseType : MonoBehaviour
{
    public GoEaseType EaseType;
    public Func<float, float, float, float, float> EaseFunction;

    public float TotalDuration = 2f;
    public float CurrentDuration = 0.5f;

    void Start()
    {
        EaseFunction = EasingUtility.easeFunctionForType(EaseType);
    }

    public float GetValue()
    {
        return EaseFunction(CurrentDuration, 0f, 1f, TotalDuration);
    }
}
