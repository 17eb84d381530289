/*
 * Draws a beam on a LineRenderer from one point to another, either at once or growing toward the
 * target, with a tiling and scrolling texture. Play stores evenly spaced target points in
 * _positionCache; Update then rebuilds the renderer points each frame along the beam's current
 * length; Stop hides and collapses it. Awake must run first, since it sizes the cache and clones
 * the material.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class FromToLineRenderer : FromToEffect
{
    private LineRenderer _lineRenderer;
    private Vector3[] _positionCache;
    private bool _isPlaying;

    public bool IsInstant;
    private float _currentBeamLength;
    public float BeamGrowSpeed;
    private float _beamGrowSpeedToUse;
    private bool _isInstant;

    public bool IsTilingBeam = true;
    public float TilePerWorldUnit = 1;

    private Material _material;
    public float UvOffsetSpeed = 1;
    private float _lastMagnitude;

    public bool ShouldOffsetByMagnitudeChange = true;

    private float baseUVOffset;
    private float timedUVOffset;

    public override void Play(Vector2 from, Vector2 to, float time = -1)
    {
        // A positive time makes the beam reach the target in that many seconds, so 10 units over 2
        // s grows at 5 units/s; zero forces an instant beam; a negative value uses BeamGrowSpeed
        // and IsInstant.
        if (time > 0)
        {
            _beamGrowSpeedToUse = (from - to).magnitude / time;
        }
        else
        {
            _beamGrowSpeedToUse = BeamGrowSpeed;
        }

        if (time == 0)
        {
            _isInstant = true;
        }
        else
        {
            _isInstant = IsInstant;
        }

        _isPlaying = true;
        _lineRenderer.enabled = true;

        // Only the cache is filled here; _currentBeamLength is reset only by Stop, so a replay
        // without Stop starts from the earlier length.
        SetLinePoints(from, to);

        _lastMagnitude = 0;

        baseUVOffset = 0;
        timedUVOffset = 0;
    }

    private void SetLinePoints(Vector2 from, Vector2 to)
    {
        // Spreads points evenly from from to to: with 3 positions they land at from, the midpoint
        // and to.
        for (int i = 0; i < _positionCache.Length; i++)
        {
            _positionCache[i] = ((to - from) * i * 1 / (_positionCache.Length - 1) + from);
        }
    }

    private void SetRendererPoints(Vector2 from, Vector2 to)
    {
        for (int i = 0; i < _positionCache.Length; i++)
        {
            _lineRenderer.SetPosition(i, ((to - from) * i * 1 / (_positionCache.Length - 1) + from));
        }
    }

    public override void Stop()
    {
        _isPlaying = false;
        _lineRenderer.enabled = false;
        SetLinePoints(Vector2.zero, Vector2.zero);
        _lineRenderer.SetPositions(_positionCache);
        _currentBeamLength = 0;
    }

    public void Update()
    {
        if (!_isPlaying)
            return;

        Vector2 sourceTargetVector = _positionCache[_positionCache.Length - 1] - _positionCache[0];
        float sourceTargetDist = sourceTargetVector.magnitude;
        // Unit direction from the cached first point to the cached last point.
        sourceTargetVector /= sourceTargetDist;

        Vector2 from = _positionCache[0];


        Vector2 to;
        if (_isInstant)
        {
            to = from + sourceTargetVector * sourceTargetDist;
        }
        else
        {
            _currentBeamLength += Time.deltaTime * _beamGrowSpeedToUse;
            // Clamped so the growing beam stops at the target.
            if (_currentBeamLength > sourceTargetDist)
            {
                _currentBeamLength = sourceTargetDist;
            }
            to = from + sourceTargetVector * _currentBeamLength;
        }

        float offsetMagnitude = (to - from).magnitude;

        if (IsTilingBeam)
        {
            _material.mainTextureScale = new Vector2(TilePerWorldUnit * offsetMagnitude, _material.mainTextureScale.y);
        }

        // Set, not summed, to this frame's growth times UvOffsetSpeed, so the texture shifts while
        // the beam lengthens; timedUVOffset keeps scrolling at a steady rate.
        if (ShouldOffsetByMagnitudeChange)
        {
            baseUVOffset = UvOffsetSpeed * (offsetMagnitude - _lastMagnitude);
        }

        timedUVOffset += Time.deltaTime * UvOffsetSpeed;
        _material.mainTextureOffset = new Vector2(baseUVOffset + timedUVOffset, 0);

        SetRendererPoints(_positionCache[0], to);

        _lastMagnitude = offsetMagnitude;
    }

    private void Awake()
    {
        _lineRenderer = GetComponent<LineRenderer>();
        // With no positions the cache stays null and a warning is logged.
        if (_lineRenderer.numPositions != 0)
        {
            _positionCache = new Vector3[_lineRenderer.numPositions];
        }
        else
        {
            Debug.LogWarning("Connection without two points.", gameObject);
        }
        // The shared material is cloned so UV changes affect only this beam; OnDestroy destroys
        // the clone.
        _material = new Material(_lineRenderer.sharedMaterial);
        _lineRenderer.sharedMaterial = _material;
    }

    private void OnDestroy()
    {
        if (_material != null)
        {
            Destroy(_material);
            _material = null;
        }
    }
}
