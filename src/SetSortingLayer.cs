/*
 * Puts one renderer on a sorting layer chosen by its position in SortingLayer.layers. It can also
 * set its sortingOrder, from the context menu or on enable.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class SetSortingLayer : MonoBehaviour
{
    [Header("Reference")]
    public Renderer MyRenderer;
    [Header("Data")]
    public int SortingLayerIndex;
    public bool SetSortingOrder;
    public int SortingOrder;
    [Header("Runtime")]
    public bool ShouldSetSortingDataOnEnable;

    [ContextMenu("Set Sorting Data")]
    public void SetSortingData()
    {
        if (MyRenderer == null)
        {
            MyRenderer = GetComponent<Renderer>();
        }
        // The index follows the layer order in project settings; an index outside that array
        // throws before anything is changed.
        int id = SortingLayer.layers[SortingLayerIndex].id;
        if (MyRenderer.sortingLayerID != id)
        {
            MyRenderer.sortingLayerID = id;
        }
        if (SetSortingOrder)
        {
            MyRenderer.sortingOrder = SortingOrder;
        }
    }

    private void OnEnable()
    {
        if (ShouldSetSortingDataOnEnable)
        {
            SetSortingData();
        }
    }
}
