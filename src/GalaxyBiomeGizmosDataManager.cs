/*
 * Holds a default biome ID for gizmo drawing and serves it through a singleton asset that is
 * loaded from Resources at ResourcePath.
 */
using UnityEngine;

[CreateAssetMenu (menuName = "Data/GalaxyBiomeGizmosDataManager", fileName = "GalaxyBiomeGizmosDataManager")]
public class GalaxyBiomeGizmosDataManager : ScriptableObject
{
    public static string ResourcePath = "GalaxyBiomeGizmosDataManager";
    
    private static GalaxyBiomeGizmosDataManager _instance;

    public string DefaultGizmosBiomeID = "Purple";

    public static GalaxyBiomeGizmosDataManager Instance
    {
        get
        {
            // The asset is loaded only on an access that finds no cached instance; later accesses
            // reuse the static field.
            if (_instance == null)
            {
                LoadInstance();
            }

            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }
            return _instance;
        }
    }

    private static void LoadInstance()
    {
        _instance = Resources.Load(ResourcePath) as GalaxyBiomeGizmosDataManager;
        _instance.Initialize();
    }

    private void Initialize()
    {
        
    }

}
