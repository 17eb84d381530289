/*
 * Asset holding the list of achievement data, reached through a static property that loads it from
 * Resources at ResourcePath on first use.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/AchievementDataManager", fileName = "AchievementDataManager")]
public class AchievementDataManager : ScriptableObject {
	private static AchievementDataManager _instance;

	public static AchievementDataManager Instance {
		get {
			// The load is retried on each access while it fails; if no asset exists at the path,
			// the property logs a warning and returns null.
			if (_instance == null) {
				LoadInstance();
			}
			if (_instance == null) {
				Debug.LogWarning("Instance is null");
			}

			return _instance;
		}
	}

	public List<BaseAchievementData> AchievementData = new List<BaseAchievementData>();

	private static void LoadInstance() {
		_instance = (AchievementDataManager)Resources.Load(ResourcePath);
	}

	
	public static string ResourcePath = "AchievementDataManager";
}
