// The start: what the Unity player does for the game's scripts and no more. It sets the stand-in
// engine up, puts a MasterInvokerCreator into every scene loaded as the single scene (the one
// object each of the game's main scenes starts with), loads the first scene and runs frames,
// feeding the stand-in keyboard and pads from a key script.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using XInputDotNetPure;

namespace Host
{
    public static class Player
    {
        /// <summary>One entry of a key script: a key or pad input held from one frame to another.</summary>
        public class KeyEntry
        {
            public KeyCode Key;
            public int Pad = -1;
            public string PadInput;
            public float Value = 1f;
            public int From, To;
        }

        /// <summary>
        /// Sets up a fresh world: the asset folder, PlayerPrefs in dataFolder, the stand-in pads,
        /// and the scene hook. Loads firstScene (default: SceneDataManager's splash scene) on the
        /// next frame.
        /// </summary>
        public static void Setup(string dataFolder, string firstScene = null, int pads = 0)
        {
            StandIn.Reset(Path.Combine(AppContext.BaseDirectory, "Resources"), dataFolder);
            StandInPads.Reset();
            StandInPads.Connect(pads);
            StandIn.ScenePopulator = (scene, mode) =>
            {
                if (mode == LoadSceneMode.Single)
                    new GameObject("MasterInvokerCreator").AddComponent<MasterInvokerCreator>();
            };
            StandIn.LoadScene(firstScene ?? Resources.Load<SceneDataManager>(SceneDataManager.ResourcePath).SplashSceneName);
        }

        /// <summary>Parses "KEY@FRAME" and "KEY@FROM-TO" entries, comma-separated; pads as "Pad1.A@5" or "Pad1.LeftStickX=1@5-20".</summary>
        public static List<KeyEntry> ParseKeys(string script)
        {
            List<KeyEntry> entries = new List<KeyEntry>();
            if (string.IsNullOrWhiteSpace(script)) return entries;
            foreach (string raw in script.Split(','))
            {
                string item = raw.Trim();
                if (item.Length == 0) continue;
                int at = item.LastIndexOf('@');
                if (at < 0) throw new ArgumentException("key script entry without @FRAME: " + item);
                KeyEntry e = new KeyEntry();
                string[] range = item.Substring(at + 1).Split('-');
                e.From = int.Parse(range[0]);
                e.To = range.Length > 1 ? int.Parse(range[1]) : e.From;
                string input = item.Substring(0, at);
                int eq = input.IndexOf('=');
                if (eq >= 0)
                {
                    e.Value = float.Parse(input.Substring(eq + 1), CultureInfo.InvariantCulture);
                    input = input.Substring(0, eq);
                }
                if (input.StartsWith("Pad", StringComparison.OrdinalIgnoreCase) && input.Contains("."))
                {
                    string[] parts = input.Split('.');
                    e.Pad = int.Parse(parts[0].Substring(3)) - 1;
                    e.PadInput = parts[1];
                }
                else e.Key = (KeyCode)Enum.Parse(typeof(KeyCode), input, true);
                entries.Add(e);
            }
            return entries;
        }

        /// <summary>Runs frames until Application.Quit or the last frame, with the script's input held where it says.</summary>
        public static void Run(List<KeyEntry> keys, int frames)
        {
            for (int i = 0; i < frames && !StandIn.HasQuit; i++)
            {
                ApplyInput(keys, Time.frameCount + 1);
                StandIn.Step();
            }
        }

        public static void ApplyInput(List<KeyEntry> keys, int frame)
        {
            Dictionary<string, KeyEntry> active = new Dictionary<string, KeyEntry>();
            foreach (KeyEntry e in keys)
            {
                string id = e.Pad < 0 ? e.Key.ToString() : e.Pad + "." + e.PadInput;
                bool on = frame >= e.From && frame <= e.To;
                if (on || !active.ContainsKey(id)) active[id] = on ? e : null;
            }
            foreach (KeyEntry e in keys)
            {
                string id = e.Pad < 0 ? e.Key.ToString() : e.Pad + "." + e.PadInput;
                KeyEntry on = active[id];
                if (e.Pad < 0) StandIn.SetKey(e.Key, on != null);
                else if (!StandInPads.IsConnected(e.Pad)) continue;
                else if ((e.PadInput.EndsWith("X") || e.PadInput.EndsWith("Y")) && e.PadInput.Contains("Stick") || e.PadInput.EndsWith("Trigger"))
                    StandInPads.SetAxis(e.Pad, e.PadInput, on == null ? 0f : on.Value);
                else StandInPads.SetButton(e.Pad, e.PadInput, on != null);
            }
        }

        private const string Usage = "usage: Host [--scene NAME] [--frames N] [--keys SCRIPT] [--pads N] [--data DIR]";

        public static int Main(string[] args)
        {
            string scene = null, keys = null, data = Path.Combine(AppContext.BaseDirectory, "data");
            int frames = int.MaxValue, pads = 0;
            List<KeyEntry> script;
            try
            {
                for (int i = 0; i < args.Length; i++)
                {
                    string value = i + 1 < args.Length ? args[i + 1] : null;
                    switch (args[i])
                    {
                        case "--scene": scene = value; i++; break;
                        case "--frames": frames = int.Parse(value); i++; break;
                        case "--keys": keys = value; i++; break;
                        case "--pads": pads = int.Parse(value); i++; break;
                        case "--data": data = Path.GetFullPath(value); i++; break;
                        default:
                            Console.Error.WriteLine(Usage);
                            return 2;
                    }
                }
                script = ParseKeys(keys);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
            {
                Console.Error.WriteLine(e.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }
            Setup(data, scene, pads);
            Run(script, frames);
            // The window closing: OnApplicationQuit, then everything destroyed and PlayerPrefs written.
            StandIn.Quit();
            Console.Out.WriteLine("[Host] ended at frame " + Time.frameCount);
            return 0;
        }
    }
}
