/*
 * Serializable charge settings: a maximum charge time plus three weapon-property modifiers applied
 * over the charge.
 */
using System;
using DallaTec;
using UnityEngine;

[Serializable]
public struct ChargingDefinition
{
    public float MaxChargeTime;
    public WeaponPropertySingle DamageModifierOverCharge;
    public WeaponPropertySingle SpreadAngleModifierOverCharge;
    public WeaponPropertySingle ClipSizeModifierOverCharge;
}
