/*
 * Lazily loaded ScriptableObject singleton, read from Resources at ResourcePath on first access to
 * Instance. It holds a list of reserved cells, the origin by default, and custom sector
 * definitions.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Manager/GalaxyCustomDataManager", fileName = "GalaxyCustomDataManager")]
public class GalaxyCustomDataManager : ScriptableObject
{
    private static GalaxyCustomDataManager _instance;
    public static GalaxyCustomDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                LoadInstance();
            }

            // A failed load leaves _instance null, so every later access retries Resources.Load,
            // logs a warning and returns null.
            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }

            return _instance;
        }
    }

    private static void LoadInstance()
    {
        _instance = Resources.Load<GalaxyCustomDataManager>(ResourcePath);
        if (_instance != null)
        {
            _instance.Initialize();
        }
    }

    /// <summary>
    /// A change here only takes effect before the first successful load.
    /// </summary>
    public static string ResourcePath = "GalaxyCustomDataManager";

    public List<Point2Int> ReservedCells = new List<Point2Int>() { Point2Int.Zero };
    public List<SectorDefinitionData> CustomSectorDefinitionDataList = new List<SectorDefinitionData>();

    private void Initialize()
    {
    }
}
