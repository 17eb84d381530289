/*
 * Rolls a random drop of buff pickups when triggered. It first decides how many pickups to spawn.
 * For each one it picks a random id, spawns that pickup at this object's position, and can launch
 * it with a random impulse. The count comes either from DropChanceCurve scaled by DropCountRange,
 * or from a flat DropChance roll followed by DropCountRange.
 */
using UnityEngine;
using StatSystem;
using System;

namespace Belvaren.Systems.TriggerEffect
{
    public class SpawnRandomBuffPickupDataEffect : AbstractEffect
    {
        public bool UseCurve;
        public AnimationCurve DropChanceCurve;
        public PickupBuffDataId[] BuffPickupDataIds = new PickupBuffDataId[0];


        public float DropChance = 0.1f;
        public Vector2Int DropCountRange = new Vector2Int(1, 1);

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
            // With no ids there is nothing to index, so nothing is rolled.
            if(BuffPickupDataIds.Length == 0) { return; }

            float rand = UnityEngine.Random.value; // a random value 0-1
            int numToSpawn = 0;

            if (UseCurve)
            {
                // Example: the curve gives 0.4 and the range yields 3, so CeilToInt(1.2) spawns 2.
                // A result at or below zero spawns nothing. This path has no DropChance check.
                rand = DropChanceCurve.Evaluate(rand); // evaluate ahead of time as we spawn multiple objects
                // this can return -A to (1+A) where A is some var to determine overshooting
                numToSpawn = Mathf.CeilToInt(rand * DropCountRange.Random());
            }
            else
            {
                
                // The drop passes when the roll is at or under DropChance. The default 0.1 lets
                // about one trigger in ten drop, and 1 always drops.
                if (rand > DropChance)
                {
                    return;
                }
                numToSpawn = DropCountRange.Random(); // must have reached the drop chance to spawn
            }
            

            for (int i = 0; i < numToSpawn; i++)
            {
                // select a random id
                PickupBuffDataId pickupId = BuffPickupDataIds[UnityEngine.Random.Range(0, BuffPickupDataIds.Length)];

                // An unknown id is logged and skipped, and the remaining drops still spawn.
                BuffPickupData pickupData = BuffDataManager.Instance.GetBuffPickupDataByID((string)pickupId);

                if (pickupData == null)
                {
                    Debug.LogError("Error - BuffPickupData is null!", gameObject);
                    continue;
                }

                GameObject pickupObject = BuffDataManager.Instance.SpawnPickup(pickupData, transform.position);

                if (UseRigidbodyModifications)
                {
                    Rigidbody2D rb = pickupObject.GetComponent<Rigidbody2D>();

                    if (rb != null)
                    {
                        // The direction is this object's z rotation plus a random offset from
                        // ForceAngleRange; z 90 with offset 30 gives 120 degrees. The strength
                        // comes from RandomRadialForceRange, and Impulse applies it in one step.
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
}
