/*
 * Turns a trigger on an entity into loot. Cache stores the owner's transform and entity interface.
 * Trigger then reads the entity's DefaultEntityData.Loot to drop money and each listed drop. Money
 * goes to the shared player credits manager, scaled by the killer's drop stat. Every other drop is
 * rolled by SingleSpawn, which asks RuntimeLootManager for IDs and spawns one pickup per ID at the
 * entity or at positioner points. Cache must run before Trigger, because Trigger and SingleSpawn
 * dereference the cached fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belvaren.Data.GameObjectTheme;
using StatSystem;
using Utilities;

namespace Belvaren.Systems.TriggerEffect
{
    public class EntityLootDropEffect : AbstractEffect, IInterfaceInitializable
    {
        /// <summary>
        /// Set from outside to skip one drop. Trigger clears it as it consumes it, so it must be
        /// set again for each drop that should be skipped.
        /// </summary>
        public bool OverridePreventNextSpawn { get; set; }

        /// <summary>
        /// Lets a drop whose chance roll fails still give LootTableManager.DefaultMoneyDropAmount
        /// in coins, but only while the manager's UseDefaultMoneyDrop is also on.
        /// </summary>
        public bool UseDefaultMoneyDropIfAllFails;

        [Space]
        public bool DoParentToThis = false;

        [Space]
        [Header("Positioner")]
        public bool UsePositioner;
        /// <summary>
        /// Used only when UsePositioner is on. It is asked for one position per spawned item, in
        /// the same order as the rolled IDs.
        /// </summary>
        public PositionerAbstract PositionerToUse;

        [Header("Rigidbody")]
        public bool UseRigidbodyModifications;
        /// <summary>
        /// Bounds of the impulse magnitude for spawned pickups that have a Rigidbody2D; one value
        /// is drawn from this range per item.
        /// </summary>
        public Vector2 RandomRadialForceRange = new Vector2(8f, 10f);
        /// <summary>
        /// Degrees added to the object's own z rotation to aim each impulse; the default covers a
        /// full circle.
        /// </summary>
        public Vector2 ForceAngleRange = new Vector2(0f, 360f);

        private EntityInterface _entityInterface;
        private Transform _transform;

        /// <summary>
        /// A missing entity interface or missing entity data is only logged here, yet Trigger
        /// relies on both being present.
        /// </summary>
        public void Cache(TargetInterface ownerInterface)
        {
            _transform = ownerInterface.ObjectTransform;
            _entityInterface = ownerInterface.AsEntityInterface;
            if (!_entityInterface)
            {
                Debug.LogError("EntityLootDropEffect initialized without an entity interface!", gameObject);
                return;
            }

            if (!_entityInterface.DefaultEntityData)
            {
                Debug.LogError("EntityLootDropEffect initialized with an interface that doesn't have any data linked!", gameObject);
            }
        }

        /// <summary>
        /// These lifecycle hooks do nothing; everything this effect needs is set up in Cache.
        /// </summary>
        public void OnReset()
        {

        }

        public void OnSetup()
        {
        }

        public void OnStart()
        {

        }

        public void OnStop()
        {

        }

        /// <summary>
        /// Scales a drop amount by the killer's ResourceDropAmountModifer stat and floors it. For
        /// example, 7 coins at 1.5 gives 10. With no killer, killer entity, stat entity or stat, the
        /// amount is returned unchanged.
        /// </summary>
        private int GetKillerDropStat(int amount)
        {
            IDamageCarrier carrier = _entityInterface.MyKillDamageCarrier;
            if (carrier != null && carrier.Owner != null && carrier.Owner.AsEntityInterface != null)
            {
                DestroyableStatEntity destroyableStat = carrier.Owner.AsEntityInterface.DestroyableStatEntity;
                if (destroyableStat != null)
                {
                    NonConsumableStat dropStat = destroyableStat.GetStatOfType(StatType.ResourceDropAmountModifer);
                    if (dropStat != null)
                    {
                        amount = Mathf.FloorToInt(amount * dropStat.FinalValue);
                    }
                }
            }

            return amount;
        }

        public override void Trigger(GameObject gameObject)
        {
            // Consuming the flag here means only the very next Trigger is suppressed, money
            // included.
            if (OverridePreventNextSpawn)
            {
                OverridePreventNextSpawn = false;
                return;
            }

            EntityLootDropData loot = _entityInterface.DefaultEntityData.Loot;
            if (loot != null)
            {
                if (loot.DropsMoney)
                {
                    // Unity's integer Random.Range excludes its upper bound, hence the +1.
                    // MinMoneyCount 2 and MaxMoneyCount 5 give 2 to 5.
                    int moneyDrop = UnityEngine.Random.Range(loot.MinMoneyCount, loot.MaxMoneyCount + 1);
                    if (moneyDrop > 0)
                    {
                        // The killer bonus applies only to this money roll, not to money produced
                        // by SingleSpawn.
                        moneyDrop = GetKillerDropStat(moneyDrop);
                        DropMoney(moneyDrop);
                    }
                }

                // Each drop entry rolls on its own, so one Trigger can yield several entries.
                for (int i = 0; i < loot.Drops.Count; i++)
                {
                    SingleSpawn(loot.Drops[i]);
                }
            }
            else
            {
                Debug.LogError("Null loot data at " + _entityInterface.DefaultEntityData, _entityInterface.DefaultEntityData);
            }
        }

        /// <summary>
        /// doScaleAmount is passed straight to SpawnCoinDrops. SingleSpawn turns it off for the
        /// default money amount so that amount is used as is.
        /// </summary>
        private void DropMoney(int count, bool doScaleAmount = true)
        {
            PlayerReferenceManager.Instance.SharedPlayerCreditsManager.SpawnCoinDrops(_transform.position, count, doScaleAmount);
        }

        private void SingleSpawn(EntityLootDropData.EntityLootDrop drop)
        {
            // Starts true only when both the manager and this component allow the fallback. A
            // passed chance roll below clears it so the real drop is used instead.
            bool doUseDefaultMoneyDropAmountForNotUsingData = LootTableManager.Instance.UseDefaultMoneyDrop && UseDefaultMoneyDropIfAllFails;
            // Random.value lies in 0..1, so a Chance of 1 always passes.
            if (UnityEngine.Random.value > drop.Chance)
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

            // This also runs for the fallback, so a failed roll still needs MinCount..MaxCount to
            // yield a positive count before any default money drops.
            int spawnCount = UnityEngine.Random.Range(drop.MinCount, drop.MaxCount + 1);
            if (spawnCount <= 0)
            {
                return;
            }

            // Money entries and the fallback both end here as one coin drop, without going through
            // the loot tables.
            if (drop.Type == LootType.Money || doUseDefaultMoneyDropAmountForNotUsingData)
            {
                int amount = 0;
                bool doUseAmountAsIs = false;
                if (!doUseDefaultMoneyDropAmountForNotUsingData)
                {
                    // For a money entry, the rolled count is the coin amount and is passed with
                    // scaling on.
                    amount = spawnCount;
                }
                else
                {
                    amount = LootTableManager.Instance.DefaultMoneyDropAmount;
                    doUseAmountAsIs = true;
                }

                DropMoney(amount, !doUseAmountAsIs);

                return;
            }
            
            // The LootType overload rolls every ID from drop.Type's table and returns null for
            // LootType.None.
            List<string> ids = RuntimeLootManager.Instance.GetIDs(spawnCount, drop.Type);
            if (ids == null)
            {
                Debug.LogError("Set the loot type for entity " + _entityInterface, _entityInterface);
                return;
            }

            List<Vector3> positionList = null;
            // Without a positioner, every item spawns at the entity's position.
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
                Vector3 spawnPosition = positionList != null ? positionList[i] : _transform.position;
                // IDs are checked against the item, buff and passive ability managers in that
                // order. The weapon component manager takes any ID they don't know.
                if (ItemDataManager.Instance.ContainsID(ids[i]))
                {
                    instance = ItemDataManager.Instance.SpawnAnyItemTypePickup(ids[i], spawnPosition);
                }
                else if (BuffDataManager.Instance.HasBuffPickupID(ids[i]))
                {
                    instance = BuffDataManager.Instance.SpawnPickup(ids[i], spawnPosition);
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
                    // When the weapon component manager returns nothing, the ID is looked up in
                    // theme data and spawned through the pool. An error is logged either way, and
                    // an item that still has no instance is skipped.
                    instance = Pool.Instance.Spawn(GameObjectThemeDataManager.Instance.GetByID(ids[i]).transform, spawnPosition, Quaternion.identity).gameObject;
                    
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
                        // Example: an entity at 90 degrees z with a drawn angle of 45 aims the
                        // impulse at 135 degrees. Its size is a magnitude drawn from
                        // RandomRadialForceRange.
                        Vector2 baseVec = (_transform.rotation.eulerAngles.z + ForceAngleRange.Random()).AngleDegreesToNormalizedVector2();
                        Vector2 force = baseVec * RandomRadialForceRange.Random();

                        rigidbody2D.AddForce(force, ForceMode2D.Impulse);
                    }
                    else
                    {
                        Debug.LogError("Rigidbody not found on object " + instance.name + " when spawned from " + gameObject.name, instance);
                    }
                }

                if (DoParentToThis)
                {
                    // The pickup is kept under this object, and resetting its local rotation makes
                    // it take on this object's rotation.
                    instance.transform.parent = transform;
                    instance.transform.localRotation = Quaternion.identity;
                }
            }
        }
    }
}
