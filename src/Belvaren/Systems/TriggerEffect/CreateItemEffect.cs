/*
 * Spawns a pickup for ItemID at this effect's position, parents it to ParentTo and copies this
 * object's rotation onto it. The triggering object is not used.
 */
using UnityEngine;
using UnityEngine.Events;
using Belvaren.Systems.TriggerEffect;
using StatSystem;

namespace Belvaren.Systems.TriggerEffect
{
    public class CreateItemEffect : AbstractEffect
    {
        public ItemId ItemID;
        public Transform ParentTo;
        public bool InheritRotation = true;

        public override void Trigger(GameObject gameObject)
        {
            var spawned = ItemDataManager.Instance.SpawnAnyItemTypePickup(ItemID, transform.position);

            // A null ParentTo leaves the pickup at the scene root. The pickup keeps its world
            // position.
            spawned.transform.SetParent(ParentTo);

            spawned.transform.rotation = transform.rotation;
        }
    }
}
