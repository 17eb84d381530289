/*
 * Chooses which movie player prefab to use on the running platform, from a list held in a single
 * asset loaded from Resources. Instance loads the asset on first access and logs an error if it is
 * missing. GetMoviePlayerPrefabForCurrentPlatform returns the first list entry that matches.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Cinematic/MoviePlayerDataManager", fileName = "MoviePlayerDataManager")]
public class MoviePlayerDataManager : ScriptableObject
{
    public static string ResourcePath = "MoviePlayerDataManager";
    private static MoviePlayerDataManager _instance;

    public static MoviePlayerDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                LoadInstance();
                
                if (_instance == null)
                {
                    Debug.LogError("MoviePlayerDataManager instance is null!");   
                }
            }
            return _instance;
        }
    }
    
    private static void LoadInstance()
    {
        // The `as` cast yields null if the resource is missing or has another type, which Instance
        // then reports.
        _instance = Resources.Load(ResourcePath) as MoviePlayerDataManager;
    }
    
    
    [System.Serializable]
    public class MoviePlayerPerPlatform
    {
        public AbstractMoviePlayer AbstractMoviePlayerPrefab;
        public bool AllowInEditor = true;
        public List<RuntimePlatform> Platforms = new List<RuntimePlatform>();
    }

    public List<MoviePlayerPerPlatform> MoviePlayerPerPlatformList = new List<MoviePlayerPerPlatform>();


    public AbstractMoviePlayer GetMoviePlayerPrefabForCurrentPlatform()
    {
        var platform = Application.platform;
        var isEditor = Application.isEditor;
        
        for (int i = 0; i < MoviePlayerPerPlatformList.Count; i++)
        {
            var perPlatform = MoviePlayerPerPlatformList[i];

            // The first match in list order wins. In the editor, any entry with AllowInEditor
            // matches whatever its platform list holds. For example, an editor-allowed entry
            // placed first is chosen even on an editor for another platform.
            if ((isEditor && perPlatform.AllowInEditor) || perPlatform.Platforms.Contains(platform))
            {
                return perPlatform.AbstractMoviePlayerPrefab;
            }
        }
        
        Debug.LogError("HARMLESS FALLBACK: No movie player found for the current platform " + $"\"{platform}\"" + " returning null");

        // Callers receive null when no entry matches and must handle it.
        return null;
    }
}
