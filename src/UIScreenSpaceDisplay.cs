/*
 * Each frame it places a UI element over a world target: the target is converted to viewport
 * coordinates and then to canvas units measured from the canvas centre.
 */
using UnityEngine;

public class UIScreenSpaceDisplay : MonoBehaviour
{
    public Transform TargetToFollow;
    public RectTransform CanvasRectTransform;
    public RectTransform DisplayParentRectTransform;

    [Header("Runtime")] 
    public Camera CachedCamera;

    void Start()
    {
        CachedCamera = CameraManager.MainCamera;
    }
    
    void LateUpdate()
    {
        Vector3 screenSpace = CachedCamera.WorldToViewportPoint(TargetToFollow.position);
        // Example with a 1920×1080 canvas: viewport (0.75, 0.5) gives 0.75 × 1920 − 960 = 480 and
        // 0.5 × 1080 − 540 = 0, so the position is (480, 0).
        screenSpace = new Vector3(screenSpace.x * CanvasRectTransform.sizeDelta.x - CanvasRectTransform.sizeDelta.x * 0.5f, screenSpace.y * CanvasRectTransform.sizeDelta.y - CanvasRectTransform.sizeDelta.y * 0.5f, 0);

        DisplayParentRectTransform.anchoredPosition =  screenSpace;
    }
}
