/*
 * Asset that maps biome IDs to shared per-biome data such as a warp effect prefab. Lookups go
 * through a lazily rebuilt cache from ID to list index.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Data/BiomeData/GalaxySharedBiomeData", fileName = "GalaxySharedBiomeData")]
public class GalaxySharedBiomeData : ScriptableObject {

    [System.Serializable]
    public class SharedBiomeData {
        public string BiomeID;
        public GameObject WarpEffectPrefab;
    }

    public List<SharedBiomeData> DataList = new List<SharedBiomeData>();

    Dictionary<string, int> _dataDict = new Dictionary<string, int>();

    /// <summary>
    /// Rebuilds only when the cache size differs from DataList's size; a duplicate BiomeID makes
    /// Dictionary.Add throw.
    /// </summary>
    void RebuildDict() {
        if(_dataDict == null || _dataDict.Count!=DataList.Count) {

            if(_dataDict == null) {
                _dataDict = new Dictionary<string, int>();
            }
            else {
                _dataDict.Clear();
            }

            for(int i = 0; i < DataList.Count; i++) {
                _dataDict.Add(DataList[i].BiomeID, i);
            }
        }
    }


    /// <summary>
    /// An unknown ID logs an error and returns null, so callers must handle null.
    /// </summary>
    public SharedBiomeData GetSharedBiomeDataByID(string biomeID) {
        RebuildDict();

        if(_dataDict.ContainsKey(biomeID)) {
            return DataList[_dataDict[biomeID]];
        }
        else {
            Debug.LogError("SharedBiomeData for id \"" + biomeID + "\" not found, returning null");
            return null;
        }
    }

}
