/*
 * Spawns the theme-selected prefab through the shared pool. GetDataGameObject resolves
 * GameObjectID either across all themes or within ThemeID. Spawn places the result at
 * SpawnPositionTransform, or at this object's own position when that is unset, with identity
 * rotation.
 */
using Belvaren.Data.GameObjectTheme;
using UnityEngine;
using System;

namespace Belvaren.Data.GameObjectTheme
{
    public class GameObjectThemeSpawner : MonoBehaviour
    {
        #region Data Vars
        [Header("Data")]
        public bool UseAllGameObjects = true;
        public string ThemeID = "ThemeID";
        public string GameObjectID = "TestID";

        public Transform SpawnPositionTransform;
        
        private Transform _myTransform;
        #endregion
        
        #region Unity Functions
        private void Awake()
        {
            // This is cached in Awake, so Spawn must not run before Awake when no
            // SpawnPositionTransform is set.
            _myTransform = transform;
        }

        #endregion
      
        
        public GameObject GetDataGameObject()
        {
            if (UseAllGameObjects)
            {
                return GameObjectThemeDataManager.Instance.GetGameObjectByID(GameObjectID);
            }
            else
            {
                return GameObjectThemeDataManager.Instance.GetGameObjectByThemeAndGameObjectID(ThemeID, GameObjectID);
            }
        }

        public void Spawn()
        {
            GameObject go = GetDataGameObject();
            // A missing ID yields null from the manager, and then nothing is spawned.
            if (go != null)
            {
                Utilities.Pool.Instance.Spawn(go.transform, SpawnPositionTransform ? SpawnPositionTransform.position : _myTransform.position, Quaternion.identity);
            }
        }
        public void Spawn(Action<Transform> onSpawnAction)
        {
            GameObject go = GetDataGameObject();
            if (go != null)
            {
                var tran = Utilities.Pool.Instance.Spawn(go.transform, SpawnPositionTransform ? SpawnPositionTransform.position : _myTransform.position, Quaternion.identity);
                // The callback receives the pooled instance's transform and is skipped when it is
                // null.
                if (onSpawnAction != null)
                {
                    onSpawnAction.Invoke(tran);
                }
            }
        }

    }
}
