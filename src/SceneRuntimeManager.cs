using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads situation scenes additively, one request after the other, and places each scene's
/// SituationRuntimeData root at every cell of its request: copies for all cells but the last,
/// which takes the root itself, so the loaded scene is left empty for UnloadAllEmptyScenes.
/// </summary>
public class SceneRuntimeManager : MonoBehaviour
{
    private static SceneRuntimeManager _instance;
    /// <summary>
    /// Lazily finds a scene instance, or creates one so callers never get null.
    /// </summary>
    public static SceneRuntimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SceneRuntimeManager>();
                if (_instance == null)
                {
                    _instance = new GameObject("SceneRuntimeManager_FORCED").AddComponent<SceneRuntimeManager>();
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// When off, loaded scenes are left to whoever loaded them (LoadSceneTester).
    /// </summary>
    public bool TrackOnSceneLoaded = true;

    private List<SceneRuntimeLoadData> _requests = new List<SceneRuntimeLoadData>();
    private SceneRuntimeLoadData _currentRequest;
    private Scene _currentScene;

    private void Awake()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public void AddSceneLoadRequest(SceneRuntimeLoadData data)
    {
        _requests.Add(data);
    }

    /// <summary>
    /// Loads every request added so far; progress goes from 0 to 1 over the requests, then the
    /// callback runs. Requests added from inside the callback belong to the next call.
    /// </summary>
    public void ExecuteSceneLoading(Action callback, Action<float> progressCallback)
    {
        List<SceneRuntimeLoadData> requests = new List<SceneRuntimeLoadData>(_requests);
        _requests.Clear();
        StartCoroutine(SceneLoadingCoroutine(requests, callback, progressCallback));
    }

    private IEnumerator SceneLoadingCoroutine(List<SceneRuntimeLoadData> requests, Action callback, Action<float> progressCallback)
    {
        for (int i = 0; i < requests.Count; i++)
        {
            _currentRequest = requests[i];
            _currentScene = new Scene();
            AsyncOperation operation = SceneManager.LoadSceneAsync(_currentRequest.SceneName, LoadSceneMode.Additive);

            while (!operation.isDone)
            {
                if (progressCallback != null)
                {
                    progressCallback((i + operation.progress) / requests.Count);
                }
                yield return null;
            }

            // Placed once every sceneLoaded listener has run, so whatever fills the scene on load
            // is already in it.
            if (_currentScene.IsValid())
            {
                PlaceSituations(_currentScene, _currentRequest);
            }
        }

        _currentRequest = null;
        _currentScene = new Scene();

        if (progressCallback != null)
        {
            progressCallback(1f);
        }

        if (callback != null)
        {
            callback();
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Only the scene of the request being loaded is taken; when not tracking, it is left alone.
        if (!TrackOnSceneLoaded || _currentRequest == null || mode != LoadSceneMode.Additive || scene.name != _currentRequest.SceneName)
        {
            return;
        }

        _currentScene = scene;
    }

    private void PlaceSituations(Scene scene, SceneRuntimeLoadData request)
    {
        SituationRuntimeData root = null;
        GameObject[] roots = scene.GetRootGameObjects();
        for (int i = 0; i < roots.Length && root == null; i++)
        {
            root = roots[i].GetComponent<SituationRuntimeData>();
        }

        if (root == null)
        {
            Debug.LogWarning("No SituationRuntimeData root in scene \"" + scene.name + "\", " + request.Cells.Count + " placements skipped");
            return;
        }

        // Copies are taken inactive, so every setup runs before any OnEnable.
        root.gameObject.SetActive(false);

        int count = request.Cells.Count;
        for (int i = 0; i < count; i++)
        {
            SceneRuntimeLoadDataCell cell = request.Cells[i];
            SituationRuntimeData situation = i < count - 1 ? Instantiate(root) : root;

            Transform t = situation.transform;
            t.SetParent(cell.CellBase.Transform, false);
            t.position = cell.Position;
            t.rotation = Quaternion.Euler(0f, 0f, cell.Rotation);

            situation.Setup(cell);
            cell.CellBase.RegisterLoadedSceneSituationRuntimeData(situation);
            situation.Activate();
        }
    }

    /// <summary>
    /// Unloads every loaded scene, other than the active one, that has no root objects left.
    /// </summary>
    public void UnloadAllEmptyScenes()
    {
        List<Scene> emptyScenes = new List<Scene>();
        Scene activeScene = SceneManager.GetActiveScene();
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene scene = SceneManager.GetSceneAt(i);
            if (scene != activeScene && scene.isLoaded && scene.rootCount == 0)
            {
                emptyScenes.Add(scene);
            }
        }

        for (int i = 0; i < emptyScenes.Count; i++)
        {
            SceneManager.UnloadSceneAsync(emptyScenes[i]);
        }
    }
}
