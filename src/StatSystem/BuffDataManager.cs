using System.Collections.Generic;
using UnityEngine;
using Belvaren;
using Belvaren.Systems.TriggerEffect;
using StatSystem;
#if UNITY_EDITOR
using UnityEditor;
using Newtonsoft.Json;
#endif




namespace StatSystem
{
    [CreateAssetMenu(menuName = "Manager/BuffDataManager", fileName = "BuffDataManager")]
    public class BuffDataManager : ScriptableObject, IDataManager<BuffData>
    {
        public static string ResourcePath = "BuffDataManager";
        private static BuffDataManager _instance;

        public static BuffDataManager Instance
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
            _instance = Resources.Load(ResourcePath) as BuffDataManager;
        }
        
        public Transform BuffPickupEmptyPrefab;
        public Transform BuffPickupEmptySmallPrefab;
        public Transform BuffPickupEmptyInteractablePrefab;
        
        
        public List<BuffData> BuffDataList = new List<BuffData>();
        public List<BuffPickupData> BuffPickupDataList = new List<BuffPickupData>();

        
        public List<string> GetIDs()
        {
            var result = GetAllBuffDataIDs();
            result.AddRange(GetAllBuffPickupDataIDs());

            return result;
        }
        
        public bool HasBuffPickupID(string id)
        {
            for (int i = 0; i < BuffPickupDataList.Count; i++)
            {
                if (BuffPickupDataList[i].ID == id)
                {
                    return true;
                }
            }
            return false;
        }
        
        public BuffData GetByID(string id)
        {
            for (int i = 0; i < BuffDataList.Count; i++)
            {
                if (BuffDataList[i].ID == id)
                {
                    return BuffDataList[i];
                }
            }
            for (int i = 0; i < BuffPickupDataList.Count; i++)
            {
                if (BuffPickupDataList[i].ID == id)
                {
                    return BuffPickupDataList[i];
                }
            }
            return null;
        }

        public Object GetObjectByID(string id)
        {
            return GetByID(id);
        }
 
        public BuffData GetBuffDataByID(string id)
        {
            for (int i = 0; i < BuffDataList.Count; i++)
            {
                if (BuffDataList[i].ID == id)
                {
                    return BuffDataList[i];
                }
            }
            return null;
        }
        public BuffPickupData GetBuffPickupDataByID(string id)
        {
            for (int i = 0; i < BuffPickupDataList.Count; i++)
            {
                if (BuffPickupDataList[i].ID == id)
                {
                    return BuffPickupDataList[i];
                }
            }
            return null;
        }

 
        
        public List<string> GetAllBuffDataIDs()
        {
            List<string> result = new List<string>();
            for (int i = 0; i < BuffDataList.Count; i++)
            {
                result.Add(BuffDataList[i].ID);
            }
            return result;
        }
        public List<string> GetAllBuffPickupDataIDs()
        {
            List<string> result = new List<string>();
            for (int i = 0; i < BuffPickupDataList.Count; i++)
            {
                result.Add(BuffPickupDataList[i].ID);
            }
            return result;
        }

       

        public GameObject SpawnPickup(string buffId, Vector3 position, Transform parent = null)
        {
            return SpawnPickup(GetBuffPickupDataByID(buffId), position, parent);
        }
        public GameObject SpawnPickup(BuffPickupData buffPickupData, Vector3 position, Transform parent = null)
        {
            if (buffPickupData == null)
            {
                return null;
            }

            var prefab = buffPickupData.IsSmallPickup ? BuffPickupEmptySmallPrefab : BuffPickupEmptyPrefab;
            if (buffPickupData.IsInteractablePickup)
            {
                prefab = BuffPickupEmptyInteractablePrefab;
            }
            
            var spawn = Utilities.Pool.Instance.Spawn(prefab, position, Quaternion.identity, parent);

            PickupBuffSetup setup = spawn.GetComponentInChildren<PickupBuffSetup>(true);
            setup.BuffToApply = buffPickupData;
            setup.Initialize();

            return spawn.gameObject;
        }
    } 
}
