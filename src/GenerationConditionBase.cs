/*
 * Serializable base for generation conditions; each subclass decides pass or fail in IsValid.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class GenerationConditionBase
{
    public abstract bool IsValid();
}
