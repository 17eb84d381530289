using System.Collections.Generic;
using UnityEngine;
using Utilities;

/// <summary>
/// Spawns the floating texts shown over the world from the pool. Texts of one source other than
/// Unknown follow each other by SourceSpacing seconds, so a burst of pickups reads one by one.
/// </summary>
public class WorldSpaceFloatingTextManager : MonoBehaviour
{
	public static string ResourcePath = "WorldSpaceFloatingTextManager";

	#region Instance
	private static WorldSpaceFloatingTextManager _instance;
	public static WorldSpaceFloatingTextManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<WorldSpaceFloatingTextManager>();
				if (_instance == null)
				{
					_instance = ((GameObject)Instantiate(Resources.Load(ResourcePath))).GetComponent<WorldSpaceFloatingTextManager>();
				}
			}
			return _instance;
		}
	}
	#endregion

	public WorldSpaceFloatingText FloatingTextPrefab;

	[Header("Defaults")]
	public Color DefaultColor = Color.white;
	public float DefaultDuration = 1f;
	public int DefaultFontSize = 20;
	public float SourceSpacing = 0.25f;

	/// <summary>
	/// Canvas units per world unit at the depth of the playing field, so texts anchored to world
	/// objects follow them on screen. Recalculated every frame from the main camera.
	/// </summary>
	[Header("World Ratio")]
	public float CanvasReferenceHeight = 1080f;
	public float CalculatedWorldRatio { get; private set; }

	private Dictionary<FloatingTextSource, float> _sourceNextTime = new Dictionary<FloatingTextSource, float>();

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		CalculateWorldRatio();
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	private void LateUpdate()
	{
		CalculateWorldRatio();
	}

	private void CalculateWorldRatio()
	{
		Camera camera = Camera.main;
		if (camera == null)
		{
			return;
		}
		float worldHeight = camera.orthographic
			? 2f * camera.orthographicSize
			: 2f * Mathf.Abs(camera.transform.position.z) * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		if (worldHeight > 0f)
		{
			CalculatedWorldRatio = CanvasReferenceHeight / worldHeight;
		}
	}

	public void SpawnText(Transform anchor, bool useAnchor, string text)
	{
		SpawnText(FloatingTextSource.Unknown, anchor, useAnchor, text, DefaultColor);
	}

	public void SpawnText(Transform anchor, bool useAnchor, string text, bool useRichText, bool useRandomPositioning = false, float duration = -1f)
	{
		SpawnText(FloatingTextSource.Unknown, anchor, useAnchor, text, DefaultColor, useRichText, useRandomPositioning, duration);
	}

	public void SpawnText(Transform anchor, bool useAnchor, string text, Color color, bool useRichText = false, bool useRandomPositioning = false, float duration = -1f, int fontSize = -1)
	{
		SpawnText(FloatingTextSource.Unknown, anchor, useAnchor, text, color, useRichText, useRandomPositioning, duration, fontSize);
	}

	/// <summary>
	/// A negative duration or font size takes the default.
	/// </summary>
	public void SpawnText(FloatingTextSource source, Transform anchor, bool useAnchor, string text, Color color, bool useRichText = false, bool useRandomPositioning = false, float duration = -1f, int fontSize = -1)
	{
		float delay = -1f;
		if (source != FloatingTextSource.Unknown)
		{
			float nextTime;
			if (_sourceNextTime.TryGetValue(source, out nextTime) && nextTime > Time.time)
			{
				delay = nextTime - Time.time;
			}
			_sourceNextTime[source] = Time.time + Mathf.Max(delay, 0f) + SourceSpacing;
		}

		Transform spawned = Pool.Instance.Spawn(FloatingTextPrefab.transform, anchor.position, Quaternion.identity);
		spawned.GetComponent<WorldSpaceFloatingText>().Setup(anchor, useAnchor, text, color, useRichText, useRandomPositioning,
			duration < 0f ? DefaultDuration : duration, fontSize < 0 ? DefaultFontSize : fontSize, delay);
	}
}
