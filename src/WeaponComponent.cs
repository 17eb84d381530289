/*
 * A ScriptableObject asset, created from the Data menu, that gives a weapon part its component
 * type and modifier.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/WeaponComponent", fileName = "NewWeaponComponent")]
public class WeaponComponent : BaseWeaponPart
{
    [Header("Weapon Component")]
    public WeaponComponentType Type;

    [Header("Logic Data")]
    public WeaponModifier Modifier = new WeaponModifier();
}
