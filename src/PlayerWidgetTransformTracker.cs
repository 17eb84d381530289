/*
 * Each frame, rotates a widget at OriginTransform to face TargetTransform, and switches the
 * widget's graphics on or off by distance and, optionally, by whether the target is inside the
 * camera frustum rect.
 */
using UnityEngine;

public class PlayerWidgetTransformTracker : MonoBehaviour
{
    [Header("Edit Time")]
    public Transform OriginTransform;
    public GameObject GraphicsObject;

    [Header("Run Time")]
    public Transform TargetTransform;

    private bool _areGraphicsActive = true;
    public bool ActiveOnlyIfNotInFrustrum = true;
    public float ActiveOutsideRadius = 3.0f;

    private void Reset()
    {
        OriginTransform = transform;
    }

    public void ActivateGraphics(bool value)
    {
        // Writes to the GameObject only when the requested state differs from the cached flag.
        if (_areGraphicsActive != value)
        {
            _areGraphicsActive = value;

            //push all graphics
            GraphicsObject.SetActive(value);
        }
    }

    private void LateUpdate()
    {
        if (TargetTransform != null)
        {
            // The angle from ToAngleDegrees is applied as a z rotation, so the widget turns in the
            // 2D plane toward the target.
            Vector3 diff = TargetTransform.position - OriginTransform.position;
            float angleInRadians = diff.ToAngleDegrees();
            OriginTransform.rotation = Quaternion.Euler(0f, 0f, angleInRadians);

            // This flag is true when the target is closer than ActiveOutsideRadius; comparing
            // squared lengths avoids a square root.
            bool outsideMaxRadius = diff.sqrMagnitude < ActiveOutsideRadius * ActiveOutsideRadius;

            // Close targets hide the graphics. The frustum check only runs once the graphics are
            // already on and the target is outside the radius, so a target that just moved away
            // shows the graphics for one frame before the frustum rule applies.
            if(!_areGraphicsActive && !outsideMaxRadius)
            {
                ActivateGraphics(true);
            }
            else if(_areGraphicsActive && outsideMaxRadius)
            {
                ActivateGraphics(false);
            }
            else if(ActiveOnlyIfNotInFrustrum && !outsideMaxRadius)
            {
                bool isInFrustrum = CameraManager.Instance.Frustrum.Contains(TargetTransform.position);

                // A target already visible on screen needs no pointer, so the graphics are hidden.
                if (isInFrustrum)
                {
                    ActivateGraphics(false);
                }
                else
                {
                    ActivateGraphics(true);
                }
            }
        }
    }
}
