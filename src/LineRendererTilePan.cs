/*
 * Draws a two-point LineRenderer beam set by Setup and scrolls its texture along the beam every
 * frame, working on a material copy made in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineRendererTilePan : MonoBehaviour
{
    private Material _material;
    private LineRenderer _lineRenderer;
    public bool IsTilingBeam = true;
    public float TilePerWorldUnit = 1;
    public float UvOffsetSpeed = 1;
    public bool ShouldOffsetByMagnitudeChange = true;

    public void Setup(Vector2 source, Vector2 target)
    {
        _lineRenderer.SetPosition(0, source);
        _lineRenderer.SetPosition(1, target);
        if (IsTilingBeam)
        {
            // Texture repeats scale with beam length, so 3 units at TilePerWorldUnit 1 gives 3
            // tiles.
            _material.mainTextureScale = new Vector2(TilePerWorldUnit * (source - target).magnitude, _material.mainTextureScale.y);
        }
    }

    private void Awake()
    {
        _lineRenderer = GetComponent<LineRenderer>();
        _material = Instantiate(_lineRenderer.sharedMaterial);
        _lineRenderer.sharedMaterial = _material;
    }

    private void OnDestroy()
    {
        if (_material != null)
        {
            // Destroy cannot be used outside play mode, so DestroyImmediate is used there.
            if (Application.isPlaying)
            {
                Destroy(_material);
            }
            else
            {
                DestroyImmediate(_material);
            }
            _material = null;
        }
    }

    private void Update()
    {
        _material.mainTextureOffset += new Vector2(Time.deltaTime * UvOffsetSpeed, 0);
    }
}
