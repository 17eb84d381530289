/*
 * Project asset that names the save keys and records which type is stored under each, reached
 * through a static instance loaded lazily from Resources. It also exposes a serialization version
 * number that is set in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SaveLoadDataManager", menuName = "Manager/SaveLoadDataManager")]
public class SaveLoadDataManager : ScriptableObject
{
    #region StaticPartForAccess

    private const string RESOURCES_NAME = "SaveLoadDataManager";

    private static SaveLoadDataManager _instance;
    public static SaveLoadDataManager Instance
    {
        get
        {
            // Loaded on first access; if the asset is missing, the getter returns null without a
            // warning and tries again next time.
            if (_instance == null)
                _instance = Resources.Load<SaveLoadDataManager>(RESOURCES_NAME);

            return _instance;
        }
    }
    #endregion


    /// <summary>
    /// Each constant's string value, not its name, is the key; MAIN_PROFILE_KEY and SESSION_ID_KEY
    /// have values that differ from their names.
    /// </summary>
    public const string GLOBAL_SERIALIZATION_VERSION_NUMBER = "GLOBAL_SERIALIZATION_VERSION_NUMBER";
    /// <summary>
    /// Serialized so it is edited on the asset; the property exposes it read-only.
    /// </summary>
    [SerializeField] private int _globalSerializationVersion;
    public int GlobalSerializationVersion { get { return _globalSerializationVersion; } }

    public const string PROGRESSION_MANAGER_KEY = "PROGRESSION_MANAGER_KEY";
    public const string SESSION_ID_KEY = "NEXT_SESSION_ID";
    public const string GAMEPAD_BINDING_MAP_KEY = "GAMEPAD_BINDING_MAP_KEY";
    public const string KEYBOARD_BINDING_MAP_KEY = "KEYBOARD_BINDING_MAP_KEY";
    public const string ARMORY_SETUP_SEED_KEY = "ARMORY_SETUP_SEED_KEY";

    public const string PLAYER_GAMEPLAY_SETTINGS_KEY = "PLAYER_GAMEPLAY_SETTINGS_KEY";
    public const string RUNTIME_GLOBAL_GAMEPLAY_SETTINGS_KEY = "RUNTIME_GLOBAL_GAMEPLAY_SETTINGS_KEY";
    public const string RUNTIME_GLOBAL_GRAPHICS_SETTINGS_KEY = "RUNTIME_GLOBAL_GRAPHICS_SETTINGS_KEY";

    public const string SHARED_CREDITS_KEY = "SHARED_CREDITS_KEY";
    public const string MAIN_PROFILE_KEY = "MAIN_STATISTICS_PROFILE_KEY";

    public const string AUDIO_KEY = "AUDIO_KEY";

    public const string SHARED_KILL_MANAGER_KEY = "SHARED_KILL_MANAGER_KEY";
    public const string SHARED_PROGRESS_MANAGER_KEY = "SHARED_PROGRESS_MANAGER_KEY";


    /// <summary>
    /// Maps all 14 key constants to the type stored under them. NonSerialized keeps Unity from
    /// writing the map into the asset, so it always comes from this initializer; readonly fixes the
    /// reference, but entries can still change. A duplicate key here would make Dictionary.Add
    /// throw when the instance is created.
    /// </summary>
    [NonSerialized] public readonly Dictionary<string, Type> KeyTypeMap = new Dictionary<string, Type>
    {
        { GLOBAL_SERIALIZATION_VERSION_NUMBER, typeof(int) },
        { PROGRESSION_MANAGER_KEY, typeof(GlobalProgressionManager.GlobalProgressionData) },
        { SESSION_ID_KEY, typeof(int) },
        { GAMEPAD_BINDING_MAP_KEY, typeof(DictionaryExtension.SerializableKeyValuePair<int, GamepadInputActionMapping>[]) },
        { KEYBOARD_BINDING_MAP_KEY, typeof(DictionaryExtension.SerializableKeyValuePair<int, KeyboardInputActionMapping>[]) },
        { ARMORY_SETUP_SEED_KEY, typeof(int) },
        { PLAYER_GAMEPLAY_SETTINGS_KEY, typeof(DictionaryExtension.SerializableKeyValuePair<int, PlayerData.PlayerGameplaySettings>[]) },
        { RUNTIME_GLOBAL_GAMEPLAY_SETTINGS_KEY,typeof(RuntimeGameplaySettings) },
        { RUNTIME_GLOBAL_GRAPHICS_SETTINGS_KEY,typeof(RuntimeGraphicsSettings) },
        { SHARED_CREDITS_KEY, typeof(int) },
        { MAIN_PROFILE_KEY, typeof(StatisticsTrackingManager.ProfileStatistics.ProfileSave) },
        
        { AUDIO_KEY,typeof(DictionaryExtension.SerializableKeyValuePair<string, float>[]) },
        
        { SHARED_KILL_MANAGER_KEY, typeof(int) },
        { SHARED_PROGRESS_MANAGER_KEY, typeof(int) }
    };
}
