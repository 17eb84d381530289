/*
 * Project asset that holds the prefabs and loot table the shop spawns from, reached through a
 * lazily loaded static instance.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/GameplayShopDataManager", fileName = "GameplayShopDataManager")]
public class GameplayShopDataManager : ScriptableObject
{
    public static string ResourcePath = "GameplayShopDataManager";

    private static GameplayShopDataManager _instance;
    public static GameplayShopDataManager Instance
    {
        get
        {
            // The asset is loaded from a Resources folder on first access; if loading fails, every
            // later access tries again and logs a warning.
            if (_instance == null)
                LoadInstance();

            if (_instance == null)
                Debug.LogWarning("Instance is null");

            return _instance;
        }
    }

    private static void LoadInstance()
    {
        _instance = (GameplayShopDataManager)Resources.Load(ResourcePath);
    }

    [Header("Main Prefabs")]
    public GameObject GameplayShopItemPrefab;
    public GameObject GameplayShopBuffPrefab;
    [Header("UI Prefabs")]
    public GameObject HeaderPrefab;
    public GameObject CostInteractPrefab;
    [Header("Shop loot table")]
    public LootTable Table;
}
