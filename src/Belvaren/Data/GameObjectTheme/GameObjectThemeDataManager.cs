using System.Collections.Generic;
using Belvaren.Data.FontTheme;
using UnityEngine;
namespace Belvaren.Data.GameObjectTheme
{
    /// <summary>
    /// Handles the data management just in the editor and putting in the ID's list
    ///
    /// Cross reference the ID's from the list with the code
    ///
    /// Recompiling fonts manager on a level
    /// </summary>
    [CreateAssetMenu(menuName = "Manager/GameObjectThemeDataManager", fileName = "GameObjectThemeDataManager")]
    public class GameObjectThemeDataManager : ScriptableObject , ICompositeDataManager<GameObject>
    {
        /// <summary>
        /// Exactly one asset must sit at this Resources path for Instance to find it.
        /// </summary>
        public static string ResourcePath = "GameObjectThemeDataManager";
        private static GameObjectThemeDataManager _instance;
        
        /// <summary>
        /// This gets a singleton, its not a singleton initially when the data is created in the editor.
        /// You cant really have a singleton for a scriptableobject.
        /// This is a temporary fix to mimic what a manager here would behave like with the ResourcePath
        ///
        /// THERE CAN ONLY EVER BE ONE IN THE AssetDatabase within the Resources folder, equal to the ResourcePath, if there are duplicates it wont work
        /// Editor data will play runtime fine, but if you are rebuilding data, make a backup first of the ThemeDatas list.
        /// </summary>
        public static GameObjectThemeDataManager Instance
        {
            get
            {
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
            // A wrong asset type at the path makes the cast throw; a missing asset gives null.
            _instance = (GameObjectThemeDataManager)Resources.Load(ResourcePath);
        }
        
        /// <summary>
        /// This is a list of different game object hooks that will apply color data for specific themes/brands. 
        /// </summary>
        public List<GameObjectThemeData> GameObjectThemeDataList = new List<GameObjectThemeData>();
        
        /// <summary>
        /// Null when the group is unknown; an unknown object ID gives that theme's default.
        /// </summary>
        public GameObject GetByID(string groupId, string objectId)
        {
            GameObjectThemeData themeData = GetThemeByID(groupId);
            return themeData == null ? null : themeData.GetGameObjectByID(objectId);
        }

        public UnityEngine.Object GetObjectByID(string groupId, string objectId)
        {
            return GetByID(groupId, objectId);
        }

        /// <summary>
        /// Themes are searched in list order without warnings. A theme whose ID is missing but
        /// which has a DefaultGameObject returns that default and stops the search, so a later
        /// theme holding the ID is never reached.
        /// </summary>
        public GameObject GetByID(string id)
        {
            GameObject retGO = null;
            for (int i = 0; i < GameObjectThemeDataList.Count; i++)
            {
                retGO = GameObjectThemeDataList[i].GetGameObjectByID(id, false);
                if (retGO != null)
                {
                    return retGO;
                }
            }
            return retGO;
        }

        public UnityEngine.Object GetObjectByID(string id)
        {
            return GetByID(id);
        }

        #region Interface


        public List<string> GetGroupIDs()
        {
            List<string> listOfIDs = new List<string>();
            for (int j = 0; j < GameObjectThemeDataList.Count; j++)
            {
                listOfIDs.Add(GameObjectThemeDataList[j].ThemeID);
            }
            return listOfIDs;
        }

        /// <summary>
        /// IDs from all themes are concatenated, duplicates kept.
        /// </summary>
        public List<string> GetIDs()
        {
            List<string> listOfIDs = new List<string>();
            for (int j = 0; j < GameObjectThemeDataList.Count; j++)
            {
                listOfIDs.AddRange(GameObjectThemeDataList[j].GetGameObjectIDs());
            }
            return listOfIDs;
        }
        
        public List<string> GetIDs(string groupId)
        {
            GameObjectThemeData themeData = GetThemeByID(groupId);
            return themeData == null ? new List<string>() : themeData.GetGameObjectIDs();
        }

        #endregion
        
        /// <summary>
        /// Logs and returns null when no theme matches; callers check for null.
        /// </summary>
        public GameObjectThemeData GetThemeByID(string themeID)
        {
            for (int i = 0; i < GameObjectThemeDataList.Count; i++)
            {
                if (GameObjectThemeDataList[i].ThemeID.Equals(themeID))
                {
                    return GameObjectThemeDataList[i];
                }
            }
            Debug.LogWarning($"ThemeData with id \"{themeID}\" not found, returning null.");
            return null;
        }
        
        /// <summary>
        /// Gets all the game object ids from a theme ID
        /// </summary>
        /// <param name="theme"></param>
        /// <returns></returns>
        public List<string> GetAllGameObjectIDsFromTheme(string theme)
        {
            for (int i = 0; i < GameObjectThemeDataList.Count; i++)
            {
                if (GameObjectThemeDataList[i].ThemeID.Equals(theme))
                {
                    return GameObjectThemeDataList[i].GetGameObjectIDs();
                }
            }
            return new List<string>();
        }
        
        /// <summary>
        /// Gets all the game object ids in the manager
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllGameObjectIDs()
        {
            List<string> returnList = new List<string>();
            for (int i = 0; i < GameObjectThemeDataList.Count; i++)
            {
                returnList.AddRange(GameObjectThemeDataList[i].GetGameObjectIDs());
            }
            return returnList;
        }

        /// <summary>
        /// Reports IDs shared across themes, which GetGameObjectByID would resolve to the first
        /// theme only. For example, "Coin" in themes A and B counts as one duplicate.
        /// </summary>
        public void CheckForDuplicatesAll()
        {
            Dictionary<string, string> dupeCheckDict = new Dictionary<string, string>();
            Debug.Log($"Started checking duplicate IDs...");
            int foundDupes = 0;
            for (int i = 0; i < GameObjectThemeDataList.Count; i++)
            {
                string theme = GameObjectThemeDataList[i].ThemeID;
                List<string> gameObjectIDs = GameObjectThemeDataList[i].GetGameObjectIDs();
                for (int j = 0; j < gameObjectIDs.Count; j++)
                {
                    string gameObjectID = gameObjectIDs[j];
                    if (dupeCheckDict.ContainsKey(gameObjectID))
                    {
                        Debug.LogWarning($"Duplicate ID [{gameObjectID}] found first in ThemeID [{dupeCheckDict[gameObjectID]}] and in ThemeID [{theme}]");
                        foundDupes++;
                    }
                    else
                    {
                        dupeCheckDict.Add(gameObjectID, theme);
                    }
                }
            }
            Debug.Log($"Finished checking duplicate IDs - {foundDupes} duplicates found.");
        }
        
        /// <summary>
        /// Returns the gameObject by the id, goes thorugh all the themes and checks for ids, first match.
        /// </summary>
        /// <param name="gameObjectPrefabID"></param>
        /// <returns></returns>
        public GameObject GetGameObjectByID(string gameObjectPrefabID)
        {
            // HasID is checked first so a theme's DefaultGameObject does not stop the search,
            // unlike GetByID(string).
            for(int i = 0; i < GameObjectThemeDataList.Count; i++ )
            {
                if (GameObjectThemeDataList[i].HasID(gameObjectPrefabID))
                {
                    return GameObjectThemeDataList[i].GetGameObjectByID(gameObjectPrefabID);
                }
            }
            Debug.LogWarning($"GameObject with the id \"{gameObjectPrefabID}\" not found, returning default manager gameObjectPrefab  - null");
            // Unlike the font manager, there is no manager-wide default here, so a miss returns
            // null.
            return null;
        }
        
        /// <summary>
        /// Get a specific gameObject from the list in a specific font theme
        /// </summary>
        /// <param name="themeID"></param>
        /// <param name="gameObjectPrefabID"></param>
        /// <returns></returns>
        public GameObject GetGameObjectByThemeAndGameObjectID(string themeID, string gameObjectPrefabID)
        {
            for(int i = 0; i < GameObjectThemeDataList.Count; i++ )
            {
                if (GameObjectThemeDataList[i].ThemeID.Equals(themeID))
                {
                    // Once the theme matches, a missing ID falls back to that theme's
                    // DefaultGameObject.
                    return GameObjectThemeDataList[i].GetGameObjectByID(gameObjectPrefabID);
                }
            }
            Debug.LogWarning($"Theme with the id \"{themeID}\" not found, returning default manager gameObjectPrefab  - null");
            return null;
        }

        /// <summary>
        /// Changes a gameObject in the gameObject data list, used to make data changes in the editor or from code through the DataModifier.
        /// </summary>
        /// <param name="themeID"></param>
        /// <param name="gameObjectPrefabID"></param>
        /// <param name="newGameObject"></param>
        public void ChangeGameObjectInData(string themeID, string gameObjectPrefabID, GameObject newGameObject)
        {
            // There is no break, so every theme with this ThemeID is changed.
            for(int i = 0; i < GameObjectThemeDataList.Count; i++ )
            {
                if (GameObjectThemeDataList[i].ThemeID.Equals(themeID))
                {
                    GameObjectThemeDataList[i].ChangeGameObject(gameObjectPrefabID, newGameObject);
                }
            }
        }

        /// <summary>
        /// Called when font is changed in the data, will apply those changes to the scene objects.
        /// </summary>
        /// <param name="themeID"></param>
        /// <param name="gameObjectPrefabID"></param>
        /// <param name="newGameObject"></param>
        public void UpdateGameObjectInSceneObjects(string themeID, string gameObjectPrefabID, GameObject newGameObject)
        {
            //in scene game object theme controls
            if (!Application.isPlaying)
            {
                GameObjectThemeControlBase[] foundObj = FindObjectsOfType<GameObjectThemeControlBase>();
                foreach (GameObjectThemeControlBase goControl in foundObj)
                {
                    // Controls set to use all objects match on object ID from any theme.
                    if (goControl.UseAllGameObjects || goControl.ThemeID.Equals(themeID))
                    {
                        if (goControl.GameObjectID.Equals(gameObjectPrefabID))
                        {
                            goControl.ApplyExplicitGameObject(newGameObject);
                        }
                    }
                }
            }
            else
            {
                RuntimeGameObjectThemeDataManager.Instance.UpdateGameObject(themeID, gameObjectPrefabID, newGameObject);
            }
        }

    }
}
