/*
 * Rolls loot from the global loot tables when triggered. A mask of LootType flags chooses the
 * tables, and a chance roll and a count range decide how much. Money in the mask is split off into
 * a coin drop before the rest is rolled. Rolled IDs come from RuntimeLootManager and spawn like
 * the other loot effects, with optional positioner, impulse and parenting. A failed roll, or
 * OverridePreventNextSpawn, can fall back to the default money amount instead of any table loot.
 */
using System.Collections.Generic;
using UnityEngine;
using Utilities;

namespace Belvaren.Systems.TriggerEffect
{
    public class LootTableSpawnEffect : AbstractEffect
    {
        /// <summary>
        /// Bits are LootType values; the Money bit is handled apart from the table rolls.
        /// </summary>
        public LootTypeMask TypeMask;
        /// <summary>
        /// When on, every item in one trigger comes from a single type drawn from the mask;
        /// otherwise the type is redrawn per item.
        /// </summary>
        public bool RestrictToSingleType;

        [Space]
        public bool UseDefaultMoneyDropIfAllFails;

        [Space]
        public bool DoParentToThis = false;

        [Space]
        [Header("Positioner")]
        public bool UsePositioner;
        public PositionerAbstract PositionerToUse;

        [Header("Rigidbody")]
        public bool UseRigidbodyModifications;
        public Vector2 RandomRadialForceRange = new Vector2(8f, 10f);
        public Vector2 ForceAngleRange = new Vector2(0f, 360f);

        private Transform cachedTransform;

        /// <summary>
        /// While the flag below is set, every Trigger drops only the default money amount. Only
        /// OnEnable clears it.
        /// </summary>
        [Header("Runtime")]
        public bool OverridePreventNextSpawn;

        public float SpawnChance = 1f;

        [Space]
        public int SpawnCountMin = 1;
        public int SpawnCountMax = 1;

        /// <summary>
        /// Clears the override each time the component is enabled, so a reused object starts with
        /// normal drops.
        /// </summary>
        private void OnEnable()
        {
            OverridePreventNextSpawn = false;
        }

        public override void Trigger(GameObject gameObject)
        {
            // The override forces the fallback even when the manager's or this component's
            // fallback flag is off. A passed chance roll clears the fallback.
            bool doUseDefaultMoneyDropAmountForNotUsingData = LootTableManager.Instance.UseDefaultMoneyDrop && UseDefaultMoneyDropIfAllFails;
            if(OverridePreventNextSpawn)
            {
                doUseDefaultMoneyDropAmountForNotUsingData = true;
            }
            else if (UnityEngine.Random.value > SpawnChance)
            {
                if (!doUseDefaultMoneyDropAmountForNotUsingData)
                {
                    return;
                }
            }
            else
            {
                doUseDefaultMoneyDropAmountForNotUsingData = false;
            }

            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }
            
            // Upper bound exclusive: 1 and 3 give 1 or 2, and equal bounds return that bound.
            int spawnCount = UnityEngine.Random.Range(SpawnCountMin, SpawnCountMax);
            if (spawnCount <= 0)
            {
                Debug.LogWarning("Spawn count is 0");
                return;
            }

            // A struct copy, so removing the Money bit below leaves TypeMask untouched.
            LootTypeMask flags = TypeMask;

            bool wantsMoney = (flags.Value & (int)LootType.Money) != 0;
            if (wantsMoney || doUseDefaultMoneyDropAmountForNotUsingData)
            {
                // XOR clears the Money bit here, because it is known to be set.
                if (wantsMoney)
                    flags.Value ^= (int)LootType.Money;

                int amount = 0;
                bool doUseAmountAsIs = false;
                if (!doUseDefaultMoneyDropAmountForNotUsingData)
                {
                    // Money alone turns the whole count into coins. Mixed with other types, money
                    // takes one coin and one slot. Example: Money plus one other type with
                    // spawnCount 3 drops 1 coin and rolls 2 other items.
                    if (flags.Value == 0)
                    {
                        amount = spawnCount;
                    }
                    else
                    {
                        amount = 1;
                        spawnCount--;
                    }
                }
                else
                {
                    // The default amount is passed unscaled.
                    amount = LootTableManager.Instance.DefaultMoneyDropAmount;
                    doUseAmountAsIs = true;
                }

                PlayerReferenceManager.Instance.SharedPlayerCreditsManager.SpawnCoinDrops(cachedTransform.position, amount, !doUseAmountAsIs);

                // Ends here when money was the only type or when money used up the last slot.
                if (flags.Value == 0)
                {
                    return; //Done
                }
                else
                {
                    if (spawnCount <= 0)
                    {
                        return; //Done
                    }
                }
            }

