/*
 * Keeps a runtime index of registered objects by sector and tag, plus an optional second index by
 * grid cell, and answers counts, lookups and emptiness checks against it. Tag strings are mapped
 * to small integer IDs the first time they are seen, and both indexes are keyed by those IDs.
 * Register and Unregister keep the two indexes in step. Unregister raises OnSectorIDTagEmptied
 * when a sector's set for a tag empties, and a cell's OnRegisteredCountChanged on each removal
 * from that cell. Instance finds or creates a single manager on demand and attaches an
 * UndeadEntityFallbackManager once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class SectorRegistrationRuntimeManager : MonoBehaviour
{
    /// <summary>
    /// Maps sector ID, then tag ID, to the set of objects registered there; GetRegisteredEntities
    /// hands these sets out directly.
    /// </summary>
    public Dictionary<int, Dictionary<int, HashSet<SectorRegistrationBase>>> RegisteredEntities =
        new Dictionary<int, Dictionary<int, HashSet<SectorRegistrationBase>>>();

    /// <summary>
    /// Maps tag strings to IDs and back. CheckAddTagID assigns IDs in insertion order starting at
    /// 0, and they are only cleared in OnDestroy.
    /// </summary>
    public Dictionary<string, int> SharedTagDictionary = new Dictionary<string, int>();
    public Dictionary<int, string> SharedTagDictionaryReverse = new Dictionary<int, string>();

    /// <summary>
    /// Raised with the sector ID and tag ID when an Unregister leaves that set empty.
    /// </summary>
    public SafeEvent<int, int> OnSectorIDTagEmptied = new SafeEvent<int, int>();
    private static SectorRegistrationRuntimeManager _instance;
    private bool _isInitialized;

    /// <summary>
    /// Holds the per-cell set of objects for one tag, plus the listeners told whenever an object is
    /// removed from it.
    /// </summary>
    public class CellRegistrationData
    {
        public HashSet<SectorRegistrationBase> RegisteredEntities = new HashSet<SectorRegistrationBase>();
        public SafeEvent<CellRegistrationData> OnRegisteredCountChanged = new SafeEvent<CellRegistrationData>();

        /// <summary>
        /// Clears the listeners and the set and nulls both fields, so the instance cannot be used
        /// afterwards.
        /// </summary>
        public void Clear()
        {
            OnRegisteredCountChanged.ClearDelegate();
            OnRegisteredCountChanged = null;
            RegisteredEntities.Clear();
            RegisteredEntities = null;
        }
    }

    /// <summary>
    /// Maps tag ID, then cell, to that cell's data; only tags whose tag data has
    /// IsUsedInCellRegister get entries through Register.
    /// </summary>
    public Dictionary<int, Dictionary<Point2Int, CellRegistrationData>> CellRegisteredDictionary =
        new Dictionary<int, Dictionary<Point2Int, CellRegistrationData>>();

    public static SectorRegistrationRuntimeManager Instance
    {
        get
        {
            // Falls back to any scene instance and, failing that, creates a new GameObject
            // carrying this component.
            if (_instance == null)
            {
                _instance = FindObjectOfType<SectorRegistrationRuntimeManager>();
                if (_instance == null)
                {
                    _instance = new GameObject("SectorRegistrationRuntimeManager_FORCED")
                        .AddComponent<SectorRegistrationRuntimeManager>();
                }
            }

            // Initialize is called on every access; its flag makes the fallback-manager setup run
            // only once per instance.
            _instance.Initialize();
            return _instance;
        }
    }

    private void Initialize()
    {
        if (!_isInitialized)
        {
            _isInitialized = true;
            var deathComponent = GetComponent<UndeadEntityFallbackManager>();
            if (deathComponent == null)
            {
                gameObject.AddComponent<UndeadEntityFallbackManager>();
            }
        }
    }

    /// <summary>
    /// Empties all indexes, drops event listeners and clears the static reference, so the next
    /// Instance access finds or creates a new manager.
    /// </summary>
    private void OnDestroy()
    {
        foreach (var sector in RegisteredEntities)
        {
            foreach (var tag in sector.Value)
            {
                tag.Value.Clear();
            }

            sector.Value.Clear();
        }

        RegisteredEntities.Clear();

        SharedTagDictionary.Clear();
        SharedTagDictionaryReverse.Clear();

        OnSectorIDTagEmptied.ClearDelegate();

        foreach (var tagCell in CellRegisteredDictionary)
        {
            tagCell.Value.Clear();
        }

        CellRegisteredDictionary.Clear();

        _instance = null;
    }

    /// <summary>
    /// Sums the set sizes for the tag across every sector, so sets of 3 and 2 give 5. Returns -1
    /// when the tag has no ID yet or an exception is caught. A sector without that tag logs an
    /// error, but counting continues.
    /// </summary>
    public int GetCountOfEntitiesWithTagInAllSectors(string tag)
    {
        try
        {
            int tagID = -1;

            if (SharedTagDictionary.TryGetValue(tag, out tagID))
            {
                int entityCount = 0;
                foreach (var sectorEntitySet in RegisteredEntities)
                {
                    var sectorDict = sectorEntitySet.Value;
                    HashSet<SectorRegistrationBase> entitySet = null;
                    if (sectorDict.TryGetValue(tagID, out entitySet))
                    {
                        entityCount += entitySet.Count;
                    }
                    else
                    {
                        Debug.LogError("No Enemies in that tag");
                    }
                }

                return entityCount;
            }
            else
            {
                Debug.LogError("No Tag \"" + tag + "\" returning -1");
            }
        }
        catch (Exception exc)
        {
            Debug.LogException(exc);
        }

        return -1;
    }

    /// <summary>
    /// Returns the stored set itself, not a copy, or null when the sector, the tag or that pairing
    /// is unknown.
    /// </summary>
    public HashSet<SectorRegistrationBase> GetRegisteredEntities(int sector, string tagId)
    {
        if (RegisteredEntities.ContainsKey(sector) && SharedTagDictionary.ContainsKey(tagId))
        {
            var tagIDKEY = SharedTagDictionary[tagId];
            var sectorDict = RegisteredEntities[sector];
            if (sectorDict.ContainsKey(tagIDKEY))
            {
                return sectorDict[tagIDKEY];
            }
        }

        return null;
    }

    /// <summary>
    /// Lets listeners attach to a cell before anything is registered there, creating the tag ID and
    /// empty cell data on demand. Tags without IsUsedInCellRegister only log a warning.
    /// </summary>
    public void SubscribeToCellUnregister(string tag, Point2Int cellID, Action<CellRegistrationData> action)
    {
        var tagData = RegistrationTagDataManager.Instance.GetByID(tag);
        if (tagData.IsUsedInCellRegister)
        {
            CheckAddTagID(tag);
            var id = SharedTagDictionary[tag];

            if (!CellRegisteredDictionary.ContainsKey(id)) CellRegisteredDictionary.Add(id, new Dictionary<Point2Int, CellRegistrationData>());

            var cellDict = CellRegisteredDictionary[id];

            if (!cellDict.ContainsKey(cellID)) cellDict.Add(cellID, new CellRegistrationData());

            var data = cellDict[cellID];

            data.OnRegisteredCountChanged.AddListener(action);
        }
        else
        {
            Debug.LogWarning("Subscribing to cell unregister for invalid id \"" + tag + "\"");
        }
    }

    /// <summary>
    /// The first instance to wake becomes the singleton; any later one destroys its GameObject.
    /// </summary>
    private void Awake()
    {
        if (_instance == null)
            _instance = this;
        else if (_instance != this)
        {
            Debug.LogWarning("Duplicate SectorRegistrationRuntimeManager, deleting duplicate");
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Adds the object to its sector/tag set and, for cell-registered tags, to its cell set. A
    /// duplicate at either level is logged and not added again. Adding to a cell does not raise
    /// OnRegisteredCountChanged.
    /// </summary>
    public void Register(SectorRegistrationBase regObject)
    {
        if (!RegisteredEntities.ContainsKey(regObject.SectorID))
        {
            RegisteredEntities.Add(regObject.SectorID,
                new Dictionary<int, HashSet<SectorRegistrationBase>>());
        }

        // A negative RegistrationTagID means the object has no ID yet, so one is derived from its
        // tag data's ID string and stored on the object.
        if (regObject.RegistrationTagID < 0)
        {
            SetupTag(regObject);
        }

        var sectorIDDictionary = RegisteredEntities[regObject.SectorID];
        if (!sectorIDDictionary.ContainsKey(regObject.RegistrationTagID))
        {
            sectorIDDictionary.Add(regObject.RegistrationTagID, new HashSet<SectorRegistrationBase>());
        }

        var regHashSet = sectorIDDictionary[regObject.RegistrationTagID];
        if (regHashSet.Contains(regObject))
        {
            Debug.LogError("Registering object " + regObject.gameObject.name + " is already Registered!",
                regObject);
        }
        else
        {
            regHashSet.Add(regObject);
        }

        // The reverse map turns the numeric ID back into the string that
        // RegistrationTagDataManager looks up.
        var tagData = RegistrationTagDataManager.Instance.GetByID(SharedTagDictionaryReverse[regObject.RegistrationTagID]);
        if (tagData.IsUsedInCellRegister)
        {
            if (!CellRegisteredDictionary.ContainsKey(regObject.RegistrationTagID))
            {
                CellRegisteredDictionary.Add(regObject.RegistrationTagID,
                    new Dictionary<Point2Int, CellRegistrationData>());
            }

            var cellDict = CellRegisteredDictionary[regObject.RegistrationTagID];

            if (!cellDict.ContainsKey(regObject.CellID))
            {
                cellDict.Add(regObject.CellID, new CellRegistrationData());
            }

            var regData = cellDict[regObject.CellID];

            if (regData.RegisteredEntities.Contains(regObject))
            {
                Debug.LogError("Registering object " + regObject.gameObject.name + " is already Registered!",
                    regObject);
            }
            else
            {
                regData.RegisteredEntities.Add(regObject);
            }
        }
    }

    private void SetupTag(SectorRegistrationBase regObject)
    {
        CheckAddTagID(regObject.RegistrationTagData.ID);
        regObject.RegistrationTagID = SharedTagDictionary[regObject.RegistrationTagData.ID];
    }

    /// <summary>
    /// The new ID is the current key count, so the first three distinct tags get 0, 1 and 2.
    /// </summary>
    private void CheckAddTagID(string id)
    {
        if (!SharedTagDictionary.ContainsKey(id))
        {
            int newID = SharedTagDictionary.Keys.Count;
            SharedTagDictionary.Add(id, newID);
            SharedTagDictionaryReverse.Add(newID, id);
        }
    }

    /// <summary>
    /// Reverses Register using the object's SectorID, RegistrationTagID and CellID, which must
    /// still hold the values used at registration. A missing sector or tag logs an error and
    /// returns before the cell index is touched.
    /// </summary>
    public void Unregister(SectorRegistrationBase regObject)
    {
        if (!RegisteredEntities.ContainsKey(regObject.SectorID))
        {
            Debug.LogError(
                "No key for sector ID " + regObject.SectorID + " for object trying to unregister " +
                regObject.gameObject.name, regObject);
            return;
        }

        var sectorIDDictionary = RegisteredEntities[regObject.SectorID];
        if (!sectorIDDictionary.ContainsKey(regObject.RegistrationTagID))
        {
            Debug.LogError(
                "No registration tag ID " + regObject.RegistrationTagID + " for object trying to unregister " +
                regObject.gameObject.name, regObject);
            return;
        }

        var regHashSet = sectorIDDictionary[regObject.RegistrationTagID];
        if (!regHashSet.Contains(regObject))
        {
            Debug.LogError("Registering object " + regObject.gameObject.name + " is already Unregistered!",
                regObject);
        }
        else
        {
            regHashSet.Remove(regObject);
            // The emptied event fires only on the removal that brings the set to zero, not on a
            // repeated unregister.
            if (regHashSet.Count == 0)
            {
                OnSectorIDTagEmptied.Invoke(regObject.SectorID, regObject.RegistrationTagID);
            }
        }

        if (CellRegisteredDictionary.ContainsKey(regObject.RegistrationTagID))
        {
            var cellDict = CellRegisteredDictionary[regObject.RegistrationTagID];

            if (cellDict.ContainsKey(regObject.CellID))
            {
                var regData = cellDict[regObject.CellID];

                // Cell listeners hear about every removal and receive the cell data, so they can
                // read what remains.
                if (regData.RegisteredEntities.Contains(regObject))
                {
                    regData.RegisteredEntities.Remove(regObject);
                    regData.OnRegisteredCountChanged.Invoke(regData);
                }
            }
        }
    }

    /// <summary>
    /// Unknown sectors and tags count as empty.
    /// </summary>
    public bool IsTagEmpty(int sectorID, string tag)
    {
        if (RegisteredEntities.ContainsKey(sectorID) && SharedTagDictionary.ContainsKey(tag))
        {
            var sectorDict = RegisteredEntities[sectorID];
            var tagID = SharedTagDictionary[tag];
            if (sectorDict.ContainsKey(tagID))
            {
                return sectorDict[tagID].Count == 0;
            }
        }

        return true;
    }

    /// <summary>
    /// Calls Die on every EntitySectorRegistration in the player's current sector, across all tags,
    /// after forcing its occlusion active.
    /// </summary>
    public void KillAllInCurrentSector()
    {
        var sectorID = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell().MySector.ID;
        if (RegisteredEntities.ContainsKey(sectorID))
        {
            foreach (var tagEntitySet in RegisteredEntities[sectorID])
            {
                var entitySet = tagEntitySet.Value;
                // Collecting into a separate list first means any set changes caused by Die do not
                // disturb the enumeration of that set.
                var entityList = new List<EntitySectorRegistration>();
                foreach (SectorRegistrationBase entityBase in entitySet)
                {
                    if (entityBase is EntitySectorRegistration)
                    {
                        entityList.Add(entityBase as EntitySectorRegistration);
                    }
                }

                for (int i = 0; i < entityList.Count; i++)
                {
                    entityList[i].MyInterface.ForceActivateOcclusion();
                    entityList[i].MyInterface.AsEntityInterface.DestroyableStatEntity.Die();
                }
            }
        }
    }

    /// <summary>
    /// Force-despawns every OcclusionObjectSectorRegistration with the tag in the player's current
    /// sector and returns how many there were. An unknown tag logs a warning and returns 0.
    /// </summary>
    public int DespawnAllOcclusionObjectsInCurrentSector(string tag)
    {
        var count = 0;
        if (SharedTagDictionary.ContainsKey(tag))
        {
            var sectorID = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell().MySector.ID;
            var tagID = SharedTagDictionary[tag];
            if (RegisteredEntities.ContainsKey(sectorID))
            {
                var sectorDict = RegisteredEntities[sectorID];
                if (sectorDict.ContainsKey(tagID))
                {
                    HashSet<SectorRegistrationBase> entitySet = sectorDict[tagID];
                    // Copied out for the same reason as above, because despawning may change the
                    // set.
                    var entityList = new List<OcclusionObjectSectorRegistration>();
                    foreach (SectorRegistrationBase entityBase in entitySet)
                    {
                        if (entityBase is OcclusionObjectSectorRegistration)
                        {
                            entityList.Add(entityBase as OcclusionObjectSectorRegistration);
                        }
                    }

                    count += entityList.Count;
                    for (int i = 0; i < entityList.Count; i++)
                    {
                        entityList[i].ForceDespawn();
                    }
                }
            }
        }
        else
        {
            Debug.LogWarning("No tag registered \"" + tag + "\", aborting.");
        }


        return count;
    }
}
