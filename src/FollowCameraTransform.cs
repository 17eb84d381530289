/*
 * After each frame's Updates, rebuilds this position with CloneXY from the target's position; the
 * target defaults at Start to CameraManager's camera transform.
 */
using UnityEngine;

public class FollowCameraTransform : MonoBehaviour
{
    public Transform TargetCameraTransform;
    private Transform _myTransform;

    void Start()
    {
        this._myTransform = this.transform;

        if (this.TargetCameraTransform == null)
        {
            this.TargetCameraTransform = CameraManager.Instance.CameraTransform;
        }
    }

    void LateUpdate()
    {
        this._myTransform.position = this._myTransform.position.CloneXY(TargetCameraTransform.position);
    }
}
