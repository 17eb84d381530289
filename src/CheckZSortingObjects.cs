/*
 * Editor helper that groups the renderers under this object by exact z position or by
 * sortingOrder. Only groups of two or more are stored in List, so each call shows which objects
 * share a value. Each method clears List first, so only the latest search is kept.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheckZSortingObjects : MonoBehaviour
{
    /// <summary>
    /// Wrapper class so the list of groups can be serialized and shown in the inspector.
    /// </summary>
    [System.Serializable]
    public class GameObjectList
    {
        public List<GameObject> List = new List<GameObject>();
    }
    public List<GameObjectList> List = new List<GameObjectList>();

    public void SearchAndStoreSameZ()
    {
        List.Clear();
        // Float keys match only on exact equality, so z values of 1.0 and 1.0001 land in separate
        // groups.
        Dictionary<float, GameObjectList> dict = new Dictionary<float, GameObjectList>();
        var array = gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < array.Length; i++)
        {
            var z = array[i].transform.position.z;
            if (dict.ContainsKey(z))
            {
                dict[z].List.Add(array[i].gameObject);
            }
            else
            {
                dict.Add(z, new GameObjectList { List = new List<GameObject> { array[i].gameObject } });
            }
        }
        // Groups with a single object are dropped, leaving only ties.
        foreach (var pair in dict)
        {
            GameObjectList obj = dict[pair.Key];
            if (obj.List.Count > 1)
            {
                List.Add(obj);
            }
        }
    }

    public void SearchAndStoreSameSortingOrder()
    {
        List.Clear();
        Dictionary<int, GameObjectList> dict = new Dictionary<int, GameObjectList>();
        var array = gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < array.Length; i++)
        {
            int key = array[i].sortingOrder;
            if (dict.ContainsKey(key))
            {
                dict[key].List.Add(array[i].gameObject);
            }
            else
            {
                dict.Add(key, new GameObjectList { List = new List<GameObject> { array[i].gameObject } });
            }
        }
        foreach (var pair in dict)
        {
            GameObjectList obj = dict[pair.Key];
            if (obj.List.Count > 1)
            {
                List.Add(obj);
            }
        }
    }
}
