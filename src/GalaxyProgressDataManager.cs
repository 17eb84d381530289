/*
 * Serves biome assets and portal key counts through a singleton asset loaded from Resources. On
 * load, it copies the authored biome list into a runtime list that CheckShuffleBiomes may reorder.
 * It then caches IDs, assets and an ID-to-index map in which BiomeDataZero is always appended
 * last, so biome indices reflect the runtime order. GetPortalKeyCount turns the index gap between
 * two biomes into a key count, using one of three modes, and it prebuilds the custom difference
 * table for the CustomList mode.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/GalaxyProgressDataManager", fileName = "GalaxyProgressDataManager")]
public class GalaxyProgressDataManager : ScriptableObject
{
    public static string ResourcePath = "GalaxyProgressDataManager";
    
    private static GalaxyProgressDataManager _instance;

    public GalaxySharedBiomeData SharedBiomeData;

    [Header("Biome Data for Tutorial")]
    public GalaxyBiomeData BiomeDataZero;


    [Header("Biome Data List")]
    public bool UseBiomeListShuffle;




    /// <summary>
    /// Maps each biome ID to its position in PrecachedBiomeIds and PrecachedBiomeData; it is
    /// rebuilt by PrebuildBiomeData.
    /// </summary>
    private Dictionary<string, int> IDToBiomeDataDict;






    /// <summary>
    /// Built from CustomDifferencePerBiomeToPortalKeyCountList and keyed by target index minus
    /// current index.
    /// </summary>
    public Dictionary<int, int> CustomDifferenceToPortalKeyCountDict;

    [Header("Starting Biome ID")]
    public bool UseCustomStartingBiomeID = true;
    public string CustomStartingBiomeID = "Purple";
    /// <summary>
    /// Returned as the key count whenever the current biome is BiomeDataZero, before any mode is
    /// considered.
    /// </summary>
    public int OverrideKeyCountForBiomeZero = 1;



    public List<GalaxyBiomeData> OriginalBiomeDataList = new List<GalaxyBiomeData>();

    [Header("Instance-Runtime-Built")]
    public List<GalaxyBiomeData> BiomeDataList = new List<GalaxyBiomeData>();

    public List<string> PrecachedBiomeIds = new List<string>();
    public List<GalaxyBiomeData> PrecachedBiomeData = new List<GalaxyBiomeData>();




    [Header("Portal Key Count Data")]
    public PortalKeyCountModeType PortalKeyCountMode = PortalKeyCountModeType.DifferenceHalved;

    public int MinKeyCount = 2;
    public int DefaultKeyCount = 3;
    public int MaxKeyCount = 4;

    public List<PortalKeyCountPerBiomeOrderDifference> CustomDifferencePerBiomeToPortalKeyCountList = new List<PortalKeyCountPerBiomeOrderDifference>();



    [Header("Consistent data")]
    public bool ResetKeysOnGalaxyPass = true;


    [Header("Portal Skip Shared Properties: 1 for")]
    public int GalaxyPortalSkipOffset = 1;



    public string WinGameTitleText = "Void Defeated";

    public enum PortalKeyCountModeType
    {
        AlwaysDefault,
        DifferenceHalved,
        CustomList
    }

    [System.Serializable]
    public class PortalKeyCountPerBiomeOrderDifference
    {
        public int Difference;

        public int KeyCount;
    }




    /// <summary>
    /// The asset is loaded and initialised only on an access that finds no cached instance.
    /// </summary>
    public static GalaxyProgressDataManager Instance
    {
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

    private static void LoadInstance ()
    {
        _instance = Resources.Load(ResourcePath) as GalaxyProgressDataManager;
        _instance.Initialize();
    }

    /// <summary>
    /// The order matters: the runtime list must be filled before the biome caches are built from
    /// it.
    /// </summary>
    private void Initialize()
    {
        CopyOriginalListBiomeDataToUsedList();
        PrebuildBiomeData();

        PrebuildPortalKeyCountData();


    }
    public void PrebuildPortalKeyCountData(bool forceRebuild = false)
    {
        // Rebuilds when forced, never built, or when the entry count differs from the serialized
        // list. A Difference value repeated in the list makes Dictionary.Add throw.
        if (forceRebuild || CustomDifferenceToPortalKeyCountDict == null || CustomDifferenceToPortalKeyCountDict.Keys.Count != CustomDifferencePerBiomeToPortalKeyCountList.Count)
        {
            if (CustomDifferenceToPortalKeyCountDict != null)
            {
                CustomDifferenceToPortalKeyCountDict.Clear();
            }
            else
            {
                CustomDifferenceToPortalKeyCountDict = new Dictionary<int, int>();
            }

            for (int i = 0; i < CustomDifferencePerBiomeToPortalKeyCountList.Count; ++i)
            {
                var obj = CustomDifferencePerBiomeToPortalKeyCountList[i];

                CustomDifferenceToPortalKeyCountDict.Add(obj.Difference, obj.KeyCount);
            }
        }
    }

    


    /// <summary>
    /// Resolves an ID to its position in the caches and returns the asset at that position, so
    /// BiomeDataZero resolves as well.
    /// </summary>
    public GalaxyBiomeData GetBiomeDataFromID(string biomeID)
    {

        if (string.IsNullOrEmpty(biomeID))
        {
            Debug.LogError("Invalid biomeID - null or empty, returning null");
            return null;
        }

        var index = GetBiomeIndexFromID(biomeID);

        if (index == -1)
        {
            Debug.LogError("Invalid biomeID \"" + biomeID + "\" not found, returning null");
            return null;
        }

        return PrecachedBiomeData[index];
    }

    public int GetBiomeIndexFromID(string biomeID)
    {
        if (string.IsNullOrEmpty(biomeID))
        {
            Debug.LogError("Invalid biomeID - null or empty, returning -1");
            return -1;
        }

        // The caches are refreshed before the lookup, so IDs reflect the current BiomeDataList
        // order.
        PrebuildBiomeData();


        if (IDToBiomeDataDict.ContainsKey(biomeID))
        {
            return IDToBiomeDataDict[biomeID];
        }

        Debug.LogError("Invalid biomeID \"" + biomeID + "\" not found, returning -1");
        return -1;
    }

    /// <summary>
    /// The key count depends on index positions, so it changes if the biome list is reordered.
    /// </summary>
    public int GetPortalKeyCount(string portalBiomeID, string currentBiomeID)
    {
        if (currentBiomeID.Equals(BiomeDataZero.BiomeID))
        {
            return OverrideKeyCountForBiomeZero;
        }


        if (PortalKeyCountMode == PortalKeyCountModeType.AlwaysDefault)
        {
            return DefaultKeyCount;
        }

        var target = GetBiomeIndexFromID(portalBiomeID);
        var current = GetBiomeIndexFromID(currentBiomeID);

        if (target < 0 || current < 0)
        {
            if (target < 0)
            {
                Debug.LogError("Invalid portal biome id \"" + portalBiomeID + "\" returning default key count " + DefaultKeyCount);
            }
            else if (current < 0)
            {
                Debug.LogError("Invalid current biome id \"" + currentBiomeID + "\" returning default key count " + DefaultKeyCount);
            }
            return DefaultKeyCount;
        }

        // With defaults 3, minimum 2 and maximum 4: a difference of 0 or 1 gives 3; a difference
        // of 4 halves down to 2, giving 5, which is clamped to 4; a difference of -3 halves up to
        // -1, giving 2; a difference of -1 is kept as it is, also giving 2.
        if (PortalKeyCountMode == PortalKeyCountModeType.DifferenceHalved)
        {
            var difference = target - current;

            if (difference == 0 || difference == 1)
            {
                return DefaultKeyCount;
            }
            else if (difference > 1 || difference < -1)
            {
                if (difference > 1)
                {
                    difference = Mathf.FloorToInt((float)difference / 2f);
                }
                else
                {
                    difference = Mathf.CeilToInt((float)difference / 2f);
                }
            }

            var clampedDifferenceDict = Mathf.Clamp(DefaultKeyCount + difference, MinKeyCount, MaxKeyCount);

            return clampedDifferenceDict;
        }
        else
        {
            // if it's a custom list, use the differece as an index
            var difference = target - current;

            // A difference with no entry in the table falls back to DefaultKeyCount after logging
            // an error.
            if (CustomDifferenceToPortalKeyCountDict.ContainsKey(difference))
            {
                return CustomDifferenceToPortalKeyCountDict[difference];
            }
            else
            {
                Debug.LogError("No difference found in dictionary " + difference + ", returning default key count " + DefaultKeyCount);
                return DefaultKeyCount;
            }
        }
    }

    /// <summary>
    /// After Shuffle reorders BiomeDataList, the caches are force-rebuilt so that indices follow
    /// the new order. When a custom starting ID is used, it becomes the first biome in that order.
    /// </summary>
    public void CheckShuffleBiomes()
    {
        if (Instance.UseBiomeListShuffle)
        {
            BiomeDataList.Shuffle();
            PrebuildBiomeData(true);

            if (UseCustomStartingBiomeID)
            {
                CustomStartingBiomeID = BiomeDataList[0].BiomeID;
            }
        }
    }

    private void CopyOriginalListBiomeDataToUsedList()
    {
        BiomeDataList.Clear();
        BiomeDataList.AddRange(OriginalBiomeDataList);
    }

    public List<string> BiomeIDs
    {
        get
        {
            PrebuildBiomeData();
            return PrecachedBiomeIds;
        }
    }

    /// <summary>
    /// BiomeDataZero's entry makes the map hold one key more than BiomeDataList, so the count test
    /// triggers a full rebuild on each call. A biome ID that appears twice, including
    /// BiomeDataZero's own ID, makes Dictionary.Add throw.
    /// </summary>
    private void PrebuildBiomeData(bool forceRebuild = false)
    {
        if (forceRebuild || IDToBiomeDataDict == null || IDToBiomeDataDict.Keys.Count != BiomeDataList.Count)
        {
            if (IDToBiomeDataDict != null)
            {
                IDToBiomeDataDict.Clear();
            }
            else
            {
                IDToBiomeDataDict = new Dictionary<string, int>();
            }
            if (PrecachedBiomeIds != null)
            {
                PrecachedBiomeIds.Clear();
            }
            else
            {
                PrecachedBiomeIds = new List<string>();
            }
            if (PrecachedBiomeData != null)
            {
                PrecachedBiomeData.Clear();
            }
            else
            {
                PrecachedBiomeData = new List<GalaxyBiomeData>();
            }

            for (int i = 0; i < BiomeDataList.Count; ++i)
            {
                PrecachedBiomeIds.Add(BiomeDataList[i].BiomeID);
                PrecachedBiomeData.Add(BiomeDataList[i]);

                IDToBiomeDataDict.Add(BiomeDataList[i].BiomeID, i);
            }

            PrecachedBiomeIds.Add(BiomeDataZero.BiomeID);
            PrecachedBiomeData.Add(BiomeDataZero);

            // BiomeDataZero always gets the last index, equal to BiomeDataList.Count; with three
            // listed biomes, it gets index 3.
            IDToBiomeDataDict.Add(BiomeDataZero.BiomeID, PrecachedBiomeIds.Count - 1);
        }
    }

    /// <summary>
    /// True for any listed biome ID and for BiomeDataZero's ID.
    /// </summary>
    public bool HasBiomeID(string id)
    {
        PrebuildBiomeData();
        return IDToBiomeDataDict.ContainsKey(id);
    }
}
