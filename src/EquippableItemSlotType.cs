/// <summary>
/// Equipment slots with explicit values 2 to 4, each one higher than the EquippableItemType value
/// of the same name.
/// </summary>
public enum EquippableItemSlotType
{
    Hull = 2,
    Shield = 3,
    Drive = 4
}
