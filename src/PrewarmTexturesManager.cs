/*
 * Shows textures on a set of display renderers, a batch per frame, then blanks the renderers and
 * invokes a callback. The textures come from the renderers under one test object, or under every
 * object in the listed themes. Texture names already shown are remembered across calls, so later
 * runs skip them. StartDisplay launches the Display coroutine, and ClearPassedTextures lets
 * remembered names be shown again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PrewarmTexturesManager : MonoBehaviour
{
    public enum TestMode
    {
        Go,
        GoThemeID
    }

    [Header("Test Variables")]
    public GameObject TestGO;
    public List<string> GameObjectThemeIDList = new List<string> { "Zones" };
    public TestMode CurrentTestMode = TestMode.GoThemeID;
    /// <summary>
    /// Set to the number of remembered names at the end of each display run that had textures.
    /// </summary>
    public int DebugPassedTextureCount = 0;

    [Header("Display Variables")]
    public List<PrewarmTextureRenderer> DisplayRenderers = new List<PrewarmTextureRenderer>();
    
    /// <summary>
    /// Matching is by name, so distinct textures that share a name are shown only once.
    /// </summary>
    private HashSet<string> _passedTextures = new HashSet<string>();

    private System.Action _callbackAction;

    [ContextMenu("Clear Passed Textures")]
    public void ClearPassedTextures()
    {
        _passedTextures.Clear();
    }

    [ContextMenu("Cache Renderers")]
    public void CacheRenderers()
    {
        DisplayRenderers = new List<PrewarmTextureRenderer>(GetComponentsInChildren<PrewarmTextureRenderer>());
    }

    public List<Texture> GetTexturesFromGo(GameObject go)
    {
        // Includes inactive children. Only each renderer's first shared material and its main
        // texture are read, and renderers without one are skipped.
        Renderer[] rendArray = go.GetComponentsInChildren<Renderer>(true);

        List<Texture> list = new List<Texture>();

        for (int rend = 0; rend < rendArray.Length; rend++)
        {
            Renderer rendItem = rendArray[rend];

            Texture tex = rendItem.sharedMaterial != null ? rendItem.sharedMaterial.mainTexture : null;

            if (tex != null)
            {
                list.Add(tex);
            }
        }
        return list;
    }

    public List<Texture> GetTextures()
    {
        if (CurrentTestMode == TestMode.Go)
        {
            return GetTexturesFromGo(TestGO);
        }
        
        if (CurrentTestMode == TestMode.GoThemeID)
        {
            List<Texture> list = new List<Texture>();

            for (int i = 0; i < GameObjectThemeIDList.Count; i++)
            {
                var themeData = Belvaren.Data.GameObjectTheme.GameObjectThemeDataManager.Instance.GetThemeByID(GameObjectThemeIDList[i]);

                if (themeData != null)
                {
                    int count = themeData.GameObjectIDPairList.Count;
                    for (int index = 0; index < count; index++)
                    {
                        GameObject go = themeData.GameObjectIDPairList[index].GameObject;

                        list.AddRange(GetTexturesFromGo(go));
                    }
                }
            }

            return list;
        }

        // Any other mode yields null, which Display treats as nothing to show.
        return null;
    }
        
    [ContextMenu("Start Display")]
    public void StartDisplay(System.Action callback = null)
    {
        _callbackAction = callback;
        StartCoroutine("Display");
    }

    IEnumerator Display()
    {
        // Without renderers the run stops here, before the callback is invoked.
        if (DisplayRenderers.Count == 0)
        {
            Debug.LogError("No Display Renderers, aborting display");
            yield break;
        }

        List<Texture> textures = GetTextures();

        if (textures != null && textures.Count > 0)
        {
            // Walks backwards so RemoveAt does not shift items not yet visited. A name repeated
            // within the list is kept only at its last position, since the walk meets that one
            // first.
            for (int i = textures.Count - 1; i >= 0; i--)
            {
                Texture tex = textures[i];
                string texName = tex.name;

                if (!_passedTextures.Contains(texName))
                {
                    _passedTextures.Add(texName);
                }
                else
                {
                    textures.RemoveAt(i);
                }
            }

            // Fills every renderer once per frame: 7 textures on 3 renderers take three frames,
            // showing 3, then 3, then 1.
            int textureIndex = 0;
            while (textureIndex < textures.Count)
            {
                for (int i = 0; i < DisplayRenderers.Count; i++)
                {
                    DisplayRenderers[i].DisplayTexture(textures[textureIndex]);
                    textureIndex++;

                    if (textureIndex >= textures.Count)
                    {
                        break;
                    }
                }
                yield return null;
            }

            // Blanks the renderers after all batches are shown.
            for (int i = 0; i < DisplayRenderers.Count; i++)
            {
                DisplayRenderers[i].DisplayTexture(null);
            }

            DebugPassedTextureCount = _passedTextures.Count;
        }

        // Runs even when no new textures were found.
        if (_callbackAction != null)
        {
            _callbackAction();
        }
    }
}
