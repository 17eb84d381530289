/*
 * Keeps the game's registry of audio clip data in one ScriptableObject asset, loaded lazily from
 * Resources as a list of packs that each hold clip data. Lookups use two dictionaries built on
 * demand from that list: one keyed by pack ID and then clip ID, and one flat map keyed by clip ID
 * across all packs. PrepareCachedData flattens the packs into parallel ID lists, which
 * AudioClipPlayData.CacheIndices searches with IndexOf to store integer indices. Failed clip
 * lookups log an error and return DefaultAudioClipData instead of null.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/AudioDataManager", fileName = "AudioDataManager")]

public class AudioDataManager : ScriptableObject, ICompositeDataManager<AudioClipData>
{
    public static string ResourcePath = "AudioDataManager";

    private static AudioDataManager _instance;
    /// <summary>
    /// Loads the asset on first access and tries again on each access while loading fails. If no
    /// asset of this type exists at ResourcePath, it logs a warning and returns null, so any caller
    /// that then dereferences Instance throws.
    /// </summary>
    public static AudioDataManager Instance
    {
        get
        {
            // Initialization
            if (_instance == null)
            {
                LoadInstance();
            }
            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }

            return _instance;
        }
    }

    private static void LoadInstance()
    {
        // The as cast yields null when a resource at the path exists but is not an
        // AudioDataManager, and Instance then reports that as missing.
        _instance = Resources.Load(ResourcePath) as AudioDataManager;
    }

    [Header("Flags")]
    public bool ShouldLogPlayClip = false;

    /// <summary>
    /// GetAudioClipDataByID returns this for any unknown pack or clip ID. If it is left unassigned,
    /// those lookups return null.
    /// </summary>
    [Header("Default Audio Clip Data - to prevent null and keep the game running")]
    public AudioClipData DefaultAudioClipData;

    [Header("Audio Clip Data Pack List")]
    public List<AudioClipDataPack> AudioClipDataPackList = new List<AudioClipDataPack>();

    /* ClipPackDictionary
     * Key = Pack ID
     * Value = Dictionary with inner key value pairs
     *      Key = AudioClipData ID
     *      Value = AudioClipData
     *      
     * */
    public Dictionary<string, Dictionary<string, AudioClipData>> ClipPackDictionary;

    /// <summary>
    /// Holds the number of pack keys at the last rebuild. Its start value of -1 never matches a
    /// list count, so the first check always rebuilds. Duplicate pack IDs leave it below
    /// AudioClipDataPackList.Count, so every later check rebuilds again.
    /// </summary>
    [System.NonSerialized]
    private int ClipPackDictionaryKeysCount = -1;

    /// <summary>
    /// Used when no pack ID is given. When a clip ID appears in several packs, the first pack in
    /// list order wins.
    /// </summary>
    public Dictionary<string, AudioClipData> ClipDataDictionary;

    // ------------ Audio Clip Index Cache ------------
    [System.Serializable]
    public class ListString
    {
        public List<string> List = new List<string>();
    }

    /// <summary>
    /// The cached lists follow AudioClipDataPackList order: entry i of the pack ID list names the
    /// pack whose clip IDs are in entry i of CachedAudioClipIDsOverDataPacks. The two flattened
    /// lists share indices, in pack-then-clip order.
    /// </summary>
    [Header("Index Caching Data")]
    public List<string> CachedAudioClipDataPackIDList = new List<string>();
    public List<ListString> CachedAudioClipIDsOverDataPacks = new List<ListString>();
    public List<string> CachedAllAudioClipIDs = new List<string>();

    public List<AudioClipData> CachedAllAudioClipData = new List<AudioClipData>();

    public void CustomInitialize()
    {
        CheckBuildAudioClipDataPackDictionary(true);
        CheckBuildAudioClipDataDictionary(true);
    }

    public void ClearDictionaries()
    {
        if (ClipPackDictionary != null)
        {
            ClipPackDictionary.Clear();
            ClipPackDictionary = null;
        }

        if (ClipDataDictionary != null)
        {
            ClipDataDictionary.Clear();
            ClipDataDictionary = null;
        }

        Debug.LogError("AudioDataManager DataDictionaries cleared");
    }

    /// <summary>
    /// Empties the lists in place, whereas PrepareCachedData assigns new lists. Anyone still
    /// holding these list references therefore sees them empty.
    /// </summary>
    public void ClearCachedData()
    {
        CachedAudioClipDataPackIDList.Clear();
        CachedAudioClipIDsOverDataPacks.Clear();
        CachedAllAudioClipIDs.Clear();
        CachedAllAudioClipData.Clear();
    }

    /// <summary>
    /// Example: pack A with clips x and y, plus pack B with clip z, gives pack IDs [A,B], per-pack
    /// IDs [[x,y],[z]] and all IDs [x,y,z]. Repeated IDs stay in the lists, so IndexOf finds the
    /// first position.
    /// </summary>
    public void PrepareCachedData()
    {
        CachedAudioClipDataPackIDList = new List<string>();
        CachedAudioClipIDsOverDataPacks = new List<ListString>();
        CachedAllAudioClipIDs = new List<string>();
        CachedAllAudioClipData = new List<AudioClipData>();

        for (int i = 0; i < AudioClipDataPackList.Count; ++i)
        {
            AudioClipDataPack clipDataPack = AudioClipDataPackList[i];
            CachedAudioClipDataPackIDList.Add(clipDataPack.PackID);

            List<AudioClipData> clipList = clipDataPack.ClipList;
            int clipCount = clipList.Count;

            // Clips over Packs
            List<string> l = new List<string>();
            for (int j = 0; j < clipCount; ++j)
            {
                AudioClipData clipData = clipList[j];

                l.Add(clipData.ID);

                // All Clips
                CachedAllAudioClipIDs.Add(clipData.ID);
                CachedAllAudioClipData.Add(clipData);
            }

            CachedAudioClipIDsOverDataPacks.Add(new ListString() { List = l });
        }
    }

    public void CheckBuildAudioClipDataPackDictionary(bool forceRebuild = false)
    {
        // Rebuilds when forced, when the dictionary is missing, or when the pack count differs
        // from the key count of the last build. Adding or removing a pack triggers a rebuild, but
        // editing clips inside a pack does not.
        if (forceRebuild || ClipPackDictionary == null || ClipPackDictionaryKeysCount != AudioClipDataPackList.Count)
        {
            Debug.LogWarning("Rebuild audio clip data dictionary");

            if (ClipPackDictionary == null)
            {
                ClipPackDictionary = new Dictionary<string, Dictionary<string, AudioClipData>>();
            }
            else
            {
                ClipPackDictionary.Clear();
            }
            for (int i = 0; i < AudioClipDataPackList.Count; ++i)
            {
                var clipDataOverIDDict = new Dictionary<string, AudioClipData>();

                var clipPack = AudioClipDataPackList[i];
                // A repeated pack ID is logged and its whole clip list is skipped, so only the
                // first pack with that ID is searchable here.
                if (ClipPackDictionary.ContainsKey(clipPack.PackID))
                {
                    Debug.LogError("Duplicate pack ID " + clipPack.PackID + " repeated in file \"" + clipPack.name + "\"", clipPack);
                }
                else
                {
                    ClipPackDictionary.Add(clipPack.PackID, clipDataOverIDDict);
                    var clipList = clipPack.ClipList;

                    for (int j = 0; j < clipList.Count; ++j)
                    {
                        // Null entries and repeated clip IDs within one pack are logged and
                        // skipped; the first clip with a given ID stays.
                        if (clipList[j] == null)
                        {
                            Debug.LogError("Clip missing - null reference at index " + j + " in PackID " + clipPack.PackID + " in file " + clipPack.name,
                                clipPack);
                        }
                        else if (clipDataOverIDDict.ContainsKey(clipList[j].ID))
                        {
                            Debug.LogError("Duplicate clip ID " + clipList[j].ID + " originally in file \"" + clipDataOverIDDict[clipList[j].ID].name + "\" and repeated in file \"" + clipList[j].name + "\" in the same PackID " + clipPack.PackID + " in file " + clipPack.name, clipPack);
                        }
                        else
                        {
                            clipDataOverIDDict.Add(clipList[j].ID, clipList[j]);
                        }
                    }
                }
            }
            ClipPackDictionaryKeysCount = ClipPackDictionary.Keys.Count;
        }
    }

    public void CheckBuildAudioClipDataDictionary(bool forceRebuild = false)
    {
        if (forceRebuild || ClipDataDictionary == null || ClipDataDictionary.Keys.Count != AudioClipDataPackList.Count)
        {
            if (ClipDataDictionary == null)
            {
                ClipDataDictionary = new Dictionary<string, AudioClipData>();
            }
            else
            {
                ClipDataDictionary.Clear();
            }

            // Walks every pack, including those with a duplicate pack ID, so their clips are
            // reachable through the flat map even though the pack dictionary skips them.
            for (int i = 0; i < AudioClipDataPackList.Count; ++i)
            {
                AudioClipDataPack clipDataPack = AudioClipDataPackList[i];
                List<AudioClipData> dataList = clipDataPack.ClipList;

                for (int j = 0; j < dataList.Count; ++j)
                {
                    if (dataList[j] == null)
                    {
                        Debug.LogError("Clip missing - null reference at index " + j + " in PackID \"" + clipDataPack.PackID + "\"", clipDataPack);
                    }
                    else if (ClipDataDictionary.ContainsKey(dataList[j].ID))
                    {
                        Debug.LogError("Duplicate clip ID \"" + dataList[j].ID + "\" originally in file \"" + ClipDataDictionary[dataList[j].ID].name + "\" and repeated in file \"" + dataList[j].name + "\"");
                    }
                    else
                    {
                        ClipDataDictionary.Add(dataList[j].ID, dataList[j]);
                    }


                }
            }
        }
    }

    public bool HasAudioClipDataPack(string dataPackID)
    {
        CheckBuildAudioClipDataPackDictionary();
        if (ClipPackDictionary.ContainsKey(dataPackID))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The dictionary only guards the search. The pack itself comes from a linear scan that returns
    /// the first list entry with the ID, which matches the first-wins dictionary build. Unknown IDs
    /// return null, not a default.
    /// </summary>
    public AudioClipDataPack GetAudioClipDataPackByID(string dataPackID)
    {
        CheckBuildAudioClipDataPackDictionary();

        if (ClipPackDictionary.ContainsKey(dataPackID))
        {
            for (int i = 0; i < AudioClipDataPackList.Count; ++i)
            {
                if (AudioClipDataPackList[i].PackID.Equals(dataPackID))
                {
                    return AudioClipDataPackList[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Dictionary entries are never null, so this returns null only when the lookup falls back to
    /// an unassigned DefaultAudioClipData.
    /// </summary>
    public AudioClip GetAudioClipByID(string clipID, string dataPackID = "")
    {
        AudioClipData data = GetAudioClipDataByID(clipID, dataPackID);
        if (data != null)
        {
            return data.GetClip();
        }

        return null;
    }

    /// <summary>
    /// Branches like GetAudioClipDataByID but never logs or falls back. A non-empty pack ID
    /// searches only that pack; a null or empty one searches the flat map.
    /// </summary>
    public bool HasAudioClipData(string clipID, string dataPackID = "")
    {
        if (!string.IsNullOrEmpty(dataPackID))
        {
            CheckBuildAudioClipDataPackDictionary();
            if (ClipPackDictionary.ContainsKey(dataPackID))
            {
                Dictionary<string, AudioClipData> d = ClipPackDictionary[dataPackID];
                if (d.ContainsKey(clipID))
                {
                    return true;
                }
            }

            return false;
        }
        else
        {
            CheckBuildAudioClipDataDictionary();
            if (ClipDataDictionary.ContainsKey(clipID))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Example: ("x", "") searches the flat map. ("x", "B") searches only pack B, and returns the
    /// default with an error if B lacks x, even when another pack has it.
    /// </summary>
    public AudioClipData GetAudioClipDataByID(string clipID, string dataPackID = "")
    {
        if (!string.IsNullOrEmpty(dataPackID))
        {
            CheckBuildAudioClipDataPackDictionary();

            if (ClipPackDictionary.ContainsKey(dataPackID))
            {
                Dictionary<string, AudioClipData> d = ClipPackDictionary[dataPackID];
                if (d.ContainsKey(clipID))
                {
                    return d[clipID];
                }
                else
                {
                    Debug.LogError("Data pack \"" + dataPackID + "\" does not contain clip with ID \"" + clipID + "\", returning default", this);
                }
            }
            else
            {
                Debug.LogError("No data pack id found \"" + dataPackID + "\", returning default", this);
            }
        }
        else
        {
            CheckBuildAudioClipDataDictionary();
            if (ClipDataDictionary.ContainsKey(clipID))
            {
                return ClipDataDictionary[clipID];
            }
            else
            {
                Debug.LogError("No clip id found \"" + clipID + "\", returning default", this);
            }
        }

        return DefaultAudioClipData;
    }

    /// <summary>
    /// The argument order is swapped for the underlying call: groupId is the pack ID and objectId
    /// is the clip ID.
    /// </summary>
    public AudioClipData GetByID(string groupId, string objectId)
    {
        return GetAudioClipDataByID(objectId, groupId);
    }

    public Object GetObjectByID(string groupId, string objectId)
    {
        return GetByID(groupId, objectId);
    }

    public AudioClipData GetByID(string id)
    {
        return GetAudioClipDataByID(id);
    }

    public Object GetObjectByID(string id)
    {
        return GetByID(id);
    }

    /// <summary>
    /// Reads the pack list directly, so IDs come in pack-then-clip order with duplicates kept,
    /// matching CachedAllAudioClipIDs.
    /// </summary>
    public List<string> GetIDs()
    {
        List<string> ids = new List<string>();

        for (int i = 0; i < AudioClipDataPackList.Count; ++i)
        {
            List<AudioClipData> dataList = AudioClipDataPackList[i].ClipList;
            for (int j = 0; j < dataList.Count; ++j)
            {
                ids.Add(dataList[j].ID);
            }
        }

        return ids;
    }

    public List<string> GetGroupIDs()
    {
        List<string> ids = new List<string>();
        for (int i = 0; i < AudioClipDataPackList.Count; ++i)
        {
            ids.Add(AudioClipDataPackList[i].PackID);
        }

        return ids;
    }

    /// <summary>
    /// Takes the keys of one pack's dictionary, so duplicates are already removed, and an unknown
    /// pack gives an empty list. Dictionary key order need not match the pack's clip order.
    /// </summary>
    public List<string> GetIDs(string dataPackID)
    {
        List<string> ids = new List<string>();

        CheckBuildAudioClipDataPackDictionary();
        if (ClipPackDictionary.ContainsKey(dataPackID))
        {
            Dictionary<string, AudioClipData> idMap = ClipPackDictionary[dataPackID];
            foreach (string id in idMap.Keys)
            {
                ids.Add(id);
            }
        }

        return ids;
    }
}
