/*
 * Holds a list of message type names in an asset loaded from Resources at ResourcePath the first
 * time Instance is read. When no asset is found, each read retries the load, logs a warning and
 * returns null.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A scriptable object that can hold system-wide templates for message construction.
/// </summary>
[CreateAssetMenu(menuName = "Data/MessageTypeDatabase", fileName = "MessageTypeDatabase")]
public class MessageTypeDatabase : ScriptableObject
{
    public static string ResourcePath = "MessageTypeDatabase";
    private static MessageTypeDatabase _instance;

    public static MessageTypeDatabase Instance
    {
        get
        {
            if (_instance == null)
                LoadInstance();

            if (_instance == null)
                Debug.LogWarning("Instance is null");

            return _instance;
        }
    }

    private static void LoadInstance()
    {
        _instance = (MessageTypeDatabase)Resources.Load(ResourcePath);
    }

    public List<string> MessageTypes = new List<string>();
}
