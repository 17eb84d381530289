/*
 * Moves this object to a new world z in front of a perspective camera (TargetCamera, else
 * Camera.main). It can rescale the object so its on-screen size stays the same, and can keep it on
 * the same screen point. It can then refresh a RendererSortingOrderByZ on the same object, adding
 * one if absent.
 */
using UnityEngine;

public class ChangeZMaintainingSize : MonoBehaviour
{
    public float MinZ;
    public float MaxZ = 1000f;

    public bool KeepPerceived2DSize = true;
    public bool KeepScreenXY = true;

    public float ZStored;

    public Camera TargetCamera;

    public bool UseRendererSortingOrderByZ;
    private RendererSortingOrderByZ _rendererSortingOrderByZ;

    public void SetNewZ(float newZ)
    {
        Camera cam = TargetCamera ? TargetCamera : Camera.main;
        Vector3 camPosition = cam.transform.position;
        Vector3 myPosition = transform.position;

        if (KeepPerceived2DSize)
        {
            Vector3 newScale = transform.localScale;
            // Distance ratio from the camera, taken before z is overwritten. For example, camera
            // at z -10, object at 0 and newZ 10 gives 20 / 10 = 2, so scale doubles.
            float factor = (newZ - camPosition.z) / (myPosition.z - camPosition.z);
            newScale *= factor;
            transform.localScale = newScale;
        }

        if (KeepScreenXY)
        {
            Vector3 relativePos = myPosition - camPosition;
            // Slides along the camera-to-object ray. With camera (0,0,-10), object (1,0,0) and
            // newZ 10, the point is (2,0,10), so x becomes 2.
            Vector3 newScreenCoord = camPosition + (newZ - camPosition.z) * relativePos / relativePos.z;
            myPosition.x = newScreenCoord.x;
            myPosition.y = newScreenCoord.y;
        }

        myPosition.z = newZ;

        transform.position = myPosition;

        ZStored = newZ;

        if (UseRendererSortingOrderByZ)
        {
            if (_rendererSortingOrderByZ == null)
            {
                _rendererSortingOrderByZ = gameObject.GetComponent<RendererSortingOrderByZ>();
                // if doesn't has, add one
                if (_rendererSortingOrderByZ == null)
                {
                    _rendererSortingOrderByZ = gameObject.AddComponent<RendererSortingOrderByZ>();
                }
            }
            _rendererSortingOrderByZ.ApplySortingLayerOffset(true);
        }
    }
}
