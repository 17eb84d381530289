/*
 * On Start, binds this canvas to the main camera from CameraManager at plane distance 1.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent( typeof( Canvas ) )]
public class CanvasCamera : MonoBehaviour
{
    private void Start ()
    {
        Canvas myCanvas = GetComponent<Canvas>();
        myCanvas.worldCamera = CameraManager.MainCamera;
        myCanvas.planeDistance = 1.0f;
    }
}
