/*
 * Provides display names for the statistic enums from a ScriptableObject loaded out of Resources,
 * plus extension methods that pick a statistics set and a value format. Readable looks up the
 * mapping asset's array for the enum kind by the enum's integer value. So each array must follow
 * its enum's declaration order and cover every member, or the lookup goes out of range.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/StatisticsTypeReadableMapping", fileName = "StatisticsTypeReadableMapping")]
public class StatisticsTypeReadableMapping : ScriptableObject
{
	//Static
	private static StatisticsTypeReadableMapping _instance;
	public static string ResourcePath = "StatisticsTypeReadableMapping";
	/// <summary>
	/// Loads lazily. If the asset is missing, it warns and returns null, and the next access
	/// retries the load.
	/// </summary>
	public static StatisticsTypeReadableMapping Instance {
		get {
			if (_instance == null) {
				LoadInstance();
			}

			if (_instance == null) {
				Debug.LogWarning("Instance is null");
			}

			return _instance;
		}
	}
	private static void LoadInstance()
	{
		_instance = (StatisticsTypeReadableMapping)Resources.Load(ResourcePath);
	}

	//Content
	public string[] RunStatisticTypeName;
	public string[] PlayerStatisticTypeName;
	public string[] EntityStatisticTypeName;
}

public static class StatisticsTrackingTypeExtensions
{
	/// <summary>
	/// Sum and Average return their profile sets, and any other type, including Last, returns
	/// LastRun.
	/// </summary>
	public static RunStatistics GetStatistics(this StatisticsType type)
	{
		var stats = StatisticsTrackingManager.Instance.CurrentProfile;
		return (type == StatisticsType.Sum)     ? stats.SumStatistics :
			   (type == StatisticsType.Average) ? stats.AverageStatistics :
												  stats.LastRun;
	}

	/// <summary>
	/// Only TimePlayed is formatted as a timespan; every other run statistic is an integer.
	/// </summary>
	public static StatisticsValueType ValueType(this RunStatisticType t)
	{
		return (t == RunStatisticType.TimePlayed) ? StatisticsValueType.Timespan : StatisticsValueType.Integer;
	}

	public static StatisticsValueType ValueType(this PlayerRunStatisticType t)
	{
		if (t == PlayerRunStatisticType.DistanceTravelled) {
			return StatisticsValueType.Distance;
		} else if (t == PlayerRunStatisticType.DamageDealt || t == PlayerRunStatisticType.DamageHealed || t == PlayerRunStatisticType.DamageTaken) {
			return StatisticsValueType.Float;
		} else {
			return StatisticsValueType.Integer;
		}
	}
	public static StatisticsValueType ValueType(this PerEntityStatisticType t)
	{
		// Only the kill count is an integer; all other per-entity values are floats.
		return (t == PerEntityStatisticType.KilledCount) ? StatisticsValueType.Integer : StatisticsValueType.Float;
	}
	
	public static string Readable(this RunStatisticType t)
	{
		return StatisticsTypeReadableMapping.Instance.RunStatisticTypeName[(int)t];
	}
	public static string Readable(this PlayerRunStatisticType t)
	{
		return StatisticsTypeReadableMapping.Instance.PlayerStatisticTypeName[(int)t];
	}
	public static string Readable(this PerEntityStatisticType t)
	{
		return StatisticsTypeReadableMapping.Instance.EntityStatisticTypeName[(int)t];
	}
}
