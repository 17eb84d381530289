/*
 * Moves every active renderer under this object, itself included, onto the sorting layer at
 * SortingLayerIndex; sorting orders are not touched.
 */
using UnityEngine;

public class SetSortingLayerMultiple : MonoBehaviour
{
    [Header("Data")]
    public int SortingLayerIndex;

    [ContextMenu("Set Sorting Data")]
    public void SetSortingData()
    {
        var renderers = GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            int id = SortingLayer.layers[SortingLayerIndex].id;
            if (renderers[i].sortingLayerID != id)
            {
                renderers[i].sortingLayerID = id;
            }
        }
    }
}
