/*
 * Groups weapon prefabs under an ID for ItemDataManager, and defines a weapon ID wrapper that
 * converts implicitly to string.
 */
using StatSystem;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct WeaponId
{
    public string ID;
    
    public static implicit operator string(WeaponId id) => id.ID;
}

[CreateAssetMenu(menuName = "Data/Items/WeaponSystemGroup", fileName = "WeaponSystemGroup")]
public class WeaponSystemGroupData : ScriptableObject
{
    public string ID = "DefaultThemeID";
    public List<WeaponSystem> WeaponSystemPrefabsList = new List<WeaponSystem>();
}