            // The fallback never rolls table loot, even when other types remain in the mask.
            if (doUseDefaultMoneyDropAmountForNotUsingData)
            {
                return;
            }
            
            // Returns null when the remaining mask is empty, which is logged below.
            List<string> ids = RuntimeLootManager.Instance.GetIDs(spawnCount, flags, RestrictToSingleType);
            if (ids == null)
            {
                // Inside Trigger, gameObject is the parameter, so these logs name the object
                // passed in. The rigidbody log below uses base.gameObject to name this component's
                // own object.
                Debug.LogError("Set the loot flags for object " + gameObject.name + ", root go " + gameObject.transform.root.name, gameObject);
                return;
            }

            List<Vector3> positionList = null;
            if (UsePositioner && PositionerToUse != null)
            {
                positionList = PositionerToUse.GetPositions(spawnCount);
            }
            
            for (int i = 0; i < spawnCount; i++)
            {
                if (ids[i] == null)
                {
                    Debug.Log("Null ID at " + gameObject.name, gameObject);
                }

                GameObject instance = null;
                // Positions come from the positioner when it is enabled, otherwise from this
                // object's position.
                Vector3 spawnPosition = positionList != null ? positionList[i] : cachedTransform.position;
                // Item, buff and passive ability managers are checked in turn. The weapon
                // component manager takes the rest, and a pool spawn from theme data is the logged
                // last resort.
                if (StatSystem.ItemDataManager.Instance.ContainsID(ids[i]))
                {
                    instance = StatSystem.ItemDataManager.Instance.SpawnAnyItemTypePickup(ids[i], spawnPosition);
                }
                else if (StatSystem.BuffDataManager.Instance.HasBuffPickupID(ids[i]))
                {
                    instance = StatSystem.BuffDataManager.Instance.SpawnPickup(ids[i], spawnPosition);
                }
                else if (PassiveAbilityDataManager.Instance.HasID(ids[i]))
                {
                    instance = PassiveAbilityDataManager.Instance.SpawnPickup(ids[i], spawnPosition);
                }
                else
                {
                    instance = WeaponComponentManager.Instance.SpawnPickup(ids[i], spawnPosition);
                }

                if (instance == null)
                {
                    instance = Utilities.Pool.Instance.Spawn(Belvaren.Data.GameObjectTheme.GameObjectThemeDataManager.Instance.GetByID(ids[i]).transform, spawnPosition, Quaternion.identity).gameObject;

                    Debug.LogError("I had to search in GameObjectThemeDataManager for id \"" + ids[i] + "\"", gameObject);

                    if (instance == null)
                    {
                        Debug.LogError("Nothing found for id \"" + ids[i] + "\" - will continue the loop", gameObject);

                        continue;
                    }
                }
                
                if (UseRigidbodyModifications)
                {
                    Rigidbody2D rigidbody2D = instance.GetComponent<Rigidbody2D>();
                    if (rigidbody2D != null)
                    {
                        // The aim is this object's z rotation plus a drawn angle; the magnitude is
                        // drawn from RandomRadialForceRange.
                        Vector2 baseVec = (cachedTransform.rotation.eulerAngles.z + ForceAngleRange.Random()).AngleDegreesToNormalizedVector2();
                        Vector2 force = baseVec * RandomRadialForceRange.Random();

                        rigidbody2D.AddForce(force, ForceMode2D.Impulse);
                    }
                    else
                    {
                        Debug.LogError("Rigidbody not found on object " + instance.name + " when spawned from " + base.gameObject.name, instance);
                    }
                }

                if (DoParentToThis)
                {
                    instance.transform.parent = transform;
                    instance.transform.localRotation = Quaternion.identity;
                }
            }
        }

        /// <summary>
        /// Editor preview of the impulse angle range, drawn with a radius of one fifth of the
        /// maximum force.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            if (UseRigidbodyModifications)
            {
                GizmoUtilities.DrawCircleSlice(transform, RandomRadialForceRange.y / 5, ForceAngleRange, 15);
            }
        }
    }
}
