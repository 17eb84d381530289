/// <summary>
/// Whole-run statistics: time played, keys collected and money collected.
/// </summary>
public enum RunStatisticType {
	TimePlayed,
	KeysCollectedCount,
	MoneyCollectedCount,
}
