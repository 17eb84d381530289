/*
 * Asset describing a sector that galaxy generation may place, with its cell layout variations and
 * the conditions under which it can appear. CanGenerate checks data validity first. It then checks
 * the current biome, visited-biome counts and seen story dialogs, and stops at the first rule that
 * fails.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Galaxy Generation/Sector Definition Data", fileName = "SectorDefinitionData")]
public class SectorDefinitionData : ScriptableObject
{
    [Header("Sector Data")]
    public bool CanBeStartingSector;

    [Header("Generation Conditions - Position")]
    public bool UseCustomPosition;

    [Header("NonCentral content = edge and vertex situations")]
    public bool GenerateNonCentralContent = true;

    [Header("Cell Data")]
    public List<SectorCellsContentData> SectorCellVariationList = new List<SectorCellsContentData>();

    [Header("Generation Conditions - Once")]
    public bool UseOnce = true;

    [Header("Generation Conditions - Current Biome")]
    public bool AllowInAnyBiome = true;
    public List<string> AllowInBiomeIds = new List<string>();

    [Header("Generation Conditions - Visited Biomes")]
    public List<AccountBiomeRunCondition> BiomeRunConditions = new List<AccountBiomeRunCondition>();

    [Header("Generation Conditions - Seen Dialogs")]
    public List<string> MustBeSeenStoryDialogIds = new List<string>();
    public List<string> CannotBeSeenStoryDialogIds = new List<string>();

    /// <summary>
    /// Every variation must pass its own check; an empty variation list counts as valid.
    /// </summary>
    public bool IsDataValid()
    {
        for (int i = 0; i < SectorCellVariationList.Count; i++)
        {
            if (!SectorCellVariationList[i].IsDataValid())
            {
                return false;
            }
        }
        return true;
    }
    
    public bool CanGenerate()
    {
        if(!IsDataValid())
        {
            return false;
        }

        // The biome filter applies only when AllowInAnyBiome is off. Then the current galaxy
        // biome's ID must appear in AllowInBiomeIds, and an empty list rejects every biome.
        if (!AllowInAnyBiome && !AllowInBiomeIds.Contains(GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData.BiomeID))
        {
            return false;
        }

        // Every AccountBiomeRunCondition must pass. A condition with an empty or unknown biome ID
        // fails here and logs an error.
        for (int i = 0; i < BiomeRunConditions.Count; i++)
        {
            if (!BiomeRunConditions[i].IsValid())
            {
                return false;
            }
        }

        GlobalProgressionManager manager = AccountReferenceManager.Instance.GlobalProgressionManager;

        for (int i = 0; i < MustBeSeenStoryDialogIds.Count; i++)
        {
            if(!manager.Data.SeenDialogIDsHashset.Contains(MustBeSeenStoryDialogIds[i]))
            {
                return false;
            }
        }
        
        // Required dialogs are looked up in SeenDialogIDsHashset and forbidden ones in
        // SeenDialogIDs. Any forbidden ID that has already been seen rejects the sector.
        for (int i = 0; i < CannotBeSeenStoryDialogIds.Count; i++)
        {
            if(manager.Data.SeenDialogIDs.Contains(CannotBeSeenStoryDialogIds[i]))
            {
                return false;
            }
        }

        return true;
    }
}
