/*
 * Editor helper that groups every SpriteRenderer in the active scene by sorting layer ID and
 * sorting order, then outlines the renderers of the selected pair as gizmos. CacheSpriteRenderers
 * must run to fill SRDict. OnDrawGizmos only reads the cache and draws nothing for a pair that is
 * absent, and renderers in other loaded scenes are never collected.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneSortingLayerHelperTool : MonoBehaviour
{
    public int SelectedLayer;
    public int SelectedOrder;
    public int EditorMaxScrollViewHeight = 200;
    public Color GizmoColor = Color.yellow;
    public Color SelectedOptionButtonColor = Color.green;

    /// <summary>
    /// Unity does not serialize Dictionary fields, so this cache lives only in memory and must be
    /// rebuilt after a reload.
    /// </summary>
    public Dictionary<int, Dictionary<int, SRSortingData>> SRDict = new Dictionary<int, Dictionary<int, SRSortingData>>();

    /// <summary>
    /// Returns a sprite's size in world units: when the sprite covers only part of its texture its
    /// textureRect is used, otherwise the whole texture, so 128 pixels at 100 pixels per unit gives
    /// 1.28.
    /// </summary>
    public static Vector2 TextureFromSprite(Sprite sprite)
    {
        if (sprite.rect.width != sprite.texture.width)
        {
            return new Vector2(sprite.textureRect.width, sprite.textureRect.height) / sprite.pixelsPerUnit;
        }
        return new Vector2(sprite.texture.width, sprite.texture.height) / sprite.pixelsPerUnit;
    }

    void OnDrawGizmos()
    {
        if (SRDict.ContainsKey(SelectedLayer))
        {
            var srsInOrders = SRDict[SelectedLayer];
            if (srsInOrders.ContainsKey(SelectedOrder))
            {
                var sortingData = srsInOrders[SelectedOrder];
                for (int i = 0; i < sortingData.SRList.Count; i++)
                {
                    var sr = sortingData.SRList[i];
                    var angle = sr.transform.rotation.eulerAngles.z;
                    var position = (Vector2)sr.transform.position;
                    var size = (Vector2)sr.transform.lossyScale;
                    if (sr.sprite != null)
                    {
                        var sprite = sr.sprite;
                        size.Scale(SceneSortingLayerHelperTool.TextureFromSprite(sprite));
                    }

                    // DrawRectAtAngle receives half of the lossy scale times the sprite size, or
                    // half the lossy scale alone when there is no sprite.
                    size *= 0.5f;

                    GizmoUtilities.DrawRectAtAngle(position, size, GizmoColor, angle);
                }
            }
        }
    }

    public void CacheSpriteRenderers()
    {
        SRDict.Clear();

        Scene scene = SceneManager.GetActiveScene();
        GameObject[] rootGameObjects = scene.GetRootGameObjects();
        List<SpriteRenderer> srList = new List<SpriteRenderer>();

        for (int i = 0; i < rootGameObjects.Length; i++)
        {
            GameObject g = rootGameObjects[i];
            // Passing true includes renderers on inactive objects.
            srList.AddRange(g.GetComponentsInChildren<SpriteRenderer>(true));
        }

        for (int i = 0; i < srList.Count; i++)
        {
            var sr = srList[i];
            var sortingLayer = sr.sortingLayerID;
            var sortingOrder = sr.sortingOrder;

            // Inner dictionaries and SRSortingData entries are created the first time a layer or
            // order appears, so each pair collects all its renderers in the order they were
            // gathered.
            if (!SRDict.ContainsKey(sortingLayer))
            {
                SRDict.Add(sortingLayer, new Dictionary<int, SRSortingData>());
            }
            var srsInOrders = SRDict[sortingLayer];
            if (!srsInOrders.ContainsKey(sortingOrder))
            {
                srsInOrders.Add(sortingOrder, new SRSortingData() { SortingLayer = sortingLayer, SortingOrder = sortingOrder });
            }
            var sortingData = srsInOrders[sortingOrder];

            sortingData.SRList.Add(sr);
        }
    }
}

[System.Serializable]
public class SRSortingData
{
    public int SortingLayer;
    public int SortingOrder;
    public List<SpriteRenderer> SRList = new List<SpriteRenderer>();
}
