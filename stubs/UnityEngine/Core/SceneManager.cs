// Stand-in for Unity's SceneManager: named scenes that load empty (the Host or a test fills them),
// Single and Additive loads, sync (next frame) and async (over a few frames, with progress), the
// sceneLoaded / sceneUnloaded / activeSceneChanged events, and the DontDestroyOnLoad scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal readonly int handle;
        internal Scene(int handle) { this.handle = handle; }
        private SceneManager.SceneData Data { get { return SceneManager.Get(handle); } }
        public string name { get { return Data == null ? null : Data.Name; } }
        /// <summary>
        /// The path is always built as Assets/Scenes/&lt;name&gt;.unity, unlike Unity, which gives
        /// the scene's real asset path.
        /// </summary>
        public string path { get { return Data == null ? null : "Assets/Scenes/" + Data.Name + ".unity"; } }
        public int buildIndex { get { return Data == null ? -1 : Data.BuildIndex; } }
        public bool isLoaded { get { return Data != null && Data.Loaded; } }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public bool IsValid() { return Data != null; }
        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return PlayerLoop.GameObjects.Where(g => g.InScene && g._sceneHandle == h && g._transform._parent == null).ToArray();
        }
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
        public override bool Equals(object o) { return o is Scene s && s.handle == handle; }
        public override int GetHashCode() { return handle; }
    }

    public static class SceneManager
    {
        internal class SceneData { public int Handle; public string Name; public int BuildIndex; public bool Loaded; }
        private class LoadOp { public string Name; public LoadSceneMode Mode; public AsyncOperation Op; public int Frames; }

        private static readonly List<string> _buildScenes = new List<string>();
        private static Dictionary<int, SceneData> _scenes = new Dictionary<int, SceneData>();
        private static List<SceneData> _loaded = new List<SceneData>();
        private static List<LoadOp> _pending = new List<LoadOp>();
        private static int _nextHandle;
        private static int _active;
        private static int _ddol;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>The stand-in's own hook: fills a scene as its file would, before sceneLoaded.</summary>
        internal static Action<Scene, LoadSceneMode> Populate;

        internal static void Reset()
        {
            _scenes = new Dictionary<int, SceneData>();
            _loaded = new List<SceneData>();
            _pending = new List<LoadOp>();
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null; Populate = null;
            _ddol = 0;
            _active = Create("").Handle;
        }

        internal static SceneData Get(int handle) { SceneData d; return _scenes.TryGetValue(handle, out d) ? d : null; }

        /// <summary>
        /// A new scene holds no objects until Populate fills it, unlike Unity, which loads the
        /// scene file's contents. Any name not yet known is appended to the build list, so every
        /// name can be loaded.
        /// </summary>
        private static SceneData Create(string name)
        {
            int index = _buildScenes.IndexOf(name);
            if (index < 0 && name.Length > 0) { _buildScenes.Add(name); index = _buildScenes.Count - 1; }
            SceneData d = new SceneData { Handle = ++_nextHandle, Name = name, BuildIndex = index, Loaded = true };
            _scenes[d.Handle] = d;
            if (name != "DontDestroyOnLoad") _loaded.Add(d);
            return d;
        }

        public static int sceneCount { get { return _loaded.Count; } }
        public static Scene GetActiveScene() { return new Scene(_active); }
        public static Scene GetSceneAt(int index) { return new Scene(_loaded[index].Handle); }
        public static Scene GetSceneByName(string name)
        {
            SceneData d = _loaded.FirstOrDefault(s => s.Name == name);
            return new Scene(d == null ? 0 : d.Handle);
        }
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            SceneData d = _loaded.FirstOrDefault(s => s.BuildIndex == buildIndex);
            return new Scene(d == null ? 0 : d.Handle);
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }
        /// <summary>
        /// Any name is queued and later loaded as an empty scene, unlike Unity, which reports an
        /// error for a scene not added to the build settings.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            _pending.Add(new LoadOp { Name = sceneName, Mode = mode });
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            _pending.Add(new LoadOp { Name = sceneName, Mode = mode, Op = op, Frames = 3 });
            return op;
        }

        private static string NameOf(int index)
        {
            if (index < 0 || index >= _buildScenes.Count) throw new ArgumentException("Scene with build index " + index + " couldn't be loaded");
            return _buildScenes[index];
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }
        /// <summary>
        /// The scene is unloaded at once and the returned operation is already complete, unlike
        /// Unity, which unloads over later frames.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            AsyncOperation op = new AsyncOperation();
            if (!scene.isLoaded || _loaded.Count <= 1) return null;
            Unload(Get(scene.handle));
            if (_active == scene.handle) _active = _loaded[0].Handle;
            op.Complete();
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
            foreach (GameObject g in go.SelfAndDescendants(true)) g._sceneHandle = scene.handle;
        }

        internal static void MoveToDontDestroyOnLoad(GameObject go)
        {
            if (_ddol == 0) _ddol = Create("DontDestroyOnLoad").Handle;
            foreach (GameObject g in go.SelfAndDescendants(true)) g._sceneHandle = _ddol;
        }

        private static void Unload(SceneData d)
        {
            foreach (GameObject g in new Scene(d.Handle).GetRootGameObjects()) PlayerLoop.DestroyNow(g);
            d.Loaded = false;
            _loaded.Remove(d);
            sceneUnloaded?.Invoke(new Scene(d.Handle));
        }

        /// <summary>Runs at the start of each frame: sync loads complete, async loads advance.</summary>
        internal static void ProcessPending()
        {
            while (_pending.Count > 0)
            {
                LoadOp op = _pending[0];
                if (op.Op != null)
                {
                    if (op.Frames > 0) { op.Frames--; op.Op._progress = 0.3f * (3 - op.Frames); if (op.Frames == 0) op.Op._progress = 0.9f; return; }
                    if (!op.Op.allowSceneActivation) return;
                }
                _pending.RemoveAt(0);
                Complete(op);
            }
        }

        private static void Complete(LoadOp op)
        {
            Scene old = GetActiveScene();
            if (op.Mode == LoadSceneMode.Single)
                foreach (SceneData d in _loaded.ToList()) Unload(d);
            SceneData data = Create(op.Name);
            Scene scene = new Scene(data.Handle);
            if (op.Mode == LoadSceneMode.Single) _active = data.Handle;
            Populate?.Invoke(scene, op.Mode);
            sceneLoaded?.Invoke(scene, op.Mode);
            if (op.Mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, scene);
            if (op.Op != null) op.Op.Complete();
        }
    }
}
