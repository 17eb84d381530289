using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Situation settings shared by every biome: the empty filler situation and, per content type,
/// whether and how a situation's implicit size is validated against the grid.
/// </summary>
[CreateAssetMenu(menuName = "Manager/SceneSituationDataManager", fileName = "SceneSituationDataManager")]
public class SceneSituationDataManager : ScriptableObject
{
    private static SceneSituationDataManager _instance;
    /// <summary>
    /// Loads lazily from Resources on first access; stays null, with a warning on every access,
    /// when the asset is missing.
    /// </summary>
    public static SceneSituationDataManager Instance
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

    /// <summary>
    /// Path relative to a Resources folder; must match the asset name.
    /// </summary>
    public static string ResourcePath = "SceneSituationDataManager";

    private static void LoadInstance()
    {
        _instance = Resources.Load<SceneSituationDataManager>(ResourcePath);
    }

    /// <summary>
    /// Loaded into cells that only fill space, such as the ring around the boss cell.
    /// </summary>
    [Header("Situations")]
    public SituationData EmptySceneSituationData;

    [Header("Size Validation")]
    public List<SituationContentTypeDetails> ContentTypeDetailsList = new List<SituationContentTypeDetails>();

    [System.Serializable]
    public class SituationContentTypeDetails
    {
        public SituationContentType Type;

        /// <summary>
        /// Whether situations of this type are checked against the validation size at all.
        /// </summary>
        public bool UseCheck = true;

        /// <summary>
        /// Checks Radius when set, RectangleSize otherwise.
        /// </summary>
        public bool UseRadius = true;
    }

    /// <summary>
    /// Null when the type has no details, which callers treat as always valid.
    /// </summary>
    public SituationContentTypeDetails GetDetailsForSituationContentType(SituationContentType type)
    {
        for (int i = 0; i < ContentTypeDetailsList.Count; i++)
        {
            if (ContentTypeDetailsList[i].Type == type)
            {
                return ContentTypeDetailsList[i];
            }
        }

        return null;
    }
}
