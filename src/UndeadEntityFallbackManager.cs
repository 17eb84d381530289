/*
 * Runs a repeating check for entities in the player's current sector that are registered under
 * CheckID and still active in the hierarchy but report not alive, and forces them to be killed. It
 * waits RecheckTime seconds between passes and looks at up to EntitiesPerFrame entities per pass,
 * one per frame. Each pass resumes from where the previous one stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class UndeadEntityFallbackManager : MonoBehaviour
{
    private WaitForSeconds _waitForSeconds;
    private int _currentIndex;
    public float RecheckTime = 0.5f;
    public int EntitiesPerFrame = 5;
    public string CheckID = "Enemy";

    private Coroutine _checkRoutine;

    private SectorRegistrationRuntimeManager _sectorRegistrationManager;

    void OnEnable()
    {
        if (_checkRoutine == null)
        {
            _currentIndex = 0;
            // The WaitForSeconds is built once and reused, so a later change to RecheckTime has no
            // effect until this runs again.
            _waitForSeconds = new WaitForSeconds(RecheckTime);
            _sectorRegistrationManager = SectorRegistrationRuntimeManager.Instance;
            StartCoroutine(CheckRoutine());
        }
    }

    private IEnumerator CheckRoutine()
    {
        List<SectorRegistrationBase> entityList = new List<SectorRegistrationBase>();
        while (true)
        {
            yield return _waitForSeconds;
            // Passes are skipped while there is no GalaxyHexCellDiscoveryTracker or the player has
            // no current cell.
            if (GalaxyHexCellDiscoveryTracker.Instance == null) continue;

            var currentCell = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
            if (currentCell != null)
            {
                var sectorID = currentCell.MySector.ID;

                // A snapshot list is used, so a kill that unregisters the entity cannot change
                // what is being iterated.
                entityList.Clear();
                var regSet = _sectorRegistrationManager.GetRegisteredEntities(sectorID, CheckID);
                if (regSet != null) entityList.AddRange(regSet);

                if (entityList.Count > 0)
                {
                    // Wraps the cursor to the current size. With 12 entities and 5 per pass,
                    // passes cover 0-4, then 5-9, then only 10-11 because the loop also stops at
                    // the end. Then 12 % 12 restarts the next pass at 0.
                    _currentIndex = _currentIndex % entityList.Count;
                    for (int i = 0; i < EntitiesPerFrame && _currentIndex < entityList.Count; i++)
                    {
                        var entity = entityList[_currentIndex];
                        if (entity != null && entity.gameObject.activeInHierarchy)
                        {
                            var entityInterface = entity.GetComponent<EntityInterface>();
                            if (entityInterface != null && !entityInterface.IsAlive)
                            {
                                Debug.LogErrorFormat(
                                    "CRITIAL -- Entity {0} is dead but wasn't despawned! Forcing death.",
                                    entityInterface.gameObject);
                                try
                                {
                                    entityInterface.DestroyableStatEntity.Kill();
                                }
                                catch (System.Exception e)
                                {
                                    Debug.LogError("Force kill produced exception: " + e);
                                    // If Kill throws, the entity's InterfaceTransform is handed to
                                    // the pool's DestroyInstance instead.
                                    Utilities.Pool.Instance.DestroyInstance(entityInterface.InterfaceTransform);
                                }
                            }
                        }

                        _currentIndex++;
                        // Yielding after each entity spreads the checks out to one per frame.
                        yield return null;
                    }
                }
            }
        }
    }

    void OnDisable()
    {
        // Clears the routine handle so the null check in OnEnable passes again.
        _checkRoutine = null;
    }
}
