/*
 * Base component for scene objects whose game object comes from theme data. On enable it can fetch
 * the object by ID and hand it to the subclass's ApplyExplicitGameObject, and it can register with
 * RuntimeGameObjectThemeDataManager so that later data changes reach it. Lookup goes through
 * GameObjectThemeDataManager, either by ID across all themes or within ThemeID.
 */
using UnityEngine;
namespace Belvaren.Data.GameObjectTheme
{
    public abstract class GameObjectThemeControlBase : MonoBehaviour
    {
        public bool RegisterForRuntimeChange;
        
        #region Data Vars
        [Header("Data")]
        public bool UseAllGameObjects = true;
        public string ThemeID = "ThemeID";
        public string GameObjectID = "TestID";
        #endregion

        #region Runtime Vars
        [Header("Runtime")]
        public bool ApplyGameObjectOnEnable = true;
  
        #endregion

        #region Unity Functions
        public virtual void OnEnable()
        {
            if (ApplyGameObjectOnEnable)
            {
                ApplyDataGameObject();
            }
            if (RegisterForRuntimeChange)
            {
                RuntimeGameObjectThemeDataManager.Instance.AddGameObjectThemeControl(this);
            }
        }
        public virtual void OnDisable()
        { 
            // RawInstance is checked so that disabling does not create a new runtime manager
            // through Instance when none exists.
            if(RegisterForRuntimeChange && RuntimeGameObjectThemeDataManager.RawInstance != null)
            { 
                RuntimeGameObjectThemeDataManager.Instance.RemoveGameObjectThemeControl(this);
            }            
        }
        #endregion
        public virtual GameObject GetDataGameObject()
        {
            // Across all themes, the first theme holding the ID wins, and a miss returns null.
            if (UseAllGameObjects)
            {
                return GameObjectThemeDataManager.Instance.GetGameObjectByID(GameObjectID);
            }
            else
            {
                return GameObjectThemeDataManager.Instance.GetGameObjectByThemeAndGameObjectID(ThemeID, GameObjectID);
            }
        }

        public virtual void ApplyDataGameObject()
        {
            ApplyExplicitGameObject(GetDataGameObject());
        }
        public abstract void ApplyExplicitGameObject(GameObject font);
    }
}
