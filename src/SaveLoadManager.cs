using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Saves and loads values by the keys of SaveLoadDataManager. Values are written as XML and held
/// as pending until ForceFlush hands them to the save loader, which keeps them in PlayerPrefs.
/// Loads see pending values first. Load and Save may run before Initialize.
/// </summary>
public class SaveLoadManager
{
	private static SaveLoadManager _instance;
	public static SaveLoadManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SaveLoadManager();
			}
			return _instance;
		}
	}

	private AbstractSaveLoader _saveLoader = new PlayerPrefsSaveLoader();
	private Dictionary<string, string> _pending = new Dictionary<string, string>();

	/// <summary>
	/// Saves written under another serialization version than the current one are cleared, so
	/// old data is never read back as the new types.
	/// </summary>
	public static void Initialize()
	{
		int currentVersion = SaveLoadDataManager.Instance.GlobalSerializationVersion;
		int savedVersion;
		if (!Load(SaveLoadDataManager.GLOBAL_SERIALIZATION_VERSION_NUMBER, out savedVersion, false) || savedVersion != currentVersion)
		{
			Instance._pending.Clear();
			Instance._saveLoader.Clear();
			Save(SaveLoadDataManager.GLOBAL_SERIALIZATION_VERSION_NUMBER, currentVersion);
		}
	}

	private static bool CheckKey(string key, Type type)
	{
		Type expected;
		if (!SaveLoadDataManager.Instance.KeyTypeMap.TryGetValue(key, out expected))
		{
			Debug.LogError("Save key " + key + " is not in SaveLoadDataManager");
			return false;
		}
		if (expected != type)
		{
			Debug.LogError("Save key " + key + " holds " + expected.Name + ", not " + type.Name);
			return false;
		}
		return true;
	}

	public static void Save<T>(string key, T value)
	{
		if (!CheckKey(key, typeof(T)))
		{
			return;
		}
		Instance._pending[key] = XMLUtility.ToXML(value);
	}

	public static bool Load<T>(string key, out T value)
	{
		return Load(key, out value, true);
	}

	/// <summary>
	/// False when nothing is saved under the key or the saved text cannot be read back.
	/// </summary>
	public static bool Load<T>(string key, out T value, bool logMissing)
	{
		value = default(T);
		if (!CheckKey(key, typeof(T)))
		{
			return false;
		}
		string xml;
		if (!Instance._pending.TryGetValue(key, out xml))
		{
			xml = Instance._saveLoader.ForceLoad(key);
		}
		if (xml == null)
		{
			if (logMissing)
			{
				Debug.LogWarning("Nothing saved under " + key);
			}
			return false;
		}
		try
		{
			value = (T)XMLUtility.FromXML(typeof(T), xml);
			return true;
		}
		catch (Exception e)
		{
			Debug.LogError("Could not load " + key + ": " + e.Message);
			return false;
		}
	}

	/// <summary>
	/// Writes every pending value through the save loader.
	/// </summary>
	public void ForceFlush()
	{
		foreach (KeyValuePair<string, string> pair in _pending)
		{
			_saveLoader.Save(pair.Key, pair.Value, null);
		}
		_pending.Clear();
	}
}
