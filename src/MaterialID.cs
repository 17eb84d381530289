/*
 * Wraps a material type ID string and converts implicitly to that string.
 */
using System;
using DallaTec;
using UnityEngine;

[Serializable]
public struct MaterialID
{
    [IDString("MaterialTypeDataManager")]
    public string ID;

    public static implicit operator string(MaterialID id)
    {
        return id.ID;
    }
}
