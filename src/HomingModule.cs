/*
 * Serializable homing settings: target acquisition with an optional visibility check and layer
 * mask, whether targets can be lost, and effect lists run when a target is acquired or lost.
 */
using Belvaren.Systems.TriggerEffect;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct HomingModule
{
    [Header("Aquisition")]
    public bool CastCheckVisibility;
    [Tooltip("If set to None will use DamageMask")]
    public LayerMask TargetMask;
    
    [Header("Behaviour")]
    public bool CanLoseTargets;
    
    [Header("Effects")]
    public List<AbstractEffect> OnTargetAquired;
    public List<AbstractEffect> OnTargetLost;
}
