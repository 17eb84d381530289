/*
 * Test component that loads the scene named in SituationData additively and, when that scene
 * finishes loading, moves its root objects under this object and activates any
 * SituationRuntimeData on them. Each menu call adds another copy of the scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;


public class Test_LoadSceneDuplicateAdditively : MonoBehaviour
{
    public bool UseAsync = false;

    public SituationData SituationData;
    public bool ReparentOnLoadAdditively = true;
    private void Awake()
    {
    }

    private void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so the handler fires for every scene
        // loaded later while this object lives.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        StartCoroutine(ScenePostLoad(scene));
    }
    /// <summary>
    /// Waits one frame at a time until the scene reports loaded and logs how many frames that took;
    /// scenes with other names are left untouched.
    /// </summary>
    IEnumerator ScenePostLoad(Scene scene)
    {
        int frames = 0;

        while (!scene.isLoaded)
        {
            frames++;
            yield return null;
        }
        Debug.LogError("Waited " + frames + " frames before scene load");
        if (scene.name.Equals(SituationData.SceneName))
        {
            var roots = scene.GetRootGameObjects();
            for (int i = 0; i < roots.Length; i++)
            {
                // Only root objects are checked for SituationRuntimeData, not their children; once
                // reparented, the roots are destroyed along with this object.
                roots[i].transform.SetParent(transform);
                var situationRuntimeData = roots[i].GetComponent<SituationRuntimeData>();
                if (situationRuntimeData != null)
                {
                    situationRuntimeData.Activate();
                }
            }
        }
    }

    [ContextMenu("Load Additively From Situation Data")]
    public void LoadAdditivelyFromSituationData()
    {
        SceneManager.LoadScene(SituationData.SceneName, LoadSceneMode.Additive);
    }
}
