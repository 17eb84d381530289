/*
 * Measures a filler piece as the world distances from a reference point to its Left and Right
 * markers; their sum is the width the edge fillers use to place and scale it.
 */
using UnityEngine;

public class EdgeFillerContent : MonoBehaviour
{
    [Header("Edit-Time Transform References")]
    public Transform ReferenceTransform;
    public Transform Left;
    public Transform Right;
    public Transform MyTransform;

    [Header("Run-Time")]
    public float LeftDistance;
    public float RightDistance;
    public float Width;
    
    [Header("Edit-Time")]
    public Vector2 ScaleRange = new Vector2(1f, 1f);

    [ContextMenu("Precalculate left right distance")]
    void CalculateDistances()
    {
        // These are world-space magnitudes, so they change with scale and must be recomputed after
        // any rescale.
        LeftDistance = (Left.position - ReferenceTransform.position).magnitude;
        RightDistance = (Right.position - ReferenceTransform.position).magnitude;
        Width = LeftDistance + RightDistance;
    }

    [ContextMenu("Setup As Edge Filler")]
    public void SetupAsEdgeFiller()
    {
        if (MyTransform == null)
        {
            MyTransform = transform;
        }
        if (ReferenceTransform == null)
        {
            ReferenceTransform = MyTransform;
        }

        // Subtracts the reference's z angle from this transform's own. When the reference defaults
        // to this transform, the result is a z rotation of zero.
        MyTransform.rotation = Quaternion.Euler(0f, 0f, MyTransform.rotation.eulerAngles.z - ReferenceTransform.rotation.eulerAngles.z);

        CalculateDistances();        
    }
}
