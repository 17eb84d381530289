/*
 * Shows one statistic as a name and a formatted value, chosen by category and statistic type from
 * the Sum, Average or Last set. The value comes from the run's ValueMap or from one player's
 * statistics. It is then formatted as a float, a rounded integer, hours:minutes:seconds, or
 * metres.
 */
using DallaTec;
using UnityEngine;
using UnityEngine.UI;

public enum StatisticsType
{
	Average,
	Sum,
	Last
}

public enum StatisticsValueType
{
	Float,
	Integer,
	Timespan,
	Distance
}

public class UIStatisticsItem : MonoBehaviour
{
	public StatisticsType Type;
	public StatisticCategory Category;

	[ConditionalHide("Category", true, (int)StatisticCategory.PlayerRun, (int) StatisticCategory.PerEntity, (int) StatisticCategory.Player)]
	public int PlayerID;
	[ConditionalHide("Category", true, (int) StatisticCategory.PerEntity)]
	public string EntityID;

	[ConditionalHide("Category", true, (int) StatisticCategory.PlayerRun)]
	public PlayerRunStatisticType PlayerRunStatistic;
	[ConditionalHide("Category", true, (int) StatisticCategory.PerEntity)]
	public bool SumEntityStatistic;
	[ConditionalHide("Category", true, (int) StatisticCategory.PerEntity)]
	public PerEntityStatisticType PerEntityStatistic;
	[ConditionalHide("Category", true, (int) StatisticCategory.Run)]
	public RunStatisticType RunStatistic;
	[ConditionalHide("Category", true, (int) StatisticCategory.Player)]
	public PlayerStatisticType PlayerStatistic;

	[Space]
	public Text StatNameText;
	public Text StatValueText;

	public Graphic ColoredGraphic;

	public void SetGraphicColor(Color col)
	{
		if (ColoredGraphic != null) {
			ColoredGraphic.color = col;
		}
	}

	[ContextMenu("Utility_SetName")]
	void SetName()
	{
		string statName = null;
		switch (Category) {
			case (StatisticCategory.Run):
				statName = RunStatistic.Readable();
				break;
			case (StatisticCategory.PlayerRun):
				statName = PlayerRunStatistic.Readable();
				break;
			case (StatisticCategory.PerEntity):
				statName = PerEntityStatistic.Readable();
				break;
			default:
				break;
		}

		if (StatNameText) {
			StatNameText.text = statName;
		}
		gameObject.name = statName;
	}

	/// <summary>
	/// Refreshes the shown value each time the object is enabled.
	/// </summary>
	void OnEnable()
	{
		Display();
	}

	[ContextMenu("Utility_Display")]
	public virtual void Display()
	{
		// Without a value text the item is a row title and shows only the name.
		if (StatValueText == null) {
			gameObject.SetActive(true);
			SetName();
			return;
		}
		var stats = Type.GetStatistics();
		float value = 0;
		string statName = null;
		StatisticsValueType valueType = StatisticsValueType.Float; //To shut the compiler up

		switch (Category) {
			case (StatisticCategory.Run):
				statName = RunStatistic.Readable();
				valueType = RunStatistic.ValueType();
				value = stats.ValueMap[(int)RunStatistic];
				break;
			case (StatisticCategory.PlayerRun):
				statName = PlayerRunStatistic.Readable();
				valueType = PlayerRunStatistic.ValueType();

				var playerStats = stats.GetPlayerStatistics(PlayerID);
				// A player absent from the chosen set shows an empty value instead of hiding the
				// item.
				if (playerStats == null) {
					StatValueText.text = string.Empty;
					return;
				}

				value = playerStats.ValueMap[(int)PlayerRunStatistic];
				break;
			case (StatisticCategory.PerEntity):
				statName = PerEntityStatistic.Readable();
				valueType = PerEntityStatistic.ValueType();
				
				var ps = stats.GetPlayerStatistics(PlayerID);
				if (ps == null) {
					StatValueText.text = string.Empty;
					return;
				}
				value = GetEntityStatistic(ps, EntityID, PerEntityStatistic);
				break;
			// Any other category, including Player, hides the item.
			default:
				HideDisplay();
				return;
		}

		gameObject.SetActive(true);
		switch (valueType) {
			case (StatisticsValueType.Float):
				DisplayFloatStatistics(statName, value);
				break;
			case (StatisticsValueType.Integer):
				DisplayIntStatistics(statName, value);
				break;
			case (StatisticsValueType.Timespan):
				DisplayTimeStatistics(statName, value);
				break;
			case (StatisticsValueType.Distance):
				DisplayIntStatistics(statName, value, "m");
				break;
			default:
				return;
		}
	}

	/// <summary>
	/// Reads the item's own EntityID and PerEntityStatistic fields. When SumEntityStatistic is set,
	/// it uses the total over all entities instead.
	/// </summary>
	private float GetEntityStatistic(PlayerStatistics ps, string entityID, PerEntityStatisticType type)
	{
		if (!SumEntityStatistic) {
			return ps.EntityStatisticsMap[EntityID].ValueMap[(int)PerEntityStatistic];
		} else {
			return ps.GetEntityStatsSum(PerEntityStatistic);
		}
	}

	private void HideDisplay()
	{
		gameObject.SetActive(false);
	}

	public void DisplayFloatStatistics(string name, float value)
	{
		if (StatNameText) {
			StatNameText.text = name;
		}
		// For example, 3.14159 shows as "3.14".
		StatValueText.text = value.ToString("0.00");
	}

	public void DisplayTimeStatistics(string name, float value)
	{
		if (StatNameText) {
			StatNameText.text = name;
		}

		var timeSpan = System.TimeSpan.FromSeconds(value);
		// For example, 3725 seconds shows "01:02:05". TimeSpan.Hours drops whole days, so 90000
		// seconds shows "01:00:00".
		StatValueText.text = string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
	}

	public void DisplayIntStatistics(string name, float value, string suffix = "")
	{
		if (StatNameText) {
			StatNameText.text = name;
		}

		// For example, 12.6 with suffix "m" shows "13 m". With no suffix, the text ends in a
		// space.
		StatValueText.text = Mathf.RoundToInt(value) + " " + suffix;
	}
}
