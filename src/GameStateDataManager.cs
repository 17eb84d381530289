/*
 * Resources-loaded asset that maps each game state's type to its prefab, from which GameLogic
 * instantiates states. Loading the instance builds the lookup at once, so GetStateOfType works
 * after the first Instance access.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Manager/GameStateDataManager", fileName = "GameStateDataManager")]
public class GameStateDataManager : ScriptableObject {

    public static string ResourcePath = "GameStateDataManager";

    #region Instance
    private static GameStateDataManager _instance;
    
	public static GameStateDataManager Instance {
        get {
            if(_instance==null) {
                LoadInstance();
            }
            if(_instance == null) {
                Debug.LogWarning("Instance is null");
            }
            return _instance;
        }
    }

    private static void LoadInstance() {
        _instance = (GameStateDataManager)Resources.Load(ResourcePath);
        _instance.BuildDictionary();
    }
    #endregion

    [Serializable]
    public struct GameStateData {
        public GameState StatePrefab;
        /// <summary>
        /// When true, GameLogic creates this state during its own setup instead of on first use.
        /// </summary>
        public bool DoPreload;
    }

    public List<GameStateData> StateData = new List<GameStateData>();

    Dictionary<Type, GameState> StatePrefabsDictionary;

    /// <summary>
    /// Keys are each prefab's runtime type, so two entries of the same type make Add throw. The
    /// lookup is rebuilt only when its count differs from StateData's count.
    /// </summary>
    public void BuildDictionary() {
        if(StatePrefabsDictionary == null || StatePrefabsDictionary.Count!=StateData.Count) {
            StatePrefabsDictionary = new Dictionary<Type, GameState>();
            for(int i = 0; i < StateData.Count; i++) {
                StatePrefabsDictionary.Add(StateData[i].StatePrefab.GetType(), StateData[i].StatePrefab);
            }
        }
    }

    public GameState GetStateOfType<T>() {
        return GetStateOfType(typeof(T));
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a type with no registered prefab.
    /// </summary>
    public GameState GetStateOfType(Type stateType) {
        return StatePrefabsDictionary[stateType];
    }

    [Header("Application Manager Properties")]
    public bool UseApplicationManager = true;

}
