/*
 * Singleton asset loaded from Resources that finds pilot data by ID in its Data list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/AvatarDataManager", fileName = "AvatarDataManager")]
public class PilotDataManager : ScriptableObject {

	////////////////////////////////////////
	// VARS
	////////////////////////////////////////
	private const string RESOURCES_NAME = "PilotDataManager";

	////////////////////////////////////////
	// PUBLIC VARS
	////////////////////////////////////////
	public List<PilotData> Data = new List<PilotData>();

	////////////////////////////////////////
	// PRIVATE VARS
	////////////////////////////////////////
	private static PilotDataManager _instance;

	////////////////////////////////////////
	// GETTERS/SETTERS
	////////////////////////////////////////
	public static PilotDataManager Instance
	{
		get
		{
			if(_instance == null)
			{
				// Loaded on first access. A missing asset logs an error and returns null, and the
				// load is retried on the next access.
				_instance = Resources.Load(RESOURCES_NAME) as PilotDataManager;
				if(_instance == null)
					Debug.LogError("SCRIPTABLE OBJECT WITHOUT INSTANCE!!! PilotDataManager");
			}

			return _instance;
		}
	}

	////////////////////////////////////////
	// PUBLIC METHODS
	////////////////////////////////////////
	public PilotData GetAvatarDataByID(string id)
	{
		PilotData AvatarData = null;

		if (string.IsNullOrEmpty(id) == true) {
			Debug.LogWarning ("PilotDataManager -> AvatarData - String is null or empty");
		} else {
			// Null entries are logged and skipped; the first entry with a matching ID wins.
			for (int i = 0; i < Data.Count; i++) {
				if (Data [i] == null) {
					Debug.LogError ("Data at index " + i + " is null!", this);
				} else {
					if (id.Equals (Data [i].ID) == true) {
						AvatarData = Data [i];
						break;
					}
				}
			}
		}

		// A null, empty or unknown id falls back to Data[0]. That throws when Data is empty, and
		// Data[0] can itself be null.
		if (AvatarData == null) {
			AvatarData = Data [0];

			Debug.LogWarning ("PilotDataManager.GetAvatarDataByID - not found, id=" + (id == null ? "null" : "\"" + id + "\", may be because you started editor play mode from the gameplay scene."));
		}

		return AvatarData;
	}
}
