/*
 * Serializable wrapper for a tag ID string that converts implicitly to that string.
 */
using System;
using DallaTec;
using UnityEngine;

[Serializable]
public class RegistrationTagID
{
    [IDString("RegistrationTagDataManager")]
    public string ID;

    public static implicit operator string(RegistrationTagID id)
    {
        return id.ID;
    }
}
