/*
 * Holds a cached list of renderers and either sets their sortingOrder to a fixed value or shifts
 * it by an amount. It can be limited to renderers on one sorting layer. CacheRenderers fills the
 * list, inactive children included; otherwise it holds whatever was assigned in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class SetSortingOrder : MonoBehaviour
{
    public bool UseSpecificSortingLayerOnly;
    public int SortingLayerIndex;
    [Header("Preferably edit time")]
    public List<Renderer> Renderers = new List<Renderer>();
    public int NewSortingOrder = 1;
    public int SortingOrderShift = 10;

    [ContextMenu("Cache")]
    public void CacheRenderers()
    {
        ClearRenderers();
        GetComponentsInChildren(true, Renderers);
    }

    public void ClearRenderers()
    {
        Renderers.Clear();
    }

    public void SetOrder()
    {
        // The layer id is looked up even when filtering is off, so SortingLayerIndex must be a
        // valid index for either method.
        int layerId = SortingLayer.layers[SortingLayerIndex].id;
        for (int i = 0; i < Renderers.Count; i++)
        {
            if (UseSpecificSortingLayerOnly == false || Renderers[i].sortingLayerID == layerId)
            {
                Renderers[i].sortingOrder = NewSortingOrder;
            }
        }
    }

    public void ShiftOrder()
    {
        ShiftOrder(SortingOrderShift);
    }

    public void ShiftOrder(int shift)
    {
        int layerId = SortingLayer.layers[SortingLayerIndex].id;
        for (int i = 0; i < Renderers.Count; i++)
        {
            if (UseSpecificSortingLayerOnly == false || Renderers[i].sortingLayerID == layerId)
            {
                Renderers[i].sortingOrder += shift;
            }
        }
    }
}
