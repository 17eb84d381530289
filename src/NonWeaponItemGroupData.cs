/*
 * A named list of non-weapon items that ItemDataManager flattens into its ID lookup.
 */
using StatSystem;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Items/NonWeaponItemGroupData", fileName = "NonWeaponItemGroupData")]
public class NonWeaponItemGroupData : ScriptableObject
{
    public string ID = "DefaultThemeID";
    public List<ItemData> ItemDataList = new List<ItemData>();
}
