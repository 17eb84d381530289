/*
 * Defines buff data with pickup display and sound options, plus a serializable id wrapper that
 * converts to its string.
 */
using UnityEngine;
using StatSystem;

[System.Serializable]
public struct PickupBuffDataId
{
    public string ID;
    
    
    /// <summary>
    /// The implicit conversion lets a PickupBuffDataId be passed wherever a string id is expected,
    /// such as BuffDataManager.SpawnPickup.
    /// </summary>
    public static implicit operator string(PickupBuffDataId id)
    {
        return id.ID;
    }
}
namespace StatSystem
{
    [CreateAssetMenu(menuName = "Data/Buffs/BuffPickupData", fileName = "BuffPickupData")]
    public class BuffPickupData : BuffData
    {
        [Header("Pickup Display")] 
        public Sprite Icon;
        public bool IsSmallPickup;
        /// <summary>
        /// In SpawnPickup, this flag overrides IsSmallPickup and selects the interactable prefab.
        /// </summary>
        public bool IsInteractablePickup;
        public bool DoOverrideColor;

        [Header("Pickup Sounds")]
        public AudioClipPlayData DespawnPlayData;

        public Color OverrideColor = Color.white;

    }
    
}
