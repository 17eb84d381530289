/*
 * On each enable, moves to the camera's translation position with z set to 0; stays put when no
 * CameraManager instance exists.
 */
using UnityEngine;

public class PositionToCamera : MonoBehaviour
{
    Transform _myTransform;

    void OnEnable()
    {
        if (CameraManager.Instance != null)
        {
            Vector3 pos = CameraManager.Instance.TranslationTransform.position;
            pos.z = 0;
            
            if(this._myTransform == null)
                this._myTransform = this.transform;

            this._myTransform.position = pos;
        }
    }
}
