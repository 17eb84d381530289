using UnityEngine;
using UnityEngine.UI;

/*
    Renders the camera to a MASSIVE render texture, and puts that RT to a RawImage that is resized by the editor relative to the screen
    Technically an overextentded hack due to the stupidity of Unity's UI system. UI Cameras do not support post processing so this is a hack to bypass that.
*/
[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
public class BypassRenderTextureToRawImage : MonoBehaviour
{
    public Camera MyCamera;
    public RenderTexture BypassTexture;
    public RawImage UIRawImage;
    public bool UseScreenSizeCheck;
    
    private void Reset()
    {
        MyCamera = GetComponent<Camera>();
    }

    private void DestroyBypassTexture()
    {
        if (BypassTexture)
        {
            if (MyCamera)
            {
                MyCamera.targetTexture = null;
            }
            if (UIRawImage)
            {
                UIRawImage.texture = null;
            }

            // Destroy is not allowed in edit mode, so this runs under ExecuteInEditMode.
            if (Application.isPlaying)
            {
                Destroy(BypassTexture);
            }
            else
            {
                DestroyImmediate(BypassTexture);
            }
        }

    }

    public void OnDisable() { DestroyBypassTexture(); }
    
    /// <summary>
    /// The texture is rebuilt whenever its size no longer matches the source, or the screen when
    /// UseScreenSizeCheck is on, so the RawImage follows resolution changes.
    /// </summary>
    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if (MyCamera == null)
        {
            Debug.LogError("My Camera is null");
        }
        else if (UIRawImage == null)
        {
            Debug.LogError("UIRawImage is null");
        }
        else if (BypassTexture == null 
            || BypassTexture.width != source.width 
            || BypassTexture.height != source.height 
            || (UseScreenSizeCheck && (BypassTexture.width != Screen.width || BypassTexture.height != Screen.height)))
        {
            // The old texture is detached from the camera and the image before it is destroyed, so
            // neither keeps a reference to a destroyed texture.
            if (BypassTexture != null)
            {
                DestroyBypassTexture();
            }
            
            if (UseScreenSizeCheck)
            {
                BypassTexture = new RenderTexture(Screen.width, Screen.height, 0, source.format);
            }
            else
            {
                BypassTexture = new RenderTexture(source.width, source.height, 0, source.format);
            }
            
            BypassTexture.name = "Bypass To Raw Image RT";

            // The camera renders into the texture from the next frame on. This frame still goes to
            // the destination through the Blit below.
            MyCamera.targetTexture = BypassTexture;
            UIRawImage.texture = BypassTexture;

            Debug.Log("Created bypass texture " + source.width + " x " + source.height);   
        }
        
        Graphics.Blit(source, destination);
    }
    
}
