/*
 * Spawns every object of the listed themes through the Pool one at a time at the origin with no
 * rotation, waits, then despawns them in spawn order and calls an optional callback. Spawn stores
 * the callback and starts SpawnCoroutine by name. Sound playback is switched off through
 * AudioRuntimeManager.CanPlaySounds for the whole run and switched back on at the end. With
 * CanSpawn false, Spawn does nothing.
 */
using Belvaren.Data.GameObjectTheme;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutinedObjectSpawner : MonoBehaviour
{
    private Action _callback;

    public List<string> ThemeIDsToSpawn = new List<string>();
    public float InitialDelay = 1.0f;
    public float DelayBetweenObjectSpawn = 0.05f;
    public float DelayBeforeDespawn = 1.0f;
    public float DelayBetweenObjectDespawn = 0.05f;
    public float DelayAfterObjectDespawn = 1.0f;
    public bool CanSpawn = true;

    public void Spawn(Action callback = null)
    {
        if(CanSpawn == false)
        {
            return;
        }

        // Only one callback is kept, so starting a second run before the first ends replaces it,
        // and the first run would then invoke the newer callback.
        _callback = callback; 

        StartCoroutine("SpawnCoroutine");
    }

    private IEnumerator SpawnCoroutine()
    {
        yield return null;

        AudioRuntimeManager.Instance.CanPlaySounds = false;
        var spawnedObjects = new List<Transform>();



        yield return new WaitForSeconds(InitialDelay);


        var wfsSpawn = new WaitForSeconds(DelayBetweenObjectSpawn);
        for (int i = 0; i < ThemeIDsToSpawn.Count; i++)
        {
            string t = ThemeIDsToSpawn[i];
            List<string> objectNames = GameObjectThemeDataManager.Instance.GetAllGameObjectIDsFromTheme(t);
            for (int j = 0; j < objectNames.Count; j++)
            {
                string oName = objectNames[j];
                GameObject go = GameObjectThemeDataManager.Instance.GetGameObjectByID(oName);

                if (go != null)
                {
                    Transform tr = Utilities.Pool.Instance.Spawn(go.transform, Vector3.zero, Quaternion.identity);
                    spawnedObjects.Add(tr);

                    // The delay follows only IDs that resolved to a prefab; IDs with no GameObject
                    // are skipped without waiting.
                    yield return wfsSpawn;
                }
            }
        }



        yield return new WaitForSeconds(DelayBeforeDespawn);

        yield return null;


        var wfsDespawn = new WaitForSeconds(DelayBetweenObjectDespawn);
        for (int i = 0; i < spawnedObjects.Count; i++)
        {
            Utilities.Pool.Instance.Despawn(spawnedObjects[i]);
            yield return wfsDespawn;
        }


        yield return new WaitForSeconds(DelayAfterObjectDespawn);

        AudioRuntimeManager.Instance.CanPlaySounds = true;

        if(_callback != null)
        {
            _callback();
        }
    }
}
