using System;
using System.Collections.Generic;
using UnityEngine;
namespace Belvaren.Data.GameObjectTheme
{
    /// <summary>
    /// For a specific theme/brand, such as colorblind
    ///
    /// Contains a list of color IDs and game objects that will replace usages in existing gameobjects in the scene or
    /// over the runtime of a game.
    ///
    /// </summary>
    [Serializable]
    public class GameObjectIDPair
    {
        /// <summary>
        /// Must be unique within a theme, because the lookup dictionary is keyed by it.
        /// </summary>
        public string ID;
        public GameObject GameObject;

        public GameObjectIDPair()
        {
            ID = string.Empty;
        }
    }
    
    [CreateAssetMenu(menuName = "Data/Themes/GameObjectThemeData", fileName = "GameObjectThemeData")]
    public class GameObjectThemeData : ScriptableObject
    {
        // Theme ID, ex: colorblind
        public string ThemeID = "DefaultThemeID";
        // actual game object data
        public GameObject DefaultGameObject;
        public List<GameObjectIDPair> GameObjectIDPairList = new List<GameObjectIDPair>();
        // cache of the dictinary
        private Dictionary<string, GameObjectIDPair> _colorIDPairDictionary;

        /// <summary>
        /// Rebuilt only when missing or when the count differs from the list length; in-place ID
        /// edits with an equal count keep stale keys.
        /// </summary>
        private void CheckRebuildDictionary()
        {
            if (_colorIDPairDictionary == null || _colorIDPairDictionary.Keys.Count != GameObjectIDPairList.Count)
            {
                if (_colorIDPairDictionary == null)
                {
                    _colorIDPairDictionary = new Dictionary<string, GameObjectIDPair>();
                }
                else
                {
                    _colorIDPairDictionary.Clear();
                }
                
                for(int i = 0; i < GameObjectIDPairList.Count; ++i)
                {
                    // Duplicate IDs in the list make Add throw here.
                    _colorIDPairDictionary.Add(GameObjectIDPairList[i].ID, GameObjectIDPairList[i]);
                }
            }
        }
        /// <summary>
        /// See if this data has a game object for the specified id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool HasID(string id)
        {
            CheckRebuildDictionary();
            return _colorIDPairDictionary.ContainsKey(id);
        }
        
        /// <summary>
        /// Missing IDs give DefaultGameObject, which may be null; logWarning lets a search across
        /// themes stay quiet.
        /// </summary>
        public GameObject GetGameObjectByID(string id, bool logWarning = true)
        {
            CheckRebuildDictionary();
            if (!_colorIDPairDictionary.ContainsKey(id))
            {
                if (logWarning)
                {
                    Debug.LogWarning($"GameObject with the id \"{id}\" not found, returning default {(DefaultGameObject != null ? DefaultGameObject.name : "null")}");
                }
                return DefaultGameObject;
            }

            return _colorIDPairDictionary[id].GameObject;
        }
        
        /// <summary>
        /// Returns a list of all the object ids
        /// </summary>
        /// <returns></returns>
        public List<string> GetGameObjectIDs()
        {
            List<string> list = new List<string>();
            for(int i = 0; i < GameObjectIDPairList.Count; ++i)
            {
                list.Add(GameObjectIDPairList[i].ID);
            }

            return list;
        }
        
        /// <summary>
        /// Given a game object compare it with the list of gameobjects in this data and see if it contains the specified gameobject
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public bool HasGameObjectListCompare(GameObject o)
        {
            // Compares by Unity object equality, so a destroyed object equals null.
            for(int i = 0; i < GameObjectIDPairList.Count; ++i)
            {
                if (GameObjectIDPairList[i].GameObject == o)
                {
                    return true;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Add a game object and its ID to this data
        /// </summary>
        /// <param name="id"></param>
        /// <param name="newValue"></param>
        /// <returns></returns>
        public bool AddGameObject(string id, GameObject newValue)
        {
            // HasID builds the cache first, so the dictionary below is never null; adding to both
            // keeps their counts equal and avoids a rebuild.
            if (!HasID(id))
            {
                GameObjectIDPair obj = new GameObjectIDPair()
                {
                    ID = id, 
                    GameObject = newValue
                };
                _colorIDPairDictionary.Add(id, obj);
                GameObjectIDPairList.Add(obj);
                return true;
            }

            return false;
        }
        
        
        /// <summary>
        /// Change a GameObject at a specified ID to the new GameObject. 
        /// </summary>
        /// <param name="id"></param>
        /// <param name="newValue"></param>
        public void ChangeGameObject(string id, GameObject newValue)
        {
            // Unknown IDs are ignored silently; the shared pair object updates the list entry too.
            if (HasID(id))
            {
                _colorIDPairDictionary[id].GameObject = newValue;
                UpdateGameObject(id, newValue);
            }
        }
        
        /// <summary>
        /// Called when a new game object is set into the data
        /// </summary>
        /// <param name="colorID"></param>
        /// <param name="newValue"></param>
        public void UpdateGameObject(string colorID, GameObject newValue)
        {
            GameObjectThemeDataManager.Instance.UpdateGameObjectInSceneObjects(ThemeID, colorID, newValue);
        }
        
       
        /// <summary>
        /// Clears the list/dictionary
        /// </summary>
        public void Clear()
        {
            GameObjectIDPairList.Clear();
            // Null-conditional because the cache may never have been built.
            _colorIDPairDictionary?.Clear();
        }
    }
}
