/*
 * Each LateUpdate moves this object toward the world point under the mouse, ZdistanceFromCamera in
 * front of ReferenceCamera plus Offset. It moves either at once or with frame-rate independent
 * smoothing.
 */
using UnityEngine;

public class FollowMouseAdvanced : MonoBehaviour
{
    public bool IsInstant;

    public Camera ReferenceCamera;
    //non-inspector
    private Transform _transform;
    public Vector3 Offset = Vector3.zero;
    public float Speed = 8f;
    public float ZdistanceFromCamera = 5f;
    public bool UseUnscaledTime = true;
	// Use this for initialization
	void Start () 
    {
		CheckResources();
	}

    private void CheckResources()
    {
        if (_transform == null)
        {
            _transform = transform;
        }
        if (ReferenceCamera == null)
        {
            ReferenceCamera = Camera.main;
        }
    }

    public void UpdatePosition ()
    {
        // Resolves the transform and camera here as well, so other components can call this before
        // Start.
        CheckResources();
        Vector3 mousePos = Input.mousePosition;
        mousePos.z = ZdistanceFromCamera;
        Vector3 targetPos = ReferenceCamera.ScreenToWorldPoint(mousePos) + Offset;

        // Each frame covers 1 - exp(-Speed*dt) of the remaining gap; Speed 8 at 60 fps closes
        // about 12.5% per frame. Unscaled time keeps it moving while timeScale is 0.
        Vector3 newPos = IsInstant ? targetPos : Vector3.Lerp(_transform.position, targetPos, 1f - Mathf.Exp(-Speed * (UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime)));
        _transform.position = newPos;
    }
	
	// LateUpdate is called once per frame
	void LateUpdate () 
    {
        UpdatePosition();
	}
}
