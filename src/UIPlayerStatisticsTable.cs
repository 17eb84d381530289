/*
 * Builds a statistics table at runtime: a title column of row names and up to four value columns,
 * one per player in the chosen statistics set. Setup clears existing items, reads the set for
 * Type, and instantiates one item per StatisticsToDisplay entry in each column. Coop-only rows are
 * skipped in every column alike, so rows stay aligned. Columns beyond the player count get a "-"
 * header and items with no player. Colours are reapplied after each rebuild.
 */
using System.Collections.Generic;
using DallaTec;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerStatisticsTable : PoolSpawnedMonoBehaviour
{
	public StatisticsType Type;

	public UIStatisticsItem RowTitlePrefab;
	public UIStatisticsItem ItemPrefab;
	public RectTransform TitleColumn;
	public Graphic[] ColumnTitleSeparators;
	public RectTransform[] Columns = new RectTransform[4];
	public Text[] ColumnTitles = new Text[5];
	private List<UIStatisticsItem> _titleColumnItems = new List<UIStatisticsItem>();
	/// <summary>
	/// Indexed by player ID for player columns and by column index for placeholder columns.
	/// </summary>
	private List<UIStatisticsItem>[] _columnItems = new List<UIStatisticsItem>[4];

	private Color _titleColor;
	private Color _itemColor;

	public List<TableStatisticsDefinition> StatisticsToDisplay = new List<TableStatisticsDefinition>();

	public enum TableStatisticsCategory
	{
		Player,
		Entity
	}
	[System.Serializable]
	public struct TableStatisticsDefinition
	{
		public StatisticsType Type;
		public TableStatisticsCategory Category;
		public bool OnlyInCoop;

		[ConditionalHide("Category", true, (int)TableStatisticsCategory.Entity)]
		public string EntityID;
		[ConditionalHide("Category", true, (int)TableStatisticsCategory.Player)]
		public PlayerRunStatisticType PlayerRunStatistic;
		[ConditionalHide("Category", true, (int)TableStatisticsCategory.Entity)]
		public bool SumEntityStatistic;
		[ConditionalHide("Category", true, (int)TableStatisticsCategory.Entity)]
		public PerEntityStatisticType PerEntityStatistic;

		public void FillUIItem(UIStatisticsItem item, int playerId = -1)
		{
			item.Type = Type;
			// The cast keeps the integer value, so Player (0) and Entity (1) become the
			// StatisticCategory members with those values.
			item.Category = (StatisticCategory)Category;
			item.EntityID = EntityID;
			item.SumEntityStatistic = SumEntityStatistic;
			item.PlayerRunStatistic = PlayerRunStatistic;
			item.PerEntityStatistic = PerEntityStatistic;
			item.PlayerID = playerId;
			item.Display();
		}
	}

	protected override void OnEachEnable()
	{
		base.OnEachEnable();
		Setup();
	}

	public void SetColors(Color titleColor, Color itemColor)
	{
		_titleColor = titleColor;
		_itemColor = itemColor;
		SetColorsInternal();
	}

	private void SetColorsInternal()
	{
		for (int index = 0; index < ColumnTitleSeparators.Length; index++) {
			ColumnTitleSeparators[index].color = _titleColor;
		}

		for (int index = 0; index < _titleColumnItems.Count; index++) {
			_titleColumnItems[index].SetGraphicColor(_itemColor);
		}

		for (int index = 0; index < _columnItems.Length; index++) {
			if (_columnItems[index] != null) {
				for (int index2 = 0; index2 < _columnItems[index].Count; index2++) {
					_columnItems[index][index2].SetGraphicColor(_itemColor);
				}
			}
		}
	}
	
	/// <summary>
	/// A negative index clears the title column. Children are destroyed from the last down to index
	/// 1, keeping the first child. Edit mode needs DestroyImmediate because Destroy is only allowed
	/// while playing.
	/// </summary>
	public void Clear(int columnIndex)
	{
		if (columnIndex >= 0) {
			if (_columnItems[columnIndex] != null) {
				for (int index = 0; index < _columnItems[columnIndex].Count; index++) {
					if (Application.isPlaying) {
						Destroy(_columnItems[columnIndex][index].gameObject);
					} else {
						DestroyImmediate(_columnItems[columnIndex][index].gameObject);
					}
				}
				_columnItems[columnIndex] = null;
			}
		} else {
			for (int index = TitleColumn.childCount - 1; index >= 1; index--) {
				if (Application.isPlaying) {
					Destroy(TitleColumn.GetChild(index).gameObject);
				} else {
					DestroyImmediate(TitleColumn.GetChild(index).gameObject);
				}
			}
			_titleColumnItems.Clear();
		}
	}

	[ContextMenu("Clear")]
	public void Clear()
	{
		Clear(-1);
		for (int index = 0; index < _columnItems.Length; index++) {
			Clear(index);
		}
	}

	[ContextMenu("Setup")]
	public void Setup()
	{
		Clear();
		var statistics = Type.GetStatistics();
		SetupColumn(TitleColumn, null);

		for (int index = 0; index < Columns.Length; index++) {
			if (index < statistics.PerPlayerStatistics.Count) {
				// ColumnTitles[0] is not written here; entry n+1 labels Columns[n].
				ColumnTitles[index + 1].text = "Player " + (index + 1);
				Columns[index].gameObject.SetActive(true);
				SetupColumn(Columns[index], statistics.PerPlayerStatistics[index], true);
			} else {
				ColumnTitles[index + 1].text = "-";
				SetupColumn(Columns[index], null, true, index);
			}
		}

		SetColorsInternal();
	}

	/// <summary>
	/// The player ID picks the _columnItems slot. An override, used for placeholder columns, wins
	/// over the statistics' own ID. Items still receive -1 when there are no player statistics.
	/// </summary>
	private void SetupColumn(RectTransform rectTransform, PlayerStatistics playerStatistics, bool isValueColumn = false, int overridePlayerID = -1)
	{
		int playerID = overridePlayerID;
		if (playerID < 0 && playerStatistics != null) {
			playerID = playerStatistics.PlayerID;
		}

		for (int index = 0; index < StatisticsToDisplay.Count; index++) {
			if (!StatisticsToDisplay[index].OnlyInCoop || (PlayerReferenceManager.Instance.ActivePlayerCount > 1)) {
				UIStatisticsItem statisticsItem;
				// The row-title prefab is used only for the title column; value columns, including
				// placeholders, use ItemPrefab.
				if (playerStatistics == null && !isValueColumn) {
					statisticsItem = Instantiate(RowTitlePrefab, rectTransform);
				} else {
					statisticsItem = Instantiate(ItemPrefab, rectTransform);
				}
				if (isValueColumn) {
					if (_columnItems[playerID] == null) {
						_columnItems[playerID] = new List<UIStatisticsItem>();
					}
					_columnItems[playerID].Add(statisticsItem);
				} else {
					_titleColumnItems.Add(statisticsItem);
				}

				var statsItem = StatisticsToDisplay[index];
				statsItem.FillUIItem(statisticsItem, playerStatistics != null ? playerStatistics.PlayerID : -1);
				// Resets scale after parenting under the column's RectTransform.
				statisticsItem.transform.localScale = Vector3.one;
			}
		}
	}
}
