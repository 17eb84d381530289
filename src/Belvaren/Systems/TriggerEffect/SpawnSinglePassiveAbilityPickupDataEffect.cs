/*
 * Spawns the pickup for one passive ability, identified by PassiveAbilityID, at this object's
 * position, under this object when ParentToSelf is set. It can then launch the pickup with a
 * random impulse. An id with no registered prefab is logged and nothing spawns.
 */
using UnityEngine;
using StatSystem;
using System;

namespace Belvaren.Systems.TriggerEffect
{
    public class SpawnSinglePassiveAbilityPickupDataEffect : AbstractEffect
    {
        public string PassiveAbilityID;
        public bool ParentToSelf = true;

        [Header("Rigidbody")]
        public bool UseRigidbodyModifications;
        public Vector2 RandomRadialForceRange = new Vector2(8, 10);
        public Vector2 ForceAngleRange = new Vector2(0, 360);

        private void OnDrawGizmosSelected()
        {
            if (UseRigidbodyModifications)
            {
                // The arc radius is one fifth of the largest force, so the default 10 draws at 2
                // units.
                GizmoUtilities.DrawCircleSlice(transform, RandomRadialForceRange.y / 5f, ForceAngleRange, 15);
            }
        }

        public override void Trigger(GameObject gameObject)
        {
            // The prefab is fetched only to check that the id is known; the spawn call below is
            // given the id itself.
            AbstractPassiveAbility ability = PassiveAbilityDataManager.Instance.GetPrefabByID(PassiveAbilityID);

            if (ability == null)
            {
                Debug.LogError("Error - AbstractPassiveAbility is null! - reqested id \"" + PassiveAbilityID + "\"", gameObject);
                return;
            }

            GameObject pickupObject;

            if (ParentToSelf)
            {
                // The pickup becomes a child of this object and follows its later movement.
                pickupObject = PassiveAbilityDataManager.Instance.SpawnPickup(PassiveAbilityID, transform.position, transform);
            }
            else
            {
                pickupObject = PassiveAbilityDataManager.Instance.SpawnPickup(PassiveAbilityID, transform.position);
            }

            if (UseRigidbodyModifications)
            {
                Rigidbody2D rb = pickupObject.GetComponent<Rigidbody2D>();

                if (rb != null)
                {
                    // The angle is this object's z rotation plus a random offset from
                    // ForceAngleRange; z 45 with offset 90 gives 135 degrees. The strength comes
                    // from RandomRadialForceRange and is applied in one impulse.
                    Vector2 force = Vector2Extension.AngleDegreesToNormalizedVector2(transform.rotation.eulerAngles.z + ForceAngleRange.Random()) * RandomRadialForceRange.Random();
                    rb.AddForce(force, ForceMode2D.Impulse);
                }
                else
                {
                    Debug.LogError("Rigidbody not found on object " + pickupObject.name + " when spawned from " + this.gameObject.name, pickupObject);
                }
            }

        }
    }
}
