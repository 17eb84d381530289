/*
 * Singleton asset loaded from Resources that holds settings shared by player ships: timings,
 * color-usage flags, default effect and reticle data, travel effects and the list of ship data
 * assets. PlayerEntityData reads its flags and ShipTrailColors when setting up a ship's look.
 * GetShipByID resolves a ship ID against ShipDataList.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/ShipDataManager", fileName = "ShipDataManager")]
public class ShipDataManager : ScriptableObject 
{
	////////////////////////////////////////
	// VARS
	////////////////////////////////////////
	public static string ResourcePath = "ShipDataManager";
	private static ShipDataManager _instance;

	/// <summary>
	/// Returns the first unlocked ship ID from account progression, so that data must be loaded and
	/// hold at least one ID.
	/// </summary>
	public string DEFAULT_SHIP_NAME 
	{
		get 
		{
			return AccountReferenceManager.Instance.GlobalProgressionManager.Data.UnlockedShipIDs[0];
		}
	}

	////////////////////////////////////////
	// PUBLIC VARS
	////////////////////////////////////////
	[Header ("Common Ship Data")]
	public float InitialInvulnerableTime = 1.0f;
	public float InitialBoostCooldownTime;

	[Header("Innate Passives")]
	public List<string> InnatePassiveAbilities = new List<string> ();

	[Header("Color Usage")]
	public bool UsePlayerColorsForTrail;
	public bool UsePlayerColorsForEngineIdleEffect;
	public bool UsePlayerColorsForReticle;
	public bool UsePlayerColorsForWidgetPlayerNumberLabel = true;
	public bool UsePlayerColorsForShield = true;
	/// <summary>
	/// Indexed by player ID, so the list needs one entry per player slot; the defaults cover four.
	/// </summary>
	public List<Color> ShipTrailColors = new List<Color> { Color.blue, Color.red, Color.yellow, Color.green };

	[Header ("Default Data")]
	public bool UseDefaultEngineIdleEffect = true;
	public GameObject DefaultEngineIdleEffectPrefab;
	public PlayerReticleManager.ReticleDefinition DefaultReticle;
	public ReticleBehaviour ReticlePrefab;
	public PlayerWidgetTransformTracker PlayerDownTransformTrackerPrefab;
	public CrosshairDefinition Crosshair;
	public Vector2 WorldSpaceCrosshairCameraZScale = new Vector2 (-24.0f, 1.0f);
	public float UILowHealthBlinkPercentage = 0.25f;

	[Header ("Travel")]
	public GameObject PlayerPreTravelVFXPrefab;
	public GameObject PlayerPostTravelVFXPrefab;
	public float WaitSecondsBeforeTurnOff = 1.5f;
	public float WaitSecondsBeforeTravel = 0.75f;
	public GameObject PortalGravityZonePrefab;

	[Header ("Ship Data References")]
	public List<PlayerEntityData> ShipDataList = new List<PlayerEntityData> ();

	////////////////////////////////////////
	// GETTERS/SETTERS
	////////////////////////////////////////
	public static ShipDataManager Instance
	{
		get
		{
			// A failed load leaves _instance null, so later accesses retry the load and warn each
			// time.
			if(_instance == null)
			{
				LoadInstance();
			}
			if (_instance == null) {
				Debug.LogWarning ("Instance is null");
			}
			return _instance;
		}
	}

	private static void LoadInstance()
	{
		_instance = Resources.Load(ResourcePath) as ShipDataManager;
	}

	////////////////////////////////////////
	// PUBLIC METHODS
	////////////////////////////////////////
	public PlayerEntityData GetShipByID(string id)
	{
		// Linear search that returns the first match or null. Every entry needs a non-null ID,
		// because Equals is called on it; a null id argument simply matches nothing.
		for (int i = 0; i < ShipDataList.Count; i++) 
		{
			if (ShipDataList [i].ID.Equals (id)) 
			{
				return ShipDataList [i];
			}
		}

		return null;
	}


	////////////////////////////////////////
	// CLASSES/STRUCTS
	////////////////////////////////////////
	[System.Serializable]
	public struct CrosshairDefinition
	{
		public Transform CrosshairPrefab;
		public float MinDistance;
		public float MaxDistance;
		public AnimationCurve Curve;
	}
}
