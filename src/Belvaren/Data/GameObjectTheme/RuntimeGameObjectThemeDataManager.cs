/*
 * Maintains a play-mode registry of game object theme controls so that a change to theme data
 * reaches every registered control using that ID. Controls with UseAllGameObjects are filed by
 * GameObjectID alone; the rest are filed by ThemeID, then GameObjectID. GameObjectThemeControlBase
 * adds itself on enable and removes itself on disable when RegisterForRuntimeChange is set. While
 * playing, GameObjectThemeDataManager.UpdateGameObjectInSceneObjects calls UpdateGameObject, which
 * pushes the new object to both matching sets. Instance finds or creates the single component,
 * while RawInstance only reports it.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Belvaren.Data.GameObjectTheme
{
    /// <summary>
    /// This is for registering dynamic objects such as spawned text on ID, and updating any existing objects on change of data
    /// for dynamic data change such as color blind mode. 
    /// </summary>
    public class RuntimeGameObjectThemeDataManager : MonoBehaviour
    {
        
        /// <summary>
        /// Unity's null check treats a destroyed component as null, so Instance replaces it on the
        /// next access.
        /// </summary>
        private static RuntimeGameObjectThemeDataManager _instance; 
        //mapping GameObjectThemeControlBase.GameObjectID -> Objs
        public Dictionary<string, HashSet<GameObjectThemeControlBase>> RegisteredGameObjectID = new Dictionary<string, HashSet<GameObjectThemeControlBase>>();
        // mapping ThemeID -> GameObjectThemeControlBase.GameObjectID -> Objs
        public Dictionary<string, Dictionary<string, HashSet<GameObjectThemeControlBase>>> RegisteredThemeID = new Dictionary<string, Dictionary<string, HashSet<GameObjectThemeControlBase>>>();

        
        /// <summary>
        /// This can be null; OnDisable uses it to avoid creating a manager just to unregister.
        /// </summary>
        public static RuntimeGameObjectThemeDataManager RawInstance
        {
            get
            {
                return _instance;
            }
        }
        public static RuntimeGameObjectThemeDataManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    // An active component already in the scene is reused before a new GameObject
                    // is made.
                    _instance = FindObjectOfType<RuntimeGameObjectThemeDataManager>();
                    if (_instance == null)
                    {
                        _instance = new GameObject("RuntimeGameObjectThemeDataManager").AddComponent<RuntimeGameObjectThemeDataManager>();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Add a game object theme control to the dictionaries, called by the GameObjectThemeControlBase mono script
        /// </summary>
        /// <param name="control"></param>
        public void AddGameObjectThemeControl(GameObjectThemeControlBase control)
        {
            // Removal picks its set from the control's fields at that time, so UseAllGameObjects,
            // ThemeID and GameObjectID must be unchanged between add and remove for the control to
            // be found.
            if (control.UseAllGameObjects)
            {
                if (!RegisteredGameObjectID.ContainsKey(control.GameObjectID))
                {
                    RegisteredGameObjectID.Add(control.GameObjectID, new HashSet<GameObjectThemeControlBase>());
                }

                // Adding the same control twice keeps one entry.
                RegisteredGameObjectID[control.GameObjectID].Add(control);
            }
            else
            {
                if (!RegisteredThemeID.ContainsKey(control.ThemeID))
                {
                    RegisteredThemeID.Add(control.ThemeID, new Dictionary<string, HashSet<GameObjectThemeControlBase>>());
                }

                Dictionary<string, HashSet<GameObjectThemeControlBase>> newDict = RegisteredThemeID[control.ThemeID];
                if (!newDict.ContainsKey(control.GameObjectID))
                {
                    newDict.Add(control.GameObjectID, new HashSet<GameObjectThemeControlBase>());
                }

                newDict[control.GameObjectID].Add(control);
            }
        }
        /// <summary>
        /// Remote a Game Object theme control from dictionaries, called by the GameObjectThemeControlBase mono script
        /// </summary>
        /// <param name="control"></param>
        public void RemoveGameObjectThemeControl(GameObjectThemeControlBase control)
        {
            if (control.UseAllGameObjects)
            {
                if (RegisteredGameObjectID.ContainsKey(control.GameObjectID))
                {
                    RegisteredGameObjectID[control.GameObjectID].Remove(control);
                }
            }
            else
            {
                // Both levels are checked, so an unknown theme or ID does nothing; emptied sets
                // stay in the maps.
                if (RegisteredThemeID.ContainsKey(control.ThemeID) && RegisteredThemeID[control.ThemeID].ContainsKey(control.GameObjectID))
                {
                    RegisteredThemeID[control.ThemeID][control.GameObjectID].Remove(control);
                }
            }
        }

        public void UpdateGameObject(string themeID, string fontID, GameObject newGameObject)
        {
            // Both sets are updated when both match. For example, a change to theme "Dark", ID
            // "Tree" reaches all UseAllGameObjects controls with GameObjectID "Tree", then the
            // "Dark"/"Tree" controls.
            if (RegisteredGameObjectID.ContainsKey(fontID))
            {
                HashSet<GameObjectThemeControlBase> updateThese = RegisteredGameObjectID[fontID];
                // ApplyExplicitGameObject must not enable or disable registered controls of the
                // same set, since that would modify the HashSet during enumeration and throw.
                foreach (GameObjectThemeControlBase gameObjectThemeControlBase in updateThese)
                {
                    gameObjectThemeControlBase.ApplyExplicitGameObject(newGameObject);
                }
            }

            if (RegisteredThemeID.ContainsKey(themeID) && RegisteredThemeID[themeID].ContainsKey(fontID))
            {
                HashSet<GameObjectThemeControlBase> updateThese = RegisteredThemeID[themeID][fontID];
                foreach (GameObjectThemeControlBase gameObjectThemeControlBase in updateThese)
                {
                    gameObjectThemeControlBase.ApplyExplicitGameObject(newGameObject);
                }
            }
        }
    }
}
