/*
 * ScriptableObject asset, loaded from Resources, that holds the registration tags with their flags
 * and looks them up by TagID through a lazily built dictionary. Unknown IDs fall back to
 * DefaultTagData with an error log, and CheckForDuplicatesAll reports repeated IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/RegistrationTagDataManager", fileName = "RegistrationTagDataManager")]
public class RegistrationTagDataManager : ScriptableObject, IDataManager<RegistrationTagDataManager.TagData>
{
    public static string ResourcePath = "RegistrationTagDataManager";
    [Serializable]
    public class TagData
    {
        public string TagID;
        public bool IsUsedInCellRegister;
        public bool IsUsedInItemResearchRefresh;
    }

    public TagData DefaultTagData = new TagData();
    public List<TagData> TagDataList = new List<TagData>();

    /// <summary>
    /// IDs are returned in list order, duplicates included.
    /// </summary>
    public List<string> GetIDs()
    {
        List<string> ids = new List<string>();
        for (int i = 0; i < TagDataList.Count; i++)
        {
            ids.Add(TagDataList[i].TagID);
        }
        return ids;
    }

    [NonSerialized]
    Dictionary<string, TagData> TagDataDictionary;
    /// <summary>
    /// Rebuilds when forced, on first use, or when the dictionary size differs from the list count;
    /// renaming an entry without changing the count keeps the old keys until forceRebuild is
    /// passed. Dictionary.Add throws on a duplicate or null TagID.
    /// </summary>
    void CheckBuildDictionary(bool forceRebuild = false)
    {
        if(forceRebuild || TagDataDictionary == null || TagDataDictionary.Keys.Count != TagDataList.Count)
        {
            if (TagDataDictionary == null)
            {
                TagDataDictionary = new Dictionary<string, TagData>();
            }
            else
            {
                TagDataDictionary.Clear();
            }
            for (int i = 0; i < TagDataList.Count; i++)
            {
                var item = TagDataList[i];
                TagDataDictionary.Add(item.TagID, item);
            }
        }
    }

    /// <summary>
    /// For an unknown ID it returns the shared DefaultTagData instance itself, so changes to the
    /// result alter the default.
    /// </summary>
    public TagData GetByID(string materialID)
    {
        CheckBuildDictionary();
        if (TagDataDictionary.ContainsKey(materialID))
        {
            return TagDataDictionary[materialID];
        }
        else
        {
            Debug.LogError("No material id \"" + materialID + "\" found, returning default material data.");
            return DefaultTagData;
        }

    }

    /// <summary>
    /// The first occurrence of each ID is kept and every later one is reported; IDs A, B, A log
    /// index 2.
    /// </summary>
    public void CheckForDuplicatesAll()
    {
        Debug.LogWarning("Check RegistrationTagDataManager IDs for duplicates started");
        Dictionary<string, int> idFound = new Dictionary<string, int>();
        for (int i = 0; i < TagDataList.Count; i++)
        {
            string id = TagDataList[i].TagID;
            if (idFound.ContainsKey(id))
            {
                Debug.LogError("Duplicate ID \"" + id + "\" at index [" + i + "] found");
            }
            else
            {
                idFound.Add(id, i);
            }
        }
        Debug.LogWarning("Check RegistrationTagDataManager IDs for duplicates ended");
    }


    // we need a static instance for reason of already set references from the inspector
    private static RegistrationTagDataManager _instance;
    public static RegistrationTagDataManager Instance
    {
        // Retries the Resources load on each access while the instance is null, logging a warning
        // every time the asset is still missing.
        get
        {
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
    /// <summary>
    /// Loads the asset ahead of the first Instance access.
    /// </summary>
    public static void PreloadInstance()
    {
        if (_instance == null)
        {
            LoadInstance();
        }
    }
    static void LoadInstance()
    {
        _instance = (RegistrationTagDataManager)Resources.Load(ResourcePath);
    }

    /// <summary>
    /// Ignores id and returns this asset.
    /// </summary>
    public UnityEngine.Object GetObjectByID(string id)
    {
        return this;
    }
}
