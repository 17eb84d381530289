/*
 * Statistics page that refreshes its rows from the current run each time it starts. UI items are
 * created on first use and cached in arrays, so later starts only update labels and values.
 * General statistics get one row per RunStatisticType value under ContentParent. Then four player
 * subcategories each get one row per PlayerRunStatisticType value under their own content parent,
 * and a subcategory is hidden when its player has no data.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatisticsHubSubstate : BaseGameSubstate
{
    [Header("Statistics Hub Substate")]
    public RectTransform ContentParent;
    /// <summary>
    /// Where newly created items are parented. It switches to a player's content parent while that
    /// player's rows are built, then goes back to ContentParent.
    /// </summary>
    private RectTransform _currentContentParent;
    public UIStatisticsSubCategory SubcategoryPrefab;
    public UIStatisticsItem ItemPrefab;

    private RunStatistics _runStatistics;
    private UIStatisticsItem[] _generalItems;
    private UIStatisticsSubCategory[] _playerCategories;
    private UIStatisticsItem[,] _playerItems;

    public override void OnStateStart(AbstractMachineState lastState)
    {
        base.OnStateStart(lastState);
        RefreshStatistics();
    }

    private void RefreshStatistics()
    {
        _runStatistics = StatisticsTrackingManager.Instance.CurrentRun;
        _currentContentParent = ContentParent;
        RefreshSpecialStatistics();
        RefreshGeneralStatistics();
        RefreshPlayerStatistics();
    }

    private void RefreshSpecialStatistics()
    {

    }

    private void RefreshGeneralStatistics()
    {
        RunStatisticType[] values = (RunStatisticType[])System.Enum.GetValues(typeof(RunStatisticType));
        if (_generalItems == null)
        {
            // Sized once to the enum's value count; rows are indexed by position in the value
            // list.
            _generalItems = new UIStatisticsItem[values.Length];
        }

        for (int i = 0; i < values.Length; i++)
        {
            if (_generalItems[i] == null)
            {
                _generalItems[i] = Instantiate<UIStatisticsItem>(ItemPrefab);
                _generalItems[i].transform.SetParent(_currentContentParent);
                _generalItems[i].transform.localScale = Vector3.one;
            }
            // ValueMap is indexed by the enum's integer value, so it needs an entry for every
            // value.
            float value = _runStatistics.ValueMap[(int)values[i]];
            _generalItems[i].DisplayFloatStatistics(values[i].Readable(), value);
        }
    }



    private void RefreshPlayerStatistics()
    {
        PlayerRunStatisticType[] values = (PlayerRunStatisticType[])System.Enum.GetValues(typeof(PlayerRunStatisticType));
        if (_playerItems == null)
        {
            // There are four fixed player slots, whatever the run's player count.
            _playerCategories = new UIStatisticsSubCategory[4];
            _playerItems = new UIStatisticsItem[4, values.Length];
        }

        for (int playerIndex = 0; playerIndex < 4; playerIndex++)
        {
            if (_playerCategories[playerIndex] == null)
            {
                _playerCategories[playerIndex] = Instantiate<UIStatisticsSubCategory>(SubcategoryPrefab);
                _playerCategories[playerIndex].transform.SetParent(_currentContentParent);
                _playerCategories[playerIndex].transform.localScale = Vector3.one;
            }
            PlayerStatistics dataSource = null;
            // An index past the per-player list, or a null entry, hides that slot's subcategory
            // but keeps its cached items.
            if (playerIndex < _runStatistics.PerPlayerStatistics.Count)
            {
                dataSource = _runStatistics.PerPlayerStatistics[playerIndex];
            }

            if (dataSource != null)
            {
                // The shown number is PlayerID plus one, so PlayerID 0 reads "Player 1".
                _playerCategories[playerIndex].CategoryTitleText.text = "Player " + (dataSource.PlayerID + 1).ToString();

                _currentContentParent = _playerCategories[playerIndex].ContentParent;
                _playerCategories[playerIndex].gameObject.SetActive(true);
                for (int i = 0; i < values.Length; i++)
                {
                    if (_playerItems[playerIndex, i] == null)
                    {
                        _playerItems[playerIndex, i] = Instantiate<UIStatisticsItem>(ItemPrefab);
                        _playerItems[playerIndex, i].transform.SetParent(_currentContentParent);
                        _playerItems[playerIndex, i].transform.localScale = Vector3.one;
                    }

                    float value = dataSource.ValueMap[(int)values[i]];
                    _playerItems[playerIndex, i].DisplayFloatStatistics(values[i].Readable(), value);
                }
                // Reset so the next subcategory is parented to the main content.
                _currentContentParent = ContentParent;
            }
            else
            {
                _playerCategories[playerIndex].gameObject.SetActive(false);
            }
        }
    }

    public override void OnBack()
    {
    }
}
