/*
 * Each trigger spawns a random number of prefab copies from the pool around this object; the
 * triggering object is ignored. For each copy, the base position, rotation and scale come from
 * this object or from the prefab, and may then be randomised. A Rigidbody2D on the copy can get a
 * velocity pointing away from this object's centre.
 */
using UnityEngine;
using Utilities;

namespace Belvaren.Systems.TriggerEffect
{
    public class AdvancedSpawnEffect : AbstractEffect
    {
        [Header("Spawning")]
        public Transform Prefab;
        public int MinimalSpawnedCount;
        public int MaximalSpawnedCount;

        [Header("Transform")]
        public bool UseParentRotationAsBase;
        public bool UseParentScaleAsBase;
        public bool UseTransformModifications;
        public float RandomRadialPositionOffset;
        public Vector2 RandomRotationRange;
        public bool UseRandomScale;
        public Vector3 SetScaleMinimum = Vector3.one;
        public Vector3 SetScaleMaximum = Vector3.one;

        [Header("Rigidbody")]
        public bool UseRigidbodyModifications;
        public Vector2 RandomRadialForceRange;

        private Transform _transform;

        public override void Trigger(GameObject gameObject)
        {
            if(Prefab != null)
            {
                if (_transform == null)
                {
                    // The transform is cached on the first trigger.
                    _transform = transform;
                }

                // The integer overload excludes the maximum: Min 2 and Max 5 give 2, 3 or 4
                // copies. Equal bounds give exactly that count.
                int spawnCount = UnityEngine.Random.Range(MinimalSpawnedCount, MaximalSpawnedCount);

                for (int i = 0; i < spawnCount; i++)
                {
                    // Only the x and y of this object's position are kept.
                    Vector2 spawnPosition = _transform.position;
                    Vector3 spawnScale = UseParentScaleAsBase ? _transform.localScale : Prefab.localScale;
                    float spawnZRotation = UseParentRotationAsBase ? _transform.rotation.eulerAngles.z : Prefab.rotation.eulerAngles.z;

                    if (UseTransformModifications)
                    {
                        // Moves the spawn point up to RandomRadialPositionOffset units in any
                        // direction.
                        spawnPosition += UnityEngine.Random.insideUnitCircle * RandomRadialPositionOffset;

                        if (UseRandomScale)
                        {
                            // One random factor is used for all axes, so the scale stays on the
                            // straight line between the two vectors. Example: minimum (1,1,1),
                            // maximum (2,2,2) and factor 0.25 give (1.25,1.25,1.25).
                            float rand = UnityEngine.Random.Range(0f, 1f);
                            spawnScale = Vector3.Lerp(SetScaleMinimum, SetScaleMaximum, rand);
                        }

                        // Example: a base of 90 degrees with range (-10, 10) gives 80 to 100
                        // degrees.
                        spawnZRotation += UnityEngine.Random.Range(RandomRotationRange.x, RandomRotationRange.y);
                    }

                    Transform newSpawn = Pool.Instance.Spawn(Prefab, spawnPosition, Quaternion.Euler(0, 0, spawnZRotation));

                    newSpawn.localScale = spawnScale;

                    if (UseRigidbodyModifications)
                    {
                        Rigidbody2D spawnRigidbody = newSpawn.GetComponent<Rigidbody2D>();

                        if (spawnRigidbody != null)
                        {
                            // The direction runs from this object to the offset spawn point. With
                            // no position offset that vector is zero, so normalized returns zero
                            // and the velocity stays zero.
                            spawnRigidbody.velocity = UnityEngine.Random.Range(RandomRadialForceRange.x, RandomRadialForceRange.y) * (spawnPosition - (Vector2)_transform.position).normalized ;
                        }
                    }
                }
            }
        }
    }
}
