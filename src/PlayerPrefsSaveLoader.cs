/*
 * Save loader backed by PlayerPrefs. Every operation finishes synchronously, so callbacks run
 * before the method returns, and a missing key yields null.
 */
using System;
using UnityEngine;

public class PlayerPrefsSaveLoader : AbstractSaveLoader
{
    public override void Load(string key, Action<string> onDoneCallback)
    {
        if (PlayerPrefs.HasKey(key))
        {
            onDoneCallback(PlayerPrefs.GetString(key));
        }
        else onDoneCallback(null);
    }

    public override string ForceLoad(string key)
    {
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key);
        }
        return null;
    }

    public override void Save(string key, string data, Action onDoneCallback)
    {
        PlayerPrefs.SetString(key, data);
        // Flushes to disk immediately instead of waiting for PlayerPrefs to save on quit.
        PlayerPrefs.Save();
        onDoneCallback?.Invoke();
    }
    public override void Delete(string key)
    {
        if (PlayerPrefs.HasKey(key))
            PlayerPrefs.DeleteKey(key);
    }
    public override void Clear()
    {
        // Removes every PlayerPrefs key, including ones this loader did not write.
        PlayerPrefs.DeleteAll();
    }
}
