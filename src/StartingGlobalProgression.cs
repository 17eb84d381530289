/*
 * A Resources-loaded asset holding the default progression data, which GlobalProgressionManager
 * clones when there is no save and when progression is reset.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/StartingGlobalProgression", fileName = "StartingGlobalProgression")]
public class StartingGlobalProgression : ScriptableObject
{
    public static string ResourcePath = "StartingGlobalProgression";

    private static StartingGlobalProgression _instance;
    public static StartingGlobalProgression Instance {
        get {
            if (_instance == null)
                LoadInstance();
            if (_instance == null)
                Debug.LogWarning("Instance is null");
            return _instance;
        }
    }

    private static void LoadInstance() {
        _instance = (StartingGlobalProgression)Resources.Load(ResourcePath);
    }

    public string GameVersion = "Alpha Build 23.2.18. v1 g3";
    /// <summary>
    /// Edited in the inspector; it is cloned before use, so runtime changes never reach the asset.
    /// </summary>
    public GlobalProgressionManager.GlobalProgressionData Data;
}
