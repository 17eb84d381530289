/*
 * Keeps one asset, loaded from Resources on first use, that maps material IDs to sound play data
 * for player, enemy and collision, plus a default entry for unknown IDs. Lookups go through
 * GetByID or GetAudioClipPlayDataForMaterialID. Both first build or refresh a dictionary from the
 * serialized list, then fall back to the default entry with a logged error when the ID is missing.
 * GetIDs returns the IDs in list order, and CheckForDuplicatesAll reports repeated IDs without
 * changing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

[CreateAssetMenu(menuName = "Manager/MaterialTypeDataManager", fileName = "MaterialTypeDataManager")]
public class MaterialTypeDataManager : ScriptableObject, IDataManager<MaterialTypeDataManager.MaterialData>
{
	public static string ResourcePath = "MaterialTypeDataManager";

	[Serializable]
	public class MaterialData
	{
		public string MaterialID;

		public AudioClipPlayData AudioClipPlayDataPlayer;

		public AudioClipPlayData AudioClipPlayDataEnemy;

		public AudioClipPlayData AudioClipPlayDataCollision;
	}

	public List<MaterialData> MaterialTypePlayDataList = new List<MaterialData>();

	public AudioClipPlayData AudioClipPlayData_Breakable;

	public AudioClipPlayData AudioClipPlayData_Unbreakable;

	public MaterialData DefaultMaterialData = new MaterialData();

	private Dictionary<string, MaterialData> MaterialTypePlayDataDictionary;
	[NonSerialized]
	private int MaterialTypePlayDataDictionaryKeysCount = -1;

	private static MaterialTypeDataManager _instance;
	public static MaterialTypeDataManager Instance
	{
		get
		{
			if (_instance == null)
				LoadInstance();
			// Checked again because Resources.Load yields null when no asset exists at
			// ResourcePath; callers then receive null after the warning.
			if (_instance == null)
				Debug.LogWarning("Instance is null");
			return _instance;
		}
	}

	public static void PreloadInstance()
	{
		if (_instance == null)
			LoadInstance();
	}

	static void LoadInstance()
	{
		_instance = (MaterialTypeDataManager)Resources.Load(ResourcePath);
	}

	#region IDataManager implementation

	public List<string> GetIDs()
	{
		List<string> ids = new List<string>();
		for (int i = 0; i < MaterialTypePlayDataList.Count; i++)
		{
			ids.Add(MaterialTypePlayDataList[i].MaterialID);
		}
		return ids;
	}

	public UnityEngine.Object GetObjectByID(string id)
	{
		// Every ID maps to this same asset, since all material entries live inside it.
		return this;
	}

	#endregion

	public MaterialData GetByID(string materialID)
	{
		CheckBuildAudioClipPlayDataDictionary();
		if (MaterialTypePlayDataDictionary.ContainsKey(materialID))
		{
			return MaterialTypePlayDataDictionary[materialID];
		}
		else
		{
			Debug.LogError("No material id \"" + materialID + "\" found, returning default material data.");
			return DefaultMaterialData;
		}
	}

	public AudioClipPlayData GetAudioClipPlayDataForMaterialID(string materialID, bool isPlayer)
	{
		CheckBuildAudioClipPlayDataDictionary();
		if (MaterialTypePlayDataDictionary.ContainsKey(materialID))
		{
			if (isPlayer)
				return MaterialTypePlayDataDictionary[materialID].AudioClipPlayDataPlayer;
			else
				return MaterialTypePlayDataDictionary[materialID].AudioClipPlayDataEnemy;
		} 
		else
		{
			Debug.LogError("No material id \"" + materialID + "\" found, returning default play data.");
			if (isPlayer)
				return DefaultMaterialData.AudioClipPlayDataPlayer;
			else
				return DefaultMaterialData.AudioClipPlayDataEnemy;
		}
	}

	public void CheckForDuplicatesAll()
	{
		Debug.LogWarning("Check MaterialTypeDataManager IDs for duplicates started");
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		for (int i = 0; i < MaterialTypePlayDataList.Count; i++)
		{
			string id = MaterialTypePlayDataList[i].MaterialID;
			// The first occurrence is kept; for IDs "a", "b", "a" only index 2 is logged.
			if (dictionary.ContainsKey(id))
			{
				Debug.LogError("Duplicate ID \"" + id + "\" at index [" + i + "] found");
				continue;
			}
			dictionary.Add(id, i);
		}
		Debug.LogWarning("Check MaterialTypeDataManager IDs for duplicates ended");
	}

	public void CheckBuildAudioClipPlayDataDictionary(bool forceRebuild = false)
	{
		// A rebuild happens only when forced, on first use, or when the list length differs from
		// the cached count. Editing an ID without changing the length needs forceRebuild = true.
		if (forceRebuild || MaterialTypePlayDataDictionary == null || (MaterialTypePlayDataDictionaryKeysCount != MaterialTypePlayDataList.Count))
		{
			if (MaterialTypePlayDataDictionary == null)
				MaterialTypePlayDataDictionary = new Dictionary<string, MaterialData>();
			else
				MaterialTypePlayDataDictionary.Clear();
			for (int i = 0; i < MaterialTypePlayDataList.Count; i++)
			{
				MaterialData p = MaterialTypePlayDataList[i];
				// A repeated MaterialID makes Add throw, which skips the count update below, so
				// the next lookup tries the rebuild again.
				MaterialTypePlayDataDictionary.Add(p.MaterialID, p);
			}
			MaterialTypePlayDataDictionaryKeysCount = MaterialTypePlayDataDictionary.Keys.Count;
		}
	}

}
