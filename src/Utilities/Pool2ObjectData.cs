/*
 * Holds one prefab's pool bucket: a set of instances in use and a queue of inactive ones ready for
 * reuse. Spawn takes the oldest queued instance, skipping destroyed ones, or instantiates a new
 * inactive copy. Despawn moves the instance back to the queue and deactivates it. LastUsageTime
 * and IsSpawnedEmpty feed the Pool's flush, which destroys the queued copies of idle buckets.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utilities
{
    public class Pool2ObjectData
    {
        public bool IsUnflushable = false;
        public float LastUsageTime = 0;
        public bool IsSpawnedEmpty = true;

        public HashSet<Transform> Spawned = new HashSet<Transform>();
        public Queue<Transform> Despawned = new Queue<Transform>();

        public Transform DequeueDespawned()
        {
            return Despawned.Dequeue();
        }


        private void CacheTime()
        {
            LastUsageTime = Time.time;
        }

        public void SpawnToDespawned(Transform prefab, Transform parent = null)
        {
            CacheTime();

            prefab.gameObject.SetActive(false);
            var obj = GameObject.Instantiate(prefab, parent);
            Despawned.Enqueue(obj);
            prefab.gameObject.SetActive(true);
        }

        public Transform Spawn(Transform prefab)
        {
            // Marked non-empty first. Only Despawn sets it back, and only once Spawned is empty.
            IsSpawnedEmpty = false;
            Transform clone = null;

            if (Despawned.Count > 0)
            {
                while (Despawned.Count > 0)
                {
                    clone = Despawned.Dequeue();

                    // A queued instance destroyed elsewhere, such as by a scene unload, compares
                    // equal to null under Unity's rules and is dropped here.
                    if (clone == null)
                    {
                        Debug.LogError("Error: Null instance dequeued for prefab " + prefab.name, prefab);
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // If still nothing - create a new instance
            if (clone == null)
            {
                // Deactivating the prefab first makes the copy start inactive, so its components
                // wake only when the Pool activates it after placing it.
                prefab.gameObject.SetActive(false);
                clone = GameObject.Instantiate(prefab);
                prefab.gameObject.SetActive(true);
            }

            Spawned.Add(clone);


            return clone;
        }

        public void Despawn(Transform instance)
        {
            // If in spawned list remove it first
            if (Spawned.Contains(instance))
            {
                Spawned.Remove(instance);
            }

            CacheTime();

            if(Spawned.Count == 0)
            {
                IsSpawnedEmpty = true;
            }

            Despawned.Enqueue(instance);
            instance.gameObject.SetActive(false);
        }
    }
}
