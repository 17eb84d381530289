/*
 * Looks up one buff pickup by BuffPickupDataID and spawns it at this object's position, under this
 * object when ParentToSelf is set. It can then launch the pickup with a random impulse. A missing
 * id is logged and nothing spawns.
 */
using UnityEngine;
using StatSystem;
using System;

namespace Belvaren.Systems.TriggerEffect
{
    public class SpawnSingleBuffPickupDataEffect : AbstractEffect
    {
        public PickupBuffDataId BuffPickupDataID;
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
            // the actual data that stores example image, behaviours, durations, ect.
            BuffPickupData pickupData = BuffDataManager.Instance.GetBuffPickupDataByID((string)BuffPickupDataID);

            if(pickupData == null)
            {
                // The triggering object is passed as the log context, which can be null.
                Debug.LogError("Error - BuffPickupData is null!", gameObject);
                return;
            }

            GameObject pickupObject;

            if (ParentToSelf)
            {
                // The pickup becomes a child of this object, so it follows this object's later
                // movement.
                pickupObject = BuffDataManager.Instance.SpawnPickup(pickupData, transform.position, transform);
            }
            else
            {
                pickupObject = BuffDataManager.Instance.SpawnPickup(pickupData, transform.position);
            }

            if (UseRigidbodyModifications)
            {
                // A missing Rigidbody2D is only logged; the pickup stays where it spawned.
                Rigidbody2D rb = pickupObject.GetComponent<Rigidbody2D>();

                if (rb != null)
                {
                    // The angle is this object's z rotation plus a random offset from
                    // ForceAngleRange; z 0 with offset 270 aims straight down. The strength is
                    // drawn from RandomRadialForceRange, whose default is (8, 10).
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
