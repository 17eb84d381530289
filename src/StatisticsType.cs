/// <summary>
/// How a statistic is combined: Average, Sum or Run.
/// </summary>
public enum StatisticsType {
	Average,
	Sum, 
	Run,
}
