/*
 * A Resources-loaded asset that holds a list of scene names, filled in by hand in the editor and
 * reached through the lazily loaded Instance.
 */
using UnityEngine;

namespace Belvaren.Data {
    [CreateAssetMenu(menuName = "Data/SceneNamesList", fileName = "SceneNamesList")]
    public class SceneNamesList : ScriptableObject {
        public static string ResourcePath = "SceneNamesList";

        private static SceneNamesList _instance;

        public string[] ScenesNames;

        /// <summary>
        /// Returns null after logging a warning when no asset exists at ResourcePath.
        /// </summary>
        public static SceneNamesList Instance {
            get {
                if (_instance == null) {
                    LoadInstance();
                }

                if (_instance == null) {
                    Debug.LogWarning("Instance is null");
                }

                return _instance;
            }
        }

        private static void LoadInstance() {
            _instance = (SceneNamesList) Resources.Load(ResourcePath);
        }

        public string[] GetSceneNames() {
            // Returns the stored array itself, so changes made by a caller also change the asset's
            // data.
            return ScenesNames;
        }
    }
}
