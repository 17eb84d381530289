/*
 * Sets a transform's world z rotation, falling back to its own transform when none is assigned;
 * SetRotationDefault applies RotationToSet.
 */
using UnityEngine;

public class Rotate2DSetRotation : MonoBehaviour
{
    public Transform ReferenceTransform;
    public float RotationToSet;

    public void SetRotationDefault()
    {
        this.SetRotation(RotationToSet);
    }

    public void SetRotation(float rotation)
    {
        if (ReferenceTransform == null)
        {
            ReferenceTransform = transform;
        }

        ReferenceTransform.rotation = Quaternion.Euler(0, 0, rotation);
    }
}
