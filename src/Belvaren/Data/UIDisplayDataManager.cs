/*
 * Holds the prefab references for world-space and player UI in one ScriptableObject asset. The
 * static Instance property loads that asset from Resources the first time it is read and caches
 * it, and callers then read the prefab fields from it.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Belvaren.Data
{
    [CreateAssetMenu(menuName = "Manager/UI/UIDisplayDataManager", fileName = "UIDisplayDataManager")]
    public class UIDisplayDataManager : ScriptableObject
    {
        /// <summary>
        /// Path handed to Resources.Load, so the asset must sit under a Resources folder with this
        /// name; the field is static and writable, so changing it only matters before the first
        /// load.
        /// </summary>
        public static string ResourcePath = "UIDisplayDataManager";

        private static UIDisplayDataManager _instance;

        public GameObject UIDisplayDestroyableEntityStatPrefab;

        public GameObject InteractionWorldCanvasPrefab;
        public GameObject UIDisplayInteractInfoPrefab;
        public GameObject PlayerLocationIndicatorPrefab;

        [Header("Player UI Canvas Prefabs")]
        public GameObject PlayerWidgetUIPrefab;
        public GameObject UIPlayer1Prefab;
        public GameObject UIPlayer2Prefab;
        public GameObject UIPlayer3Prefab;
        public GameObject UIPlayer4Prefab;

        [Header("Entity Shared Prefabs")]
        public GameObject EntityInHealingZonePrefab;

        #region Init

        public static UIDisplayDataManager Instance
        {
            get
            {
                // Lazy load: the asset is loaded on the first read and after any read that found
                // it null.
                if (_instance == null)
                {
                    LoadInstance();
                }

                // Still null when no asset is found at ResourcePath or the asset there is not a
                // UIDisplayDataManager, since the "as" cast yields null; callers get null after
                // the warning.
                if (_instance == null)
                {
                    UnityEngine.Debug.LogWarning("Instance is null");
                }
                return _instance;
            }
        }

        #endregion

        #region Loading

        private static void LoadInstance()
        {
            _instance = Resources.Load(ResourcePath) as UIDisplayDataManager;
        }

        #endregion
    }
}
