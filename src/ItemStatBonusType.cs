/// <summary>
/// Item stat bonus kinds with fixed ints: 0 adds to a modifier value, 1 multiplies it.
/// </summary>
public enum ItemStatBonusType
{
	ModifierAddValue = 0,
	ModifierMultiplyValue = 1,
}
