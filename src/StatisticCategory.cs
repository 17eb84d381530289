/// <summary>
/// Four statistic scopes: player run, per entity, run and player.
/// </summary>
public enum StatisticCategory {
	PlayerRun,
	PerEntity,
	Run,
	Player,
}
