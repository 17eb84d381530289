/*
 * Stretches a quad to fill a perspective camera's view at the quad's depth, keeps it on the
 * camera's XY when it is not a child of that camera, and scrolls its material's texture offset by
 * time and by camera movement. Start caches transform, material and camera and fits the scale
 * once; LateUpdate then calls CustomUpdate, or only PositionOnlyUpdate while Time.timeScale is not
 * positive.
 */
using UnityEngine;

[RequireComponent( typeof( MeshRenderer ) )]
[RequireComponent( typeof( MeshFilter ) )]
public class ParallaxQuadPerspective : MonoBehaviour
{
    public Camera       TargetCamera;
    [HideInInspector]
    public Transform    TargetCameraTransform;

    protected Material  _rendererMaterial;

    public float        MaxFov = 90.0f;

    public bool         ShouldKeepTilingRatio = true;
    public float        Parallax = 1.0f;

    public Vector2      SpeedByTime = Vector2.zero;

    protected Transform _myTransform;

    protected Vector3   _lastCameraPosition;
    protected bool      _shouldUpdateToCameraPosition;

    private void Start ()
    {
        _myTransform = transform;
        // Reading renderer.material creates a per-renderer copy, which is why OnDestroy destroys
        // it.
        _rendererMaterial = GetComponent<MeshRenderer>().material;

        if( TargetCamera == null )
        {
            TargetCamera = CameraManager.MainCamera;
        }

        TargetCameraTransform = TargetCamera.transform;

        _shouldUpdateToCameraPosition = !_myTransform.IsChildOf( TargetCameraTransform );

        _lastCameraPosition = TargetCameraTransform.position;

        if( _shouldUpdateToCameraPosition )
        {
            _myTransform.position = _myTransform.position.CloneXY( _lastCameraPosition );
        }

        ScaleToFitView();
    }

    private void OnDestroy()
    {
        if( _rendererMaterial != null )
        {
            Destroy( _rendererMaterial );
            _rendererMaterial = null;
        }
    }

    private void ScaleToFitView()
    {
        _myTransform.rotation = Quaternion.identity;

        float zPosition = _myTransform.position.z;
        float distance = TargetCameraTransform.position.z;

        float fovFitToQuad = TargetCamera.fieldOfView;

        // Visible height at the quad's depth is 2·tan(fov/2)·|camera z − quad z|: fov 60 and a gap
        // of 10 give about 11.55, and a 16:9 screen gives a width near 20.5; the larger of the two
        // becomes the uniform scale.
        float height = Mathf.Tan( Mathf.Deg2Rad * fovFitToQuad / 2 ) * 2 * Mathf.Abs( distance - zPosition );
        float width = height * Screen.width / Screen.height;

        float fittingScale = Mathf.Max( width , height );
        float previousScale = _myTransform.localScale.x;
        _myTransform.localScale = new Vector3( fittingScale , fittingScale , fittingScale );

        float resizeScale = fittingScale / previousScale;

        if( ShouldKeepTilingRatio )
        {
            Vector2 previousTextureScale = _rendererMaterial.mainTextureScale;
            Vector2 newTextureScale = _rendererMaterial.mainTextureScale * resizeScale;
            _rendererMaterial.mainTextureScale *= resizeScale;
            // Texture scale grows with the quad so texels keep their world size, and the offset
            // shift keeps the UV centre fixed: going from scale 1 to 20.5 moves the offset by
            // −9.75, and −9.75 + 0.5·20.5 = 0.5.
            _rendererMaterial.mainTextureOffset += 0.5f * ( previousTextureScale - newTextureScale );
        }
    }

    public void CustomUpdate()
    {
        if( SpeedByTime != Vector2.zero )
        {
            _rendererMaterial.mainTextureOffset += SpeedByTime * Time.deltaTime;
        }

        // Texture units per world unit on each axis, used to turn camera motion into a change of
        // offset.
        float resizeScaleX = _rendererMaterial.mainTextureScale.x / _myTransform.localScale.x;
        float resizeScaleY = _rendererMaterial.mainTextureScale.y / _myTransform.localScale.y;

        Vector2 deltaCameraPosition = TargetCameraTransform.position - _lastCameraPosition;

        if( ShouldKeepTilingRatio )
        {
            _rendererMaterial.mainTextureOffset += Parallax * new Vector2( deltaCameraPosition.x * resizeScaleX , deltaCameraPosition.y * resizeScaleY );
        }

        PositionOnlyUpdate();
    }

    private void PositionOnlyUpdate()
    {
        _lastCameraPosition = TargetCameraTransform.position;

        if( _shouldUpdateToCameraPosition )
        {
            _myTransform.position = _myTransform.position.CloneXY( _lastCameraPosition );
        }
    }

    private void LateUpdate()
    {
        if( Time.timeScale > 0 )
        {
            CustomUpdate();
        }
        else
        {
            // While paused, the quad still follows the camera and _lastCameraPosition is
            // refreshed, so camera moves during the pause never turn into texture offset.
            PositionOnlyUpdate();
        }
    }
}
