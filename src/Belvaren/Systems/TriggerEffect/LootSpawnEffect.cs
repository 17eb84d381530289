/*
 * Spawns one fixed pickup ID a random number of times per active player when triggered, after a
 * single chance roll. Each copy is resolved through the same manager chain as the other loot
 * effects. Copies can be placed at per-player arrival positions and parented to this object.
 */
using UnityEngine;
using Utilities;
using Pool = Utilities.Pool;

namespace Belvaren.Systems.TriggerEffect
{
    /// <summary>
    /// This can only drop a single type of drop!
    /// </summary>
    public class LootSpawnEffect : AbstractEffect
    {
        [Tooltip("If null will not be multiplied")]
        public PlayerArrivalPositionGroup PerPlayerGroup;
        /// <summary>
        /// Every copy uses this same ID; no loot table is rolled.
        /// </summary>
        public string ID;

        [Space]
        public bool DoParentToThis = false;

        private Transform cachedTransform;

        public float SpawnChance = 1f;

        [Space]
        public int SpawnCountMin = 1;
        public int SpawnCountMax = 1;

        public override void Trigger(GameObject gameObject)
        {
            if (UnityEngine.Random.value > SpawnChance)
            {
                return;
            }

            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }

            // The upper bound is exclusive, so 1 and 3 give 1 or 2, and equal bounds give that
            // bound. The result is multiplied by the active player count whether or not
            // PerPlayerGroup is set, so with 2 players a roll of 2 becomes 4.
            int spawnCount = UnityEngine.Random.Range(SpawnCountMin, SpawnCountMax) * PlayerReferenceManager.Instance.ActivePlayerCount;

            if (spawnCount <= 0)
            {
                Debug.LogWarning("Spawn count is 0");
                return;
            }
            for (int i = 0; i < spawnCount; i++)
            {
                GameObject instance = null;
                // The loop index is passed as the player index, along with the active player
                // count.
                Vector3 spawnPosition = PerPlayerGroup != null ? PerPlayerGroup.GetInitialPositionForPlayer(i, PlayerReferenceManager.Instance.ActivePlayerCount) : cachedTransform.position;
                // The first manager that knows ID spawns it; the weapon component manager is tried
                // last, without a check.
                if (StatSystem.ItemDataManager.Instance.ContainsID(ID))
                {
                    instance = StatSystem.ItemDataManager.Instance.SpawnAnyItemTypePickup(ID, spawnPosition);
                }
                else if (StatSystem.BuffDataManager.Instance.HasBuffPickupID(ID))
                {
                    instance = StatSystem.BuffDataManager.Instance.SpawnPickup(ID, spawnPosition);
                }
                else if (PassiveAbilityDataManager.Instance.HasID(ID))
                {
                    instance = PassiveAbilityDataManager.Instance.SpawnPickup(ID, spawnPosition);
                }
                else
                {
                    instance = WeaponComponentManager.Instance.SpawnPickup(ID, spawnPosition);
                }

                if (instance == null)
                {
                    // Last-resort lookup through theme data and the pool. It always logs an error,
                    // and an empty result skips this copy.
                    instance = Pool.Instance.Spawn(Belvaren.Data.GameObjectTheme.GameObjectThemeDataManager.Instance.GetByID(ID).transform, spawnPosition, Quaternion.identity).gameObject;

                    Debug.LogError("I had to search in GameObjectThemeDataManager for id \"" + ID + "\"", gameObject);

                    if (instance == null)
                    {
                        Debug.LogError("Nothing found for id \"" + ID + "\" - will continue the loop", gameObject);
                        continue;
                    }
                }
                
                if (DoParentToThis)
                {
                    instance.transform.parent = transform;
                    instance.transform.localRotation = Quaternion.identity;
                }
            }
        }
    }
}
