/*
 * Persistent singleton that picks an achievement provider and, once the provider reports ready,
 * sets up each achievement whose platform state is still locked. Awake and AttemptToInitialize
 * both reach Initialize, which runs once per instance. On a Steam build with Steam initialized, it
 * creates a child SteamAchievementManager and hands it ProviderInitializeCallback, which calls
 * SetupAchievements. When the live instance is destroyed, each still-locked achievement gets
 * CustomReset.
 */
using UnityEngine;
using Belvaren.Data.GameplaySettings;

public class AchievementsRuntimeManager : MonoBehaviour {
	#region Singleton
	private static AchievementsRuntimeManager _instance;

	public static bool HasInstance {
		get {
			return (_instance != null);
		}
	}
	
	public static AchievementsRuntimeManager Instance {
		get {
			// Falls back to a scene search, then to creating a new object, so a caller always gets
			// a component back.
			if (_instance == null) {
				_instance = FindObjectOfType<AchievementsRuntimeManager>();
				if (_instance == null) {
					_instance = new GameObject("AchievementsRuntimeManager_FORCED").AddComponent<AchievementsRuntimeManager>();
				}
			}

			return _instance;
		}
	}
	#endregion


	private bool _didInitialize;

	public AbstractAchievementManager AchievementProvider;

	void Awake() {
		// A duplicate destroys its own GameObject; only the kept instance persists across scene
		// loads and initializes.
		if (_instance == null) {
			_instance = this;
		} else if (_instance != this) {
			Destroy(gameObject);
		}

		if (_instance == this) {
			DontDestroyOnLoad(gameObject);
			Initialize();
		}
	}

	public static void AttemptToInitialize() {
		// This gameplay-setting check applies only here; Awake calls Initialize directly.
		if (!GameplaySettings.Instance.AllowAchievements) return;
		
		Instance.Initialize();
	}
	
	public void Initialize() {
		if (_didInitialize) return;
		_didInitialize = true;

		GameObject providerHolder = null;

		if (GameplaySettings.Instance.IsSteamBuild && SteamManager.Initialized == true) {
			providerHolder = new GameObject("SteamAchievementManager");
			AchievementProvider = providerHolder.AddComponent<SteamAchievementManager>();
			AchievementProvider.Initialize(ProviderInitializeCallback);
		}

		if (providerHolder != null) {
			providerHolder.transform.SetParent(transform);
		} else {
			Debug.LogError("There is no Achievement provider for the current setup");
		}
	}

	private void ProviderInitializeCallback() {
		// This is done after we initialize the proper platform
		SetupAchievements();
	}

	public void SetupAchievements() {
		var data = AchievementDataManager.Instance.AchievementData;
		
		for (int i = 0; i < data.Count; i++) {
			if (AchievementProvider.IsAchievementUnlocked(data[i].ApiID)) {
				continue;
			}
			
			data[i].Setup();
		}
	}
	
	void OnDestroy() {
		if (_instance == this) {
			_instance = null;

			ResetAchievementsOnProvider();
		}
	}

	public void ResetAchievementsOnProvider() {
		if (AchievementProvider != null) {
			var data = AchievementDataManager.Instance.AchievementData;

			for (int i = 0; i < data.Count; i++) {
				if (AchievementProvider.IsAchievementUnlocked(data[i].ApiID)) {
					continue;
				}

				data[i].CustomReset();
			}
		}
	}
}

[System.Serializable]
public class AchievementRuntimeData {
	public string APIName;
	public bool IsAchieved;
}
