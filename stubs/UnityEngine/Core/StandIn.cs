// The stand-in engine's own controls, beside Unity's API, for the Host and the tests: reset the
// world, load the first scene, step frames, press and release keys, move the mouse.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class StandIn
    {
        /// <summary>Clears every object, scene, clock, input and cached asset; PlayerPrefs is read anew from dataFolder.</summary>
        public static void Reset(string resourcesFolder, string dataFolder)
        {
            if (resourcesFolder != null) AssetReader.Root = resourcesFolder;
            if (dataFolder != null) Application.DataFolder = dataFolder;
            PlayerLoop.Reset();
            AssetReader.Reset();
            Time.Reset();
            Random.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            Application.ResetEvents();
            SceneManager.Reset();
            Debug.ErrorCount = Debug.ExceptionCount = Debug.WarningCount = 0;
        }

        /// <summary>Called for every scene as it loads, before sceneLoaded: fills it as its scene file would.</summary>
        public static Action<Scene, LoadSceneMode> ScenePopulator
        {
            get { return SceneManager.Populate; }
            set { SceneManager.Populate = value; }
        }

        public static void LoadScene(string name) { SceneManager.LoadScene(name, LoadSceneMode.Single); }

        /// <summary>Runs one frame of the player loop.</summary>
        public static void Step() { PlayerLoop.Step(); }
        public static void Step(int frames) { for (int i = 0; i < frames && !PlayerLoop.HasQuit; i++) PlayerLoop.Step(); }

        /// <summary>Ends the run as the player's window closing does: OnApplicationQuit, then everything destroyed, PlayerPrefs written.</summary>
        public static void Quit() { PlayerLoop.Quit(); }
        public static bool HasQuit { get { return PlayerLoop.HasQuit; } }

        public static void SetKey(KeyCode key, bool down) { if (down) Input.Held.Add(key); else Input.Held.Remove(key); }
        public static void SetMousePosition(Vector3 position) { Input.MousePosition = position; }
        public static void SetFocus(bool focused)
        {
            Application.isFocused = focused;
            PlayerLoop.SendToAll("OnApplicationFocus", focused);
        }

        public static int ErrorCount { get { return Debug.ErrorCount; } }
        public static int ExceptionCount { get { return Debug.ExceptionCount; } }
    }
}
