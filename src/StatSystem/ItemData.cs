/*
 * Describes one equippable item: its identity, display text and sprite, its slot type, and the
 * stat bonuses it grants once equipped.
 */
using StatSystem;
using System.Collections.Generic;
using UnityEngine;

namespace StatSystem
{
    [CreateAssetMenu(menuName = "Data/Items/ItemData", fileName = "ItemData")]
    public class ItemData : ScriptableObject
    {
        /// <summary>
        /// ItemDataManager indexes items by this ID; when the ID repeats across groups, a warning
        /// is logged and the later item is ignored.
        /// </summary>
        public string ID;
        public string DisplayName;
        public string DisplayDescription;

        [Header("Display")]
        public Sprite ItemSprite;

        public EquippableItemType ItemType = EquippableItemType.Hull; 

        [Header("Stat Bonuses Added On Equip")]
        public List<ItemStatBonusData> StatBonusDataList = new List<ItemStatBonusData>();

        public List<TriggeredCooldownBuff> TriggeredCooldownBuffsList = new List<TriggeredCooldownBuff>();

        [Header("Current Value Bonus On First Equip")]
        public List<ItemStatSingleBonusData> StatSingleBonusDataList = new List<ItemStatSingleBonusData>();
    }
}
