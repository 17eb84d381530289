/*
 * Serializable bundle of weapon adjustments: spread-angle and fire-rate-multiplier properties,
 * each beside a bool, plus clip size, firing shape and a bullet modifier created with the object.
 */
using System;
using UnityEngine;
using DallaTec;

[Serializable]
public class WeaponModifier
{
    public bool DoModifySpreadAngles;
    [ConditionalHide("DoModifySpreadAngles")]
    public WeaponPropertySingle SpreadAngle;

    public bool DoFireRateMultiplier;
    [ConditionalHide("DoFireRateMultiplier")]
    public WeaponPropertySingle FireRateMultiplier;

    public int ClipSize;

    public BaseFiringShapeDefinition FiringShape;

    public BulletModifier BulletModifier = new BulletModifier();
}
