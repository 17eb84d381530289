/*
 * Scrolls a SoftMask's texture UV rect at a constant speed each frame, and can reset its position
 * when enabled.
 */
using UnityEngine;
using SoftMasking;

[RequireComponent( typeof( SoftMasking.SoftMask ) )]
public class UISoftMaskPanUV : MonoBehaviour
{
    public SoftMask Mask;

    public bool ResetUvOnEnable = true;

    public bool UseUnscaledTime = true;

    public Vector2 UVPanSpeed = new Vector2( 1.0f, 0.0f );

    /// <summary>
    /// Unity's Reset callback, so the Mask reference fills in when the component is added in the
    /// editor.
    /// </summary>
    void Reset()
    {
        Mask = GetComponent<SoftMask>();
    }

    void OnEnable()
    {
        if( ResetUvOnEnable )
        {
            Rect newRect = Mask.textureUVRect;
            newRect.x = 0f;
            newRect.y = 0f;
            Mask.textureUVRect = newRect;
        }
    }

    void Update()
    {
        // Unscaled time keeps panning while Time.timeScale is 0; the default speed moves x by 1
        // per second.
        float deltaTime = UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

        Rect areaRect = Mask.textureUVRect;
        areaRect.x += UVPanSpeed.x * deltaTime;
        areaRect.y += UVPanSpeed.y * deltaTime;

        Mask.textureUVRect = areaRect;
    }
}
