/// <summary>
/// Value kinds for statistics: float, integer, time span or distance.
/// </summary>
public enum StatisticsValueType {
	Float,
	Integer,
	Timespan,
	Distance,
}
