/*
 * Keeps a biome's list of scene situations and derives lookups from it: a serialized grouping of
 * situations by content type, plus lazily built caches that map situations and content types to
 * positions in SituationDataList. RegisterData and CreateDataTypeList maintain the grouping, and
 * the index queries rebuild their caches when the list length changes. The editor-style checks
 * remove nulls and duplicates, and they compare each situation's radius or rectangle against a
 * validation size from GalaxyHexDataManager. That comparison is enabled per content type by
 * details from SceneSituationDataManager.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/BiomeData/GalaxyBiomeSceneSituationData", fileName = "GalaxyBiomeSceneSituationData")]
public class GalaxyBiomeSceneSituationData : ScriptableObject
{

    /// <summary>
    /// Positions in this list are the situation indices returned by every lookup below, so any
    /// reordering changes what those indices mean.
    /// </summary>
    public List<SituationData> SituationDataList = new List<SituationData>();

    /// <summary>
    /// Built once on first use by GetIndexOfSituationData, mapping each situation to its list
    /// position.
    /// </summary>
    private Dictionary<SituationData, int> _situationDataIntDict;



    /// <summary>
    /// Serialized grouping of situations by ContentType, rebuilt by CreateDataTypeList and extended
    /// by RegisterData.
    /// </summary>
    public List<SituationDataTypePair> DataTypeList = new List<SituationDataTypePair>();



    /// <summary>
    /// Both caches map a type to list positions; the matching count field records the list length
    /// at the last rebuild, which is how the caches notice added or removed entries.
    /// </summary>
    private Dictionary<SituationContentType, List<int>> _situationContentTypeDict;

    private Dictionary<SituationGameplayContentType, List<int>> _situationGameplayContentTypeDict;

    private int _situationContentTypeDictLastValuesCount = -1;

    private int _situationGameplayContentTypeDictLastValuesCount = -1;





    public void RegisterData(SituationData data)
    {
        // first remove the null ones
        for (int i = SituationDataList.Count - 1; i >= 0; i--)
        {
            // Nulls are stripped back to front so RemoveAt does not shift entries that are still
            // to be visited.
            if (SituationDataList[i] == null)
            {
                SituationDataList.RemoveAt(i);
            }
        }


        bool found = false;
        int index = -1;
        for (int i = 0; i < SituationDataList.Count; ++i)
        {
            // Situations are matched by SceneName, so a scene that is already registered is left
            // as it is rather than replaced.
            if (SituationDataList[i].SceneName.Equals(data.SceneName))
            {
                index = i;
                break;
            }
        }

        if (index == -1)
        {
            SituationDataList.Add(data);


            // looping through the list of pairs, adding the data for a ContentType to the SituationDataTypePair that has the type
            for (int i = 0; i < DataTypeList.Count; ++i)
            {
                // Only the first pair with a matching type gets the new situation; if no pair
                // matches, a new pair is appended below.
                if (DataTypeList[i].Type == data.ContentType)
                {
                    found = true;
                    if (!DataTypeList[i].Data.Contains(data))
                    {
                        DataTypeList[i].Data.Add(data);
                    }
                    break;
                }
            }




            if (!found)
            {
                DataTypeList.Add(new SituationDataTypePair()
                {
                    Type = data.ContentType,
                    Data = new List<SituationData>
                    {
                        data
                    }
                });
            }
        }
    }



    [System.Serializable]
    public class SituationDataTypePair
    {
        public SituationContentType Type;

        public List<SituationData> Data = new List<SituationData>();
    }


    /// <summary>
    /// Call this every time teh SituationDataList changes
    /// </summary>
    public void CreateDataTypeList()
    {
        // The list is rebuilt from scratch, and pairs appear in the order their type first shows
        // up in SituationDataList.
        DataTypeList.Clear();

        // Remembers where each type's pair sits in DataTypeList, so later situations of the same
        // type are appended to that pair.
        var typeToIndexDict = new Dictionary<SituationContentType, int>();

        for (int i = 0; i < SituationDataList.Count; ++i)
        {
            var situation = SituationDataList[i];

            if (typeToIndexDict.ContainsKey(situation.ContentType))
            {
                DataTypeList[typeToIndexDict[situation.ContentType]].Data.Add(situation);
            }
            else
            {
                var dpair = new SituationDataTypePair()
                {
                    Type = situation.ContentType
                };

                dpair.Data.Add(situation);

                DataTypeList.Add(dpair);

                typeToIndexDict.Add(situation.ContentType, DataTypeList.Count - 1);
            }
        }
    }



    /// <summary>
    /// This made sense more for development, now i mostly use position, contenttype etc. instead of this so it's not that vital
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public int GetIndexOfSituationData(SituationData data)
    {
        // The cache is built only once; a situation that appears twice in the list makes
        // Dictionary.Add throw.
        if (_situationDataIntDict == null)
        {
            _situationDataIntDict = new Dictionary<SituationData, int>(); 
            for (int i = 0; i < SituationDataList.Count; ++i)
            {
                _situationDataIntDict.Add(SituationDataList[i], i);
            }
        }

        if (_situationDataIntDict.ContainsKey(data))
        {
            return _situationDataIntDict[data];
        }

        // When the situation is missing, 0 is returned after the warning.
        Debug.LogWarning("Situation data \"" + data.name + "\" not found in biome data \"" + this.name + "\"", data);
        return 0;
    }


    private void RebuildSituationContentTypeDict(bool forceRebuild = false)
    {
        // Rebuilds when forced, never built, empty, or when the list length differs from the last
        // rebuild. An edit that swaps entries but keeps the count is therefore not picked up
        // unless forceRebuild is passed.
        if (forceRebuild || _situationContentTypeDict == null || _situationContentTypeDict.Keys.Count == 0 || _situationContentTypeDictLastValuesCount != SituationDataList.Count)
        {
            if (_situationContentTypeDict == null)
            {
                _situationContentTypeDict = new Dictionary<SituationContentType, List<int>>();
            }
            else
            {
                _situationContentTypeDict.Clear();
            }

            for (int i = 0; i < SituationDataList.Count; ++i)
            {
                var data = SituationDataList[i];

                if (!_situationContentTypeDict.ContainsKey(data.ContentType))
                {
                    _situationContentTypeDict.Add(data.ContentType , new List<int>());
                }

                _situationContentTypeDict[data.ContentType].Add(i);
            }

            _situationContentTypeDictLastValuesCount = SituationDataList.Count;
        }
    }

    private void RebuildSituationGameplayContentTypeDict(bool forceRebuild = false)
    {
        // The same rebuild rules apply here; when no Center situations exist, the dictionary stays
        // empty, so every call rebuilds it.
        if (forceRebuild || _situationGameplayContentTypeDict == null || _situationGameplayContentTypeDict.Keys.Count == 0 || _situationGameplayContentTypeDictLastValuesCount != SituationDataList.Count)
        {
            if (_situationGameplayContentTypeDict == null)
            {
                _situationGameplayContentTypeDict = new Dictionary<SituationGameplayContentType, List<int>>();
            }
            else
            {
                _situationGameplayContentTypeDict.Clear();
            }

            for (int i = 0; i < SituationDataList.Count; ++i)
            {
                var data = SituationDataList[i];

                // Only Center situations are indexed by their GameplayContentType.
                if (data.ContentType == SituationContentType.Center)
                {
                    if (!_situationGameplayContentTypeDict.ContainsKey(data.GameplayContentType))
                    {
                        _situationGameplayContentTypeDict.Add(data.GameplayContentType, new List<int>());
                    }

                    _situationGameplayContentTypeDict[data.GameplayContentType].Add(i);
                }
                
            }

            _situationGameplayContentTypeDictLastValuesCount = SituationDataList.Count;
        }
    }

    /// <summary>
    /// Returns the cached list itself rather than a copy; for an absent type, it logs a warning and
    /// returns a new empty list.
    /// </summary>
    public List<int> GetIndicesOfPositionTypeSituations(SituationContentType contentType)
    {
        RebuildSituationContentTypeDict();

        if (_situationContentTypeDict.ContainsKey(contentType))
        {
            return _situationContentTypeDict[contentType];
        }

        Debug.LogWarning("No situation data found for content type " + contentType.ToString(), this);

        return new List<int>();
    }

    /// <summary>
    /// Only Center situations are indexed here, so for example a Boss situation of any other
    /// content type is never returned.
    /// </summary>
    public List<int> GetIndicesOfContentTypeSituations(SituationGameplayContentType contentType)
    {
        RebuildSituationGameplayContentTypeDict();

        if (_situationGameplayContentTypeDict.ContainsKey(contentType))
        {
            return _situationGameplayContentTypeDict[contentType];
        }

        Debug.LogWarning("No gameplay situation data found for content type " + contentType.ToString(), this);

        return new List<int>();
    }

     




    /// <summary>
    /// Flags null entries and entries whose asset name was already seen, keeping the first
    /// occurrence. With removeDuplicates, it deletes them and regroups DataTypeList. Nulls and
    /// duplicates are counted together in the logged total.
    /// </summary>
    public void CheckForDuplicatesAndNulls(bool removeDuplicates)
    {

        var sceneDataDict = new Dictionary<string, int>();

        var indicesToRemove = new List<int>();

        int count = 0;

        for (int i = 0; i < SituationDataList.Count; ++i)
        {
            var data = SituationDataList[i];
            if (data == null)
            {
                indicesToRemove.Add(i);
                ++count;
                Debug.LogError("Null scene data found at index = " + i);
                continue;
            }

            // Duplicates are detected by asset name, not SceneName, so two assets with different
            // names but the same scene both pass.
            if (sceneDataDict.ContainsKey(data.name))
            {
                indicesToRemove.Add(i);
                ++count;
                Debug.LogError("Duplicate scene data found: \"" + data.name + "\" - original index = " + sceneDataDict[data.name] + ", duplicate index = " + i);
                
            }
            else
            {
                sceneDataDict.Add(data.name, i);
            }
        }

        if (count > 0)
        {
            if (removeDuplicates)
            {
                // Indices were collected in ascending order, so removing them back to front keeps
                // the remaining stored indices valid.
                for (int i = indicesToRemove.Count - 1; i >= 0; i--)
                {
                    SituationDataList.RemoveAt(indicesToRemove[i]);
                }

                // recreate check dict
                CreateDataTypeList();
            }

            Debug.Log(count + " duplicates found" + (removeDuplicates ? " and removed" : string.Empty));
        }
        else
        {
            Debug.Log("No duplicates found");
        }

        sceneDataDict.Clear();
        sceneDataDict = null;
    }



    /// <summary>
    /// Regroups DataTypeList first, then scans the pairs of the given type for the smallest Radius.
    /// For radii 3, 1.5 and 2 it returns 1.5; with no situations of that type, it returns
    /// float.MaxValue after a warning.
    /// </summary>
    public float GetSmallestSituationRadiusOfContentType(SituationContentType type)
    {
        float min = float.MaxValue;



        bool found = false;
        CreateDataTypeList();

        for (int i = 0; i < DataTypeList.Count; ++i)
        {
            var pair = DataTypeList[i];
            if (pair.Type == type)
            {
                for (int j = 0; j < pair.Data.Count; ++j)
                {
                    float r = pair.Data[j].Radius;
                    if (r < min)
                    {
                        found = true;
                        min = r;
                    }
                }
            }
        }

        if (!found)
        {
            Debug.LogWarning("Situations of content type " + type.ToString() + " not found, returning max radius");
        }

        return min;
    }



    /// <summary>
    /// Out-of-range indices, types without details, and types whose details disable checking all
    /// count as valid. Otherwise the situation must fit the validation size for its content type.
    /// </summary>
    public bool IsSituationValid(int index)
    {
        if (index < 0 || index >= SituationDataList.Count)
        {
            Debug.LogWarning("Invalid index " + index +" list count = " + SituationDataList.Count);
            return true;
        }

        

        
        var situation = SituationDataList[index];

        var details = SceneSituationDataManager.Instance.GetDetailsForSituationContentType(situation.ContentType);

        if (details == null)
        {
            return true;
        }

        if (details.UseCheck)
        {
            var size = GalaxyHexDataManager.Instance.GetValidationSizeForSituationContentType(situation.ContentType);

            // With a radius check, only size.x is compared. With a rectangle check, both axes must
            // fit: for a size of (4, 3), a rectangle of (4, 3.5) fails on y.
            if (details.UseRadius)
            {
                if (size.x < situation.Radius)
                {
                    return false;
                }
            }
            else
            {
                if (size.x < situation.RectangleSize.x || size.y < situation.RectangleSize.y)
                {
                    return false;
                }
            }
        }

        
        return true;
    }


    /// <summary>
    /// Logs, rather than enforces, the same size limits as IsSituationValid for every situation,
    /// grouped by content type. It also warns about non-positive radii or rectangle sides, which
    /// IsSituationValid does not reject. An oversize warning takes precedence over a non-positive
    /// one for the same situation.
    /// </summary>
    public void CheckSizeValidity()
    {

        Debug.Log("Updating data type list");
        CreateDataTypeList();

        Debug.Log("Started checking scene data");


        for (int i = 0; i < DataTypeList.Count; ++i)
        {
            var pair = DataTypeList[i];

            var details = SceneSituationDataManager.Instance.GetDetailsForSituationContentType(pair.Type);

            if (details == null)
            {
                continue;
            }

            Debug.Log("Passing Situation Content Type \"" + pair.Type.ToString() + "\" check = " + details.UseCheck);

            if (details.UseCheck)
            {
                var size = GalaxyHexDataManager.Instance.GetValidationSizeForSituationContentType(pair.Type);

                for (int j = 0; j < pair.Data.Count; ++j)
                {
                    var situation = pair.Data[j];

                    if (details.UseRadius)
                    {
                        if (size.x < situation.Radius)
                        {
                            Debug.LogWarning("\tSituation \"" + situation.SceneName + "\" has too large radius: " + situation.Radius.ToString("0.00") + " and limit is " + size.x, situation);
                        }
                        else if (situation.Radius <= 0)
                        {
                            Debug.LogWarning("\tSituation \"" + situation.SceneName + "\" should use radius, and has invalid radius = " + situation.Radius, situation);
                        }
                    }
                    else
                    {
                        if (size.x < situation.RectangleSize.x || size.y < situation.RectangleSize.y)
                        {
                            Debug.LogWarning("\tSituation \"" + situation.SceneName + "\" has too large rectangle: " + situation.RectangleSize.ToString() +  " and limit is " + size, situation);
                        }
                        else if (situation.RectangleSize.x <= 0 || situation.RectangleSize.y <= 0)
                        {
                            Debug.LogWarning("\tSituation \"" + situation.SceneName + "\" should use rectangle, and has invalid rectangle = " + situation.RectangleSize, situation);
                        }
                    }
                }
            }
        }

        Debug.Log("Finished checking scene data");
    }
}
