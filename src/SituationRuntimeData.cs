using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of a situation scene. The root is kept inactive in its scene; SceneRuntimeManager copies
/// it for each placement, sets it up from its SceneRuntimeLoadDataCell and then activates it.
/// </summary>
public class SituationRuntimeData : MonoBehaviour
{
    [Header("Data")]
    public SituationData SituationDataAsset;

    /// <summary>
    /// Where players arrive; central arrival situations have one.
    /// </summary>
    public PlayerArrivalPositionGroup ArrivalGroup;

    /// <summary>
    /// Connection points towards the neighbouring edges (vertex and corridor situations), in
    /// unrotated order.
    /// </summary>
    public List<Transform> Markers = new List<Transform>();

    /// <summary>
    /// Kept only when the cell is set up as a key cell.
    /// </summary>
    [Header("Content")]
    public List<GameObject> KeyContent = new List<GameObject>();
    /// <summary>
    /// Kept only when the cell is not set up as a key cell.
    /// </summary>
    public List<GameObject> ItemContent = new List<GameObject>();

    [NonSerialized] public SceneRuntimeLoadDataCell LoadDataCell;

    /// <summary>
    /// Takes the placement data, passes portal and key setup to the content and runs every
    /// SituationCellSetupBehaviour below. Runs while still inactive.
    /// </summary>
    public void Setup(SceneRuntimeLoadDataCell data)
    {
        LoadDataCell = data;

        // Only portal cells get a destination; other portals keep what the scene gives them.
        if (!string.IsNullOrEmpty(data.NextBiomeID))
        {
            PortalBehaviour[] portals = GetComponentsInChildren<PortalBehaviour>(true);
            for (int i = 0; i < portals.Length; i++)
            {
                portals[i].NextBiomeID = data.NextBiomeID;
                portals[i].NextBiomeSeed = data.NextBiomeSeed;
            }
        }

        SetContentActive(KeyContent, data.ShouldSetupAsKey);
        SetContentActive(ItemContent, !data.ShouldSetupAsKey);

        SituationCellSetupBehaviour[] setups = GetComponentsInChildren<SituationCellSetupBehaviour>(true);
        for (int i = 0; i < setups.Length; i++)
        {
            setups[i].Setup(data);
        }
    }

    private static void SetContentActive(List<GameObject> content, bool active)
    {
        for (int i = 0; i < content.Count; i++)
        {
            if (content[i] != null)
            {
                content[i].SetActive(active);
            }
        }
    }

    /// <summary>
    /// A custom seed is applied just before activation, so the situation's own random content
    /// comes from it.
    /// </summary>
    public void Activate()
    {
        if (LoadDataCell != null && LoadDataCell.UseCustomSeed)
        {
            UnityEngine.Random.InitState(LoadDataCell.CustomSeed);
        }

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Marker slot index after rotation: slot 0 is the marker FirstMarkerDueToRotation, e.g. a
    /// vertex turned by 120 degrees answers slot 0 with marker 2.
    /// </summary>
    public Transform GetMarkerAtIndex(int index)
    {
        if (Markers.Count == 0)
        {
            Debug.LogError("No markers in situation " + name + ", returning its own transform", this);
            return transform;
        }

        int first = LoadDataCell == null ? 0 : LoadDataCell.FirstMarkerDueToRotation;
        return Markers[(first + index) % Markers.Count];
    }

    /// <summary>
    /// True while any of the cell's content (key or item) is still there; a situation without
    /// listed content always counts as present.
    /// </summary>
    public bool GetIsContentPresent()
    {
        List<GameObject> content = LoadDataCell != null && LoadDataCell.ShouldSetupAsKey ? KeyContent : ItemContent;
        if (content.Count == 0)
        {
            return true;
        }

        for (int i = 0; i < content.Count; i++)
        {
            if (content[i] != null && content[i].activeSelf)
            {
                return true;
            }
        }

        return false;
    }
}
