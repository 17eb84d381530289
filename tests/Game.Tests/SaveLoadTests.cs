/*
 * Round-trips every key in SaveLoadDataManager's KeyTypeMap through SaveLoadManager's generic Save
 * and Load. Both are reached by reflection because each key has its own value type. Sample builds
 * a value that differs from the defaults for each known key, so loading defaults would fail the
 * comparison. Each value's XML is kept, the manager is flushed, the session ends and starts again,
 * and each key is loaded and its XML compared.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;
using Pair = DictionaryExtension;

namespace Game.Tests
{
    public class SaveLoadTests : World
    {
        /// <summary>
        /// Looking the method up by name alone needs Save to be the only public method with that
        /// name.
        /// </summary>
        private static readonly MethodInfo SaveMethod = typeof(SaveLoadManager).GetMethod("Save");
        /// <summary>
        /// Picks the Load overload that takes three parameters, the key, the out value and a bool,
        /// matching the args array built in Load below.
        /// </summary>
        private static readonly MethodInfo LoadMethod = Array.Find(typeof(SaveLoadManager).GetMethods(), m => m.Name == "Load" && m.GetParameters().Length == 3);

        private static object Sample(string key)
        {
            switch (key)
            {
                case SaveLoadDataManager.GLOBAL_SERIALIZATION_VERSION_NUMBER: return SaveLoadDataManager.Instance.GlobalSerializationVersion;
                case SaveLoadDataManager.PROGRESSION_MANAGER_KEY:
                    // Cloned so that setting DeathCount to 4 leaves the starting asset's data
                    // unchanged.
                    GlobalProgressionManager.GlobalProgressionData data = StartingGlobalProgression.Instance.Data.Clone();
                    data.DeathCount = 4;
                    return data;
                case SaveLoadDataManager.GAMEPAD_BINDING_MAP_KEY:
                    // Each map has a single entry whose player index is its key; the copied
                    // default mapping is the value.
                    return new[] { new Pair.SerializableKeyValuePair<int, GamepadInputActionMapping> { Key = 1, Value = DefaultGamepadActionMapping.Instance.Mapping.DeepCopy() } };
                case SaveLoadDataManager.KEYBOARD_BINDING_MAP_KEY:
                    return new[] { new Pair.SerializableKeyValuePair<int, KeyboardInputActionMapping> { Key = 0, Value = DefaultKeyboardActionMapping.Instance.Mapping.DeepCopy() } };
                case SaveLoadDataManager.PLAYER_GAMEPLAY_SETTINGS_KEY:
                    return new[] { new Pair.SerializableKeyValuePair<int, PlayerData.PlayerGameplaySettings> { Key = 2, Value = new PlayerData.PlayerGameplaySettings { ControllerVibration = false } } };
                case SaveLoadDataManager.RUNTIME_GLOBAL_GAMEPLAY_SETTINGS_KEY:
                    // LoadSettings supplies the current values, and only the shake scale is
                    // changed, to 0.25.
                    RuntimeGameplaySettings gameplay = RuntimeGameplaySettings.LoadSettings();
                    gameplay.CameraShakeScaleNormalized = 0.25f;
                    return gameplay;
                case SaveLoadDataManager.RUNTIME_GLOBAL_GRAPHICS_SETTINGS_KEY: return new RuntimeGraphicsSettings { Gamma = 1.3f };
                case SaveLoadDataManager.MAIN_PROFILE_KEY:
                    return new StatisticsTrackingManager.ProfileStatistics.ProfileSave { RunCount = 3, SumStatistics = "sum", CurrentRun = "last", PlayerRunCount = "counts" };
                case SaveLoadDataManager.AUDIO_KEY:
                    return new[] { new Pair.SerializableKeyValuePair<string, float> { Key = "Master", Value = 0.4f } };
                // Any other key gets its string length, an int, as its value.
                default: return key.Length;
            }
        }

        private static bool Load(string key, Type type, out object value)
        {
            // Invoke writes the out parameter back into args[1], and the false fills the third
            // parameter.
            object[] args = { key, null, false };
            bool found = (bool)LoadMethod.MakeGenericMethod(type).Invoke(null, args);
            value = args[1];
            return found;
        }

        [Fact]
        public void EveryKeyComesBackThroughPlayerPrefsAfterARestart()
        {
            Start();
            Dictionary<string, Type> keys = SaveLoadDataManager.Instance.KeyTypeMap;
            Dictionary<string, string> saved = new Dictionary<string, string>();
            foreach (KeyValuePair<string, Type> key in keys)
            {
                object value = Sample(key.Key);
                // value is typed object, so the array is object[] and matches Invoke's parameter
                // list.
                SaveMethod.MakeGenericMethod(key.Value).Invoke(null, new[] { key.Key, value });
                // XML text is compared because the loaded objects are new instances and may not
                // have value equality.
                saved[key.Key] = XMLUtility.ToXML(value);
            }
            // Writes pending saves to storage before the quit, so the second start can read them.
            SaveLoadManager.Instance.ForceFlush();
            UnityEngine.StandIn.Quit();

            Start();
            foreach (KeyValuePair<string, Type> key in keys)
            {
                // Passing key.Key as the message names the key that failed to load.
                Assert.True(Load(key.Key, key.Value, out object value), key.Key);
                Assert.Equal(saved[key.Key], XMLUtility.ToXML(value));
            }
        }
    }
}
