using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Contains data abouut how stats on a pawn are used in run time for updating, displaying, etc.
/// Most stat changes need to be updated based on "final" changes rather than "current" changes, this fixes this issue.
/// 
/// Data marked as [HeaderAttribute], represents data fields that are changable without breaking the scene object.
/// 
/// </summary>
[CreateAssetMenu(menuName = "Data/StatTypeConsumabilityMap", fileName = "StatTypeConsumabilityMap")]
public class StatTypeConsumabilityMap : ScriptableObject
{
    /// <summary>
    /// The Pair data that holds information about a stat behaviors.
    /// To be serialized.
    /// </summary>
    [Serializable]
    public class StatTypeConsumabilityPair
    {
        /// <summary>
        /// Must match the element's index in Stats, since the index lookups use the enum's integer
        /// value.
        /// </summary>
        public StatType Type;
        [Header("Type")]
        public bool IsConsumable;
        public bool TrackFinalValueChangeOnBuff;
        public bool IsPercentage;

        [Header("Update")]
        public bool ChangeCurrentValueIfFinalGreater = true;

        public List<StatType> ConnectedStatTypes = new List<StatType>();

        [Header("Display")]
        public string DisplayName = string.Empty;

        [Header("Interpretation")]
        public bool IsPositiveToHaveMore = true;
    }


    /// <summary>
    /// Internally set to '/Assets/Resources/[ResourcePath].asset'
    /// </summary>
    public static string ResourcePath = nameof(StatTypeConsumabilityMap);
    /// <summary>
    /// Singleton instance through lazy loading via Resources.Load.
    /// </summary>
    private static StatTypeConsumabilityMap _instance;
    /// <summary>
    /// Lazily loads from Resources. If the asset is absent, it logs a warning and returns null.
    /// </summary>
    public static StatTypeConsumabilityMap Instance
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
    private static void LoadInstance()
    {
        _instance = Resources.Load<StatTypeConsumabilityMap>(ResourcePath);
    }

    /////////////////////////////////////////////
    // Internally Referenced Values
    /////////////////////////////////////////////

    [Header("Stat Full Display Generic Data")]
    /// <summary>
    /// The spacing between the name of the stat display name and the suffix.
    /// e.g. "StatDisplayName Full!"
    /// </summary>
    public string StatFullSpacing = " ";
    /// <summary>
    /// The suffix of the display message for when the stat of a pawn is detected as 'full'.
    /// e.g. "StatDisplayName Full!"
    /// </summary>
    public string StatFullSuffix = "Full!";

    [Header("Stats Data List")]
    public List<StatTypeConsumabilityPair> Stats = new List<StatTypeConsumabilityPair>();


    /// <summary>
    /// Gets the stat's display name + full suffix.
    /// i.e. "StatDisplayName Full!"
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public string GetStatFullMessage(StatType type)
    {
        // Example: a DisplayName of "Health" with the default spacing and suffix gives "Health
        // Full!".
        return GetDisplayNameForType(type) + StatFullSpacing + StatFullSuffix;
    }
    /// <summary>
    /// Gets the stat data pair from Stats base on the StatType.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public StatTypeConsumabilityPair GetDataForType(StatType type)
    {
        // Indexes by the enum's integer value, so Stats must be ordered by StatType with no gaps.
        // A value past the end logs an error and returns a fresh default pair that is not stored.
        int index = (int)type;
        if (Stats == null || Stats.Count <= index)
        {
            Debug.LogError($"Invalid stat type {type.ToString()}");
            return new StatTypeConsumabilityPair();
        }
        return Stats[index];
    }
    /// <summary>
    /// Gets the display name of the stat, from the Stat data pair.
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public string GetDisplayNameForType(StatType type)
    {
        // Uses the same indexing rule as GetDataForType. A value past the end returns the literal
        // "Invalid StatType".
        int index = (int)type;
        if (Stats == null || Stats.Count <= index)
        {
            Debug.LogError($"Invalid stat type {type.ToString()}");
            return "Invalid StatType";
        }
        return Stats[index].DisplayName;
    }

    
    /// <summary>
    /// Constructs a list of the stat data pair in the size of every possible StatType, 
    /// and sets the StatType in each pair to each one a type available.
    /// 
    /// IF THIS DOES NOT MATCH UP WITH THE STAT TYPE DEFINITION, 
    /// THERE IS GOING TO BE NULL REFERENCE EXCEPTIONS WHEN TRYING TO DETERMINE STAT BEHAVIOR.
    /// </summary>
    [ContextMenu("Populate all stats")]
    void PopulateAllStatTypes()
    {
        // Appends only the missing types, at the end, so an existing list with gaps or a different
        // order stays out of line with the index lookups.
        StatType[] types = (StatType[])Enum.GetValues(typeof(StatType));
        for (int i = 0; i < types.Length; i++)
        {
            if (Stats.Find(stcp => stcp.Type == types[i])==null)
            {
                Stats.Add(new StatTypeConsumabilityPair() { Type = types[i] });
            }
        }
    }

    /// <summary>
    /// Checks whether a stat type is consumable (i.e. should be updated when any stat finalvalue is changed.)
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool IsConsumable(StatType type)
    {
        // Unlike the index lookups, this searches by the Type field, so it works whatever the list
        // order. Unknown types count as not consumable.
        var pair = Stats.Find(stcp => stcp.Type == type);
        if (pair!=null)
        {
            return pair.IsConsumable;
        }
        return false;
    }
}
