/*
 * Singleton asset loaded from Resources that maps a joystick ID string to a GamepadBinding.
 * Entries are filtered by the running platform and then matched on ID text.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName="Manager/GamepadBindingTable", fileName="GamepadBindingTable")]
public class GamepadBindingTable : ScriptableObject {

    [Serializable]
    public struct RegexBindingPair {
        //Platform-specific binding tables
        public RuntimePlatform[] PlatformFilter;

        /// <summary>
        /// Despite the name, these are matched as case-insensitive substrings, not as regular
        /// expressions.
        /// </summary>
        public string[] Regexes;
        public GamepadBinding Binding;
    }

    private static GamepadBindingTable _instance;
    public static GamepadBindingTable Instance {
        get {
            // While no asset is loaded, each access tries the load again. Initialize runs only
            // after a load succeeds.
            if (_instance == null) {
                _instance = (GamepadBindingTable)Resources.Load(ResourcePath);
                if (_instance != null) {
                    _instance.Initialize();
                }
            }
            if (_instance == null) {
                Debug.LogWarning("Instance is null");
            }
            return _instance;
        }
    }

    #region Binding Initialization
    public List<RegexBindingPair> Bindings = new List<RegexBindingPair>();

    public static string ResourcePath  = "GamepadBindingTable";

    public void Initialize() {
        
    }
    #endregion

    /// <summary>
    /// Entries are tried in list order, and the first match returns. An entry whose PlatformFilter
    /// does not contain Application.platform is skipped, so an empty filter never matches. If
    /// nothing matches, the method returns null.
    /// </summary>
    public GamepadBinding GetBinding(string joystickId) {
        for (int i = 0; i < Bindings.Count; ++i) {
            var pass = false;
            for (int j = 0; j < Bindings[i].PlatformFilter.Length; ++j) {
                if (Application.platform == Bindings[i].PlatformFilter[j]) {
                    pass = true;
                    break;
                }
            }
            if (!pass) {
                continue;
            }
            for (int j = 0; j < Bindings[i].Regexes.Length; ++j) {
                // For an empty ID only empty patterns are tried. An empty pattern gives IndexOf 0
                // for any ID, so it also matches every non-empty ID that reaches it.
                if (string.Empty.Equals(joystickId) && !Bindings[i].Regexes[j].Equals(string.Empty)) { continue; } //No Joystick
                if (joystickId.IndexOf(Bindings[i].Regexes[j], StringComparison.OrdinalIgnoreCase) != -1) {
                    Debug.Log("Recognized " + joystickId + " as " + Bindings[i].Binding.name);
                    return Bindings[i].Binding;
                }
            }
        }
        Debug.LogWarning("Joystick \""+ joystickId + "\" not recognized - we should add an event or a message to the user here");
        return null;
    }
}
