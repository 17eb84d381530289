/*
 * Blocks the space jump while the player's current sector still holds registered objects under any
 * configured tag. It asks for a recheck when the sector registry reports a tag emptied in that
 * sector.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpaceJumpConditionSectorObjects : SpaceJumpConditionAbstract
{
    public string JumpMessage = "Alien Presence Detected";
    [Header("Edit-Time")]
    public List<string> SectorObjectTags = new List<string>();
    /// <summary>
    /// Built from SectorObjectTags in Initialize and used only to filter emptied-tag notifications.
    /// </summary>
    HashSet<string> _sectorObjectTagsHashset = new HashSet<string>();

    System.Action _callbackToRecheckCondition;
    public override string GetJumpMessage()
    {
        return JumpMessage;
    }

    public override bool CanJump()
    {
        // Without a discovery tracker the condition passes. With one but no current player cell it
        // fails; otherwise the first non-empty tag in the current sector fails it.
        var gcdht = GalaxyHexCellDiscoveryTracker.Instance;
        if (gcdht)
        {
            var cell = gcdht.GetCurrentPlayerCell();
            if(cell == null)
                return false;
            int sectorId = cell.MySector.ID;

            for (int i = 0; i < SectorObjectTags.Count; i++)
            {
                var tag = SectorObjectTags[i];
                if (!SectorRegistrationRuntimeManager.Instance.IsTagEmpty(sectorId, tag))
                {
                    return false;
                }
            }
        }

        return true;
    }

    void BuildSectorTagHashset()
    {
        _sectorObjectTagsHashset.Clear();
        for (int i = 0; i < SectorObjectTags.Count; i++)
        {
            var tag = SectorObjectTags[i];
            // Duplicates are kept once and logged.
            if(_sectorObjectTagsHashset.Contains(tag))
            {
                Debug.LogWarning("Duplicate object tag \"" + tag + "\"");
            }
            else
            {
                _sectorObjectTagsHashset.Add(tag);    
            }
        }
    }

    public override void Initialize(System.Action callbackToRecheckCondition)
    {
        _callbackToRecheckCondition = callbackToRecheckCondition;
        BuildSectorTagHashset();
        SectorRegistrationRuntimeManager.Instance.OnSectorIDTagEmptied.AddListener(OnSectorIDTagEmptied);
    }

    /// <summary>
    /// Rechecks only when the emptied sector is the player's current one and the tag id maps,
    /// through SharedTagDictionaryReverse, to a tag in the hash set. Every other case logs or
    /// returns without a recheck.
    /// </summary>
    void OnSectorIDTagEmptied(int sectorID, int tagID)
    {
        if (!GalaxyHexCellDiscoveryTracker.HasInstance)
        {
            Debug.LogError("GalaxyHexCellDiscoveryTracker.Instance is null, probably turned off for faster playtesting.");   
            return;    
        }
        var cell = GalaxyHexCellDiscoveryTracker.Instance.GetCurrentPlayerCell();
        if (cell == null)
            return;
        if (sectorID == cell.MySector.ID)
        {
            if (SectorRegistrationRuntimeManager.Instance.SharedTagDictionaryReverse.ContainsKey(tagID))
            {
                var tag = SectorRegistrationRuntimeManager.Instance.SharedTagDictionaryReverse[tagID];
                if (_sectorObjectTagsHashset.Contains(tag))
                {
                    _callbackToRecheckCondition.Invoke();
                }
                else
                {
                    Debug.LogWarning("Sector id emptied - not interested in tag \"" + tag);
                }
            }
            else
            {
                Debug.LogWarning("No tag id in reverse dictionary " + tagID);
            }
        }
        else
        {
            Debug.LogWarning("Emptied for another sector");
        }
    }
}
