/*
 * Wraps a character ID string that converts implicitly to string.
 */
using DallaTec;

[System.Serializable]
public struct CharacterID
{
    [IDString(nameof(CharacterDataManager))]
    public string ID;
    public static implicit operator string(CharacterID id)
    {
        return id.ID;
    }
}
