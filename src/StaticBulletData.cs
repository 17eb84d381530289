/*
 * Serializable bullet settings: the effect material, the choice between ray and circle casts,
 * separate collision and damage layer masks, and homing data.
 */
using System;

using UnityEngine;

[Serializable]
public class StaticBulletData
{
    [Header("Looks")]
    public EffectMaterial Material;

    [Header("Physics")]
    public CastType Type;

    public enum CastType
    {
        Raycast,
        Circlecast
    }

    public LayerMask CollisionMask;
    public LayerMask DamageMask;

    [Header("Homing")]
    public HomingModule HomingData;
}
