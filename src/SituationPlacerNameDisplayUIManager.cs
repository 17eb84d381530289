/*
 * Keeps one text element per distinct string under a shared UI parent, which is shown only while
 * at least one string is registered. The singleton accessor finds the scene instance on first use
 * and caches it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class SituationPlacerNameDisplayUIManager : MonoBehaviour
{
    private static SituationPlacerNameDisplayUIManager _instance;
    public static SituationPlacerNameDisplayUIManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = UnityEngine.Object.FindObjectOfType<SituationPlacerNameDisplayUIManager>();
            }
            return _instance;
        }
    }

    public GameObject ParentObject;
    public RectTransform TextDisplayGroupParent;
    public GameObject TextDisplayPrefab;
    public GameObject BoxColliderNameDisplayPrefab;

    /// <summary>
    /// Keys are the displayed strings, so adding the same text twice makes one element, and a
    /// single RemoveText drops it no matter how many callers added it.
    /// </summary>
    Dictionary<string, GameObject> TextToObjectDictionary = new Dictionary<string, GameObject>();

    void OnEnable()
    {
        // Starts hidden; AddText shows the parent once an entry exists.
        ParentObject.SetActive(false);
    }

    public void AddText(string text)
    {
        if (TextToObjectDictionary.ContainsKey(text))
        {
            return;
        }

        GameObject obj = Instantiate(TextDisplayPrefab, TextDisplayGroupParent, false);
        obj.GetComponent<Text>().text = text;
        TextToObjectDictionary.Add(text, obj);

        if (!ParentObject.activeSelf)
        {
            ParentObject.SetActive(true);
        }

    }

    public void RemoveText(string text)
    {
        if (!TextToObjectDictionary.ContainsKey(text))
        {
            return;
        }

        Destroy(TextToObjectDictionary[text]);
        TextToObjectDictionary.Remove(text);

        if (TextToObjectDictionary.Keys.Count == 0)
        {
            ParentObject.SetActive(false);
        }
    }
}
