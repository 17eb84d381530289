/*
 * Sets the sortingOrder of every renderer under this object from its world z. A renderer with
 * RendererSortingOrderByZOffsetData gets its own offset added. It can run on enable or on demand;
 * ShiftSortingOrders instead adds fixed offsets to the orders already set.
 */
using System;
using UnityEngine;

public class RendererSortingOrderByZ : MonoBehaviour
{
    public int BaseSortingOrderOffset;
    [Header("Runtime Usage")]
    public bool AssignOnEnabled;

    [Header("Edit Time Usage")]
    public int ShiftSortingOrderOffset;
    public float BaseZ;
    public float SortingOrderChangePerZ = -1;

    public void OnEnable()
    {
        if (AssignOnEnabled == true)
        {
            ApplySortingLayerOffset(true);
        }
    }

    /// <summary>
    /// Always uses the positive sign and no external offset, then runs the optional callback.
    /// </summary>
    public void ApplySortingLayerOffset(Action callback = null)
    {
        ApplySortingLayerOffset(true);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Adds ShiftSortingOrderOffset plus any individual offset to the current order, so repeated
    /// calls accumulate. For example, order 5, shift 10 and individual -1 give 14.
    /// </summary>
    public void ShiftSortingOrders()
    {
        var renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            var r = renderers[i];
            var individual = r.GetComponent<RendererSortingOrderByZOffsetData>();
            int originalSortingOrder = r.sortingOrder + ShiftSortingOrderOffset;
            // with individual
            if (individual)
            {
                originalSortingOrder += individual.SortingOrderOffset;
            }
            r.sortingOrder = originalSortingOrder;
        }
    }

    /// <summary>
    /// With base offset 0, BaseZ 0 and a change of -1 per z, a renderer at z 2.5 gives -2.5, ceiled
    /// to -2. With an individual offset of -1 it gets -3; when positive is false it gets 2 +
    /// offset. An individual offset replaces externalOffset rather than adding to it.
    /// </summary>
    public void ApplySortingLayerOffset(bool positive, int externalOffset = 0)
    {
        var renderers = GetComponentsInChildren<Renderer>(true);
        for (int i = 0; i < renderers.Length; i++)
        {
            var r = renderers[i];
            var individual = r.GetComponent<RendererSortingOrderByZOffsetData>();
            int offset = externalOffset;
            if (individual)
            {
                // apply individual as priority
                offset = individual.SortingOrderOffset;
            }
            float positionZ = r.transform.position.z;
            float floatOrder = (BaseSortingOrderOffset + (positionZ - BaseZ) * SortingOrderChangePerZ);
            int roundedUpOrder = Mathf.CeilToInt(floatOrder);
            r.sortingOrder = ((positive ? 1 : -1) * roundedUpOrder) + offset;
        }
    }
}
