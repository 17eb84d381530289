/*
 * Makes sure a player statistics table exists by instantiating the display prefab under this
 * object in Awake when none is assigned. In Start, it then applies the title and item colors to
 * that table.
 */
using UnityEngine;

public class StatisticsDisplaySetup : MonoBehaviour
{
    public GameObject StatisticsDisplayPrefab;
    GameObject _displayPrefab;
    public UIPlayerStatisticsTable PlayerStatTable;

    [Space]
    public Color TitleColor;
    public Color ItemColor;

    void Awake()
    {
        if (PlayerStatTable == null)
        {
            _displayPrefab = Instantiate(StatisticsDisplayPrefab, transform);
            _displayPrefab.transform.localScale = Vector3.one;
            PlayerStatTable = _displayPrefab.GetComponentInChildren<UIPlayerStatisticsTable>();
        }
    }
    
    void Start()
    {
        PlayerStatTable.SetColors(TitleColor, ItemColor);
    }
}
