/// <summary>
/// Equippable item kinds with explicit values 1 to 3; matching slot values are one higher.
/// </summary>
public enum EquippableItemType
{
    Hull = 1,
    Shield = 2,
    Drive = 3
}
