/*
 * Asset pairing a story dialog and optional variants with the conditions under which it may show.
 * CanDisplay evaluates a global override, biome restrictions, visited-biome counts, once-only seen
 * state, required and forbidden seen dialogs and progression flags, and returns false at the first
 * failure. GetStoryDialogData then picks which dialog to show, favouring unseen ones when OnlyOnce
 * is set.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Story Dialog/Story Dialog Trigger Data", fileName = "StoryDialogTriggerData")]
public class StoryDialogTriggerData : ScriptableObject
{
    [Header("Dialog Data")]
    public StoryDialogData StoryDialogData;

    [Header("Dialog Conditions")]
    public bool OnlyOnce;
    public List<StoryDialogData> StoryDialogVariants = new List<StoryDialogData>();
    public bool InterruptsEngagement = true;

    public List<string> MustBeSeenStoryDialogIds = new List<string>();
    public List<string> CannotBeSeenStoryDialogIds = new List<string>();

    [Header("Display Conditions - Visited Biomes")]
    public List<AccountBiomeRunCondition> BiomeRunConditions = new List<AccountBiomeRunCondition>();

    [Header("Display Conditions - Current Biome")]
    public bool AllowInAnyBiome = true;
    public List<string> AllowInBiomeIds = new List<string>();

    [Header("Generic Conditions")]
    public List<string> GenericFlagConditions = new List<string>();
    
    /// <summary>
    /// With OnlyOnce, the main dialog is returned while it is unseen. Otherwise RandomIndex picks
    /// an unseen variant, and the result is null when all variants have been seen.
    /// </summary>
    public StoryDialogData GetStoryDialogData
    {
        get
        {
            if (StoryDialogData != null && OnlyOnce)
            {
                GlobalProgressionManager manager = AccountReferenceManager.Instance.GlobalProgressionManager;
                if (!manager.Data.SeenDialogIDsHashset.Contains(StoryDialogData.ID))
                {
                    return StoryDialogData;
                }
            }

            if (OnlyOnce)
            {
                GlobalProgressionManager manager = AccountReferenceManager.Instance.GlobalProgressionManager;
                List<int> unseenConversationIndices = new List<int>();
                for (int i = 0; i < StoryDialogVariants.Count; i++)
                {
                    if(!manager.Data.SeenDialogIDsHashset.Contains(StoryDialogVariants[i].ID))
                    {
                        unseenConversationIndices.Add(i);
                    }
                }

                if(unseenConversationIndices.Count == 0)
                {
                    return null;
                }

                return StoryDialogVariants[unseenConversationIndices[unseenConversationIndices.RandomIndex()]];
            }

            // Integer Random.Range excludes the upper bound, so with 2 variants it yields -1, 0 or
            // 1 with equal chance, and -1 selects the main StoryDialogData.
            int displayIndex = Random.Range(-1, StoryDialogVariants.Count);
            if (displayIndex < 0)
            {
                return StoryDialogData;
            }

            return StoryDialogVariants[displayIndex];
        }
    }

    public bool CanDisplay()
    {
        // The global OverridePreventDialogs switch blocks display before any other check runs.
        if(StoryDialogDataManager.Instance.OverridePreventDialogs)
        {
            return false;
        }

        GlobalProgressionManager manager = AccountReferenceManager.Instance.GlobalProgressionManager;

        // Biome restrictions are skipped in the lobby and when AllowInAnyBiome is set.
        if (!SceneDataManager.Instance.IsLobbyScene() && 
            !AllowInAnyBiome)
        {
            // Returning true here skips every later check, including the seen-dialog and flag
            // conditions.
            if (GalaxyProgressRuntimeManager.Instance.CurrentGalaxyData == null)
            {
                // The galaxy was probably generated in a custom scene via cheat

                return true;
            }
            
            // Only true gameplay scenes with a known current biome enforce AllowInBiomeIds; other
            // non-lobby scenes pass this step.
            if (SceneDataManager.Instance.IsTrueGameplayScene())
            {
                GalaxyBiomeData currentBiome = GalaxyProgressRuntimeManager.Instance.CurrentGalaxyBiomeData;

                if (currentBiome != null && 
                    !AllowInBiomeIds.Contains(currentBiome.BiomeID))
                {
                    return false;
                }
            }
        }

        for (int i = 0; i < BiomeRunConditions.Count; i++)
        {
            if(!BiomeRunConditions[i].IsValid())
            {
                return false;
            }
        }

        // Without variants, a null or already seen main dialog blocks display. With variants, only
        // their seen state counts, and one unseen variant is enough.
        if(OnlyOnce)
        {
            if (StoryDialogVariants.Count == 0)
            {
                if (StoryDialogData == null || manager.Data.SeenDialogIDsHashset.Contains(StoryDialogData.ID))
                {
                    return false;
                }
            }
            else
            {
                bool hasUnseenEntry = false;
                for (int i = 0; i < StoryDialogVariants.Count; i++)
                {
                    if (!manager.Data.SeenDialogIDsHashset.Contains(StoryDialogVariants[i].ID))
                    {
                        hasUnseenEntry = true;
                        break;
                    }
                }

                if(!hasUnseenEntry)
                {
                    return false;
                }
            }
        }
        
        for (int i = 0; i < MustBeSeenStoryDialogIds.Count; i++)
        {
            if (!manager.Data.SeenDialogIDsHashset.Contains(MustBeSeenStoryDialogIds[i]))
            {
                return false;
            }
        }
        
        // Forbidden IDs are checked against SeenDialogIDs, while the required ones above use
        // SeenDialogIDsHashset.
        for (int i = 0; i < CannotBeSeenStoryDialogIds.Count; i++)
        {
            if(manager.Data.SeenDialogIDs.Contains(CannotBeSeenStoryDialogIds[i]))
            {
                return false;
            }
        }

        for (int i = 0; i < GenericFlagConditions.Count; i++)
        {
            // A leading '!' inverts a flag: "!x" passes only while flag "x" is absent, and "x"
            // passes only while it is present. TrimStart removes every leading '!', so "!!x"
            // behaves like "!x".
            bool queryNegate = GenericFlagConditions[i].StartsWith("!");
            if(manager.Data.HasProgressionFlag(queryNegate ? GenericFlagConditions[i].TrimStart('!') : GenericFlagConditions[i]) == queryNegate)
            {
                return false;
            }
        }

        return true;
    }
}
