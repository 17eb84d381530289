/*
 * Stress-tests additive scene loading. F5 or LoadScene loads the scene named in SituationData
 * additively. When the load completes, the scene's first root object is placed SituationCount
 * times at shifted positions under this object, and each copy is activated. CurrentLoadOffset
 * moves by OffsetPerLoad after each load, so later loads are placed further along. ForceGCCollect
 * and ForceUnloadUnusedAssets are public hooks for running collection by hand.
 */
using System.Collections;
using System.Collections.Generic;
using Belvaren;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneTester : MonoBehaviour {
  public SituationData SituationData;

  public int SituationCount = 10;
  public Vector2 SituationOffset = new Vector2(0, 30);
  public Vector2 BaseSituationOffset = new Vector2(0, 30);
  public Vector2 OffsetPerLoad = new Vector2(50, 0);
  public Vector2 CurrentLoadOffset = Vector2.zero;

  private Transform _transform;
  /// <summary>
  /// Gets one entry per LoadScene call, and OnSceneLoaded removes one entry per load it handles.
  /// </summary>
  private List<string> ExpectedNames = new List<string>();

  public void ForceGCCollect() {
    System.GC.Collect();
  }

  public void ForceUnloadUnusedAssets() {
    Resources.UnloadUnusedAssets();
  }

  private void Awake() {
    _transform = transform;
    SceneManager.sceneLoaded += OnSceneLoaded;
  }

  private void OnDestroy() {
    SceneManager.sceneLoaded -= OnSceneLoaded;
  }

  private void Update() {
    if (Input.GetKeyDown(KeyCode.F5)) {
      LoadScene();
    }
  }

  /// <summary>
  /// Matches on the configured SituationData.SceneName, not on the loaded scene's own name.
  /// </summary>
  private void OnSceneLoaded(Scene scene, LoadSceneMode mode) {
    if (ExpectedNames.Contains(SituationData.SceneName)) {
      ExpectedNames.Remove(SituationData.SceneName);
      StartCoroutine(ScenePostLoad(scene));
    }
  }

  private IEnumerator ScenePostLoad(Scene scene) {
    int frames = 0;
    while (!scene.isLoaded) {
      frames++;
      yield return null;
    }
    
    // Only the first root object of the scene is used.
    GameObject rootObject = scene.GetRootGameObjects()[0];
    int i = 0;
    while (i < SituationCount) {
      GameObject rootInstance = null;
      // The last pass moves the original root instead of cloning it. With 10 situations, offsets
      // (0,30) and (0,30), and no load offset, the copies sit at y = 30, 60, ..., 300, and the
      // original is at 300.
      if (i < SituationCount - 1) {
        rootInstance = Instantiate(rootObject,
          i * SituationOffset + BaseSituationOffset + CurrentLoadOffset, Quaternion.identity);
      } else {
        rootInstance = rootObject;
        rootInstance.transform.position = i*SituationOffset + BaseSituationOffset + CurrentLoadOffset;
      }
      // Keeps world positions; parenting under this object takes each instance, the original root
      // included, out of the loaded scene.
      rootInstance.transform.SetParent(_transform, true);
      SituationRuntimeData runtimeData = rootInstance.GetComponent<SituationRuntimeData>();
      if (runtimeData == null) {
        Debug.LogError("Runtime data is null in scene " + scene.name, rootInstance);
      } else {
        runtimeData.Activate();
      }
      // Places one situation per frame.
      yield return null;
      i++;
    }
    CurrentLoadOffset += OffsetPerLoad;
    SceneRuntimeManager.Instance.UnloadAllEmptyScenes();
    Debug.LogError("Done with LoadSceneTester", gameObject);
  }

  public void LoadScene() {
    SceneRuntimeManager.Instance.TrackOnSceneLoaded = false; // don't track as normal
    ExpectedNames.Add(SituationData.SceneName);
    SceneManager.LoadSceneAsync(SituationData.SceneName, LoadSceneMode.Additive);
  }
}
