/*
 * Takes line points, writes them to its own LineRenderer and stretches the texture so that tiles
 * repeat per world unit of line length. Every frame it also scrolls the texture sideways. It works
 * on a private copy of the shared material, which Initialize makes once, from Awake or from an
 * earlier SetPoints call, and OnDestroy destroys.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class LineRendererTilePanCustom : LineRendererPointReceiverAbstract
{
	private Material _material;

	private LineRenderer _lineRenderer;

	private bool _didInitialize;

	public bool IsTilingBeam = true;

	public float TilePerWorldUnit = 1f;
	public float UvOffsetSpeed = 1f;

	private void Awake()
	{
		if(_didInitialize == false)
		{
			Initialize();
		}
	}

	private void Initialize()
	{
		_didInitialize = true;

		_lineRenderer = GetComponent<LineRenderer>();
		// The copy keeps the tiling and offset changes from reaching other renderers that use the
		// original material.
		_material = Instantiate(_lineRenderer.sharedMaterial);
		_lineRenderer.sharedMaterial = _material;
	}

	private void OnDestroy()
	{
		if(_material != null)
		{
			Destroy(_material);
			_material = null;
		}
	}

	public override void SetPoints(Vector3[] points)
	{
		// SetPoints can arrive before Awake, so it initializes first in that case.
		if(_didInitialize == false)
		{
			Initialize();
		}

		_lineRenderer.numPositions = points.Length;
		_lineRenderer.SetPositions(points);

		if(IsTilingBeam)
		{
			RecalculateWorldTiling();
		}
	}

	private void RecalculateWorldTiling()
	{
		float length = 0f;
		int pointCount = _lineRenderer.numPositions;
		if(pointCount > 1)
		{
			Vector3 lastP = _lineRenderer.GetPosition(0);

			for(int i = 1; i < pointCount; i++)
			{
				Vector3 p = _lineRenderer.GetPosition(i);

				length += (p - lastP).magnitude;
				lastP = p;
			}
		}

		// Example: segments of 3 and 4 units with TilePerWorldUnit 2 give an x scale of 14. With
		// fewer than two points the length is 0.
		_material.mainTextureScale = new Vector2(TilePerWorldUnit * length, _material.mainTextureScale.y);
	}

	private void Update()
	{
		// Skipped when deltaTime is 0, so scrolling stops while time is paused.
		if(Time.deltaTime > 0f)
		{
			if(UvOffsetSpeed != 0f)
			{
				_material.mainTextureOffset += new Vector2(Time.deltaTime * UvOffsetSpeed, 0f);
			}
		}
	}
}
