using UnityEngine;
using System;

/// <summary>
/// Syntactic sugar to make message types more clear and refactor-friendly.
/// </summary>
[Serializable]
public struct MessageTypeId
{
    public string ID;

    public MessageTypeId(string id)
    {
        ID = id;
    }

    /// <summary>
    /// Converts implicitly to string, so an ID can index the string-keyed inbox directly.
    /// </summary>
    public static implicit operator string(MessageTypeId id)
    {
        return id.ID;
    }
}
