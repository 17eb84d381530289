/*
 * Scrolls a RawImage's UV rectangle by SpeedScale units per second. By default it uses unscaled
 * time, so it keeps moving while the time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaterialPanUI : MonoBehaviour
{
    public RawImage RawImage;
    public Vector2 SpeedScale = Vector2.zero;
    public bool UseUnscaledTime = true;
    
    private void UpdateData()
    {
        float deltatTime = UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        // Skips frames with zero delta, such as scaled time while the time scale is zero.
        if (deltatTime > 0)
        {
            Rect uvRect = RawImage.uvRect;
            uvRect.x += SpeedScale.x * deltatTime;
            uvRect.y += SpeedScale.y * deltatTime;
            RawImage.uvRect = uvRect;
        }
    }
    
    private void Update()
    {
        UpdateData();
    }
}
