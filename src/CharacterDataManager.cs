/*
 * Character registry loaded from a Resources asset. An ID dictionary and an ID list are built on
 * load and rebuilt when the character list count changes. Lookups for unknown IDs fall back to the
 * character named by DefaultCharacterID.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Story Dialog/Character Data Manager", fileName = "CharacterDataManager")]
public class CharacterDataManager : ScriptableObject, IDataManager<CharacterData>
{
    public static string ResourcePath = nameof(CharacterDataManager);
    private static CharacterDataManager _instance;
    public static CharacterDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                LoadInstance();
                if (_instance == null)
                {
                    Debug.LogError($"{nameof(StoryDialogDataManager)} instance is null!");
                }
            }
            return _instance;
        }
    }
    /// <summary>
    /// Builds the dictionary right after loading, so the first lookup does not have to.
    /// </summary>
    static void LoadInstance()
    {
        _instance = Resources.Load<CharacterDataManager>(ResourcePath);
        if (_instance != null)
        {
            _instance.CheckBuildItemDataDictionary();
        }
    }

    /// <summary>
    /// Unity does not serialize this field, so it is null after load until the first build.
    /// </summary>
    private Dictionary<string, CharacterData> CharacterDataDict;
    public string DefaultCharacterID = "Daniel";
    public List<CharacterData> CharacterDataList = new List<CharacterData>();

    List<string> _allIDs;

    /// <summary>
    /// Rebuilds when forced, when never built, or when the key count differs from the list count.
    /// For duplicate IDs, the first entry in list order is kept and each later one logs a warning.
    /// Clearing keeps the same _allIDs list object, so a list returned earlier by GetIDs reflects
    /// the rebuild.
    /// </summary>
    public void CheckBuildItemDataDictionary(bool forceRebuild = false)
    {
        if (forceRebuild || CharacterDataDict == null || CharacterDataDict.Keys.Count != CharacterDataList.Count)
        {
            if (CharacterDataDict == null)
            {
                CharacterDataDict = new Dictionary<string, CharacterData>();
            }
            else
            {
                CharacterDataDict.Clear();
            }
            if (_allIDs == null)
            {
                _allIDs = new List<string>();
            }
            else
            {
                _allIDs.Clear();
            }

            for (int i = 0; i < CharacterDataList.Count; i++)
            {
                CharacterData item = CharacterDataList[i];
                if (CharacterDataDict.ContainsKey(item.ID))
                {
                    Debug.LogWarning("Duplicate item ID " + item.ID, this);
                    continue;
                }
                CharacterDataDict.Add(item.ID, item);
                _allIDs.Add(item.ID);
            }
        }
    }

    public bool HasCharacterID(string id)
    {
        CheckBuildItemDataDictionary();
        return CharacterDataDict.ContainsKey(id);
    }

    /// <summary>
    /// An unknown ID logs a warning and returns the DefaultCharacterID entry, or null when that ID
    /// is missing too.
    /// </summary>
    public CharacterData GetByID(string id)
    {
        CheckBuildItemDataDictionary();
        if (CharacterDataDict.ContainsKey(id))
        {
            return CharacterDataDict[id];
        }
        Debug.LogWarning($"CharacterData with id \"{id}\" not found, returning default character id data \"{DefaultCharacterID}\"", this);
        if (CharacterDataDict.ContainsKey(DefaultCharacterID))
        {
            return CharacterDataDict[DefaultCharacterID];
        }
        return null;
    }

    /// <summary>
    /// Returns the internal list itself, with unique IDs in list order. Changing it changes what
    /// later calls see until the next rebuild.
    /// </summary>
    public List<string> GetIDs()
    {
        CheckBuildItemDataDictionary();
        return _allIDs;
    }

    public Object GetObjectByID(string id)
    {
        return GetByID(id);
    }
}
