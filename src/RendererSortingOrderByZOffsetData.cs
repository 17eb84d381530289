/*
 * Per-renderer offset that RendererSortingOrderByZ applies in place of its external offset.
 */
using UnityEngine;

public class RendererSortingOrderByZOffsetData : MonoBehaviour
{
    [Header("Offset applied when sorting order applied by z position (<0 is behind)")]
    public int SortingOrderOffset = -1;
}
