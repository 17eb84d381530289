/*
 * Keeps one persistent set of shared UI elements, each created from a prefab on first use and
 * later reused by switching it on and off. Instance finds or loads the manager, and CustomAwake
 * indexes the configured elements by id. CustomSetup creates or reactivates an element and hands
 * data to its AbstractDataManager. The batch Setup overloads show a listed set of ids and hide
 * every other active element, while UnSetup hides one element, optionally after its manager's exit
 * animation coroutine.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Inspector-editable pair of element id and data, read by the list overload of Setup.
/// </summary>
[Serializable]
public class CommonUIPartDataSerializable
{
    public string ID;
    public AbstractData DataToSetup; 
}

public class CommonUIManager : MonoBehaviour
{
    // Singleton
    private static CommonUIManager _instance;

    /// <summary>
    /// Returns the current instance without searching or creating one, so it can be null.
    /// </summary>
    public static CommonUIManager RawInstance
    {
        get
        {
            return _instance;
        }
    }

    public static CommonUIManager Instance
    {
        get
        {
            // Lookup order: the cached instance, then any manager in the loaded scenes, then a new
            // one instantiated from the Resources prefab at ResourcePath.
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<CommonUIManager>();
                if (_instance == null)
                {
                    //Create object and options manager if they don't exist, get reference anyway, and initialize it immediately
                    _instance = ((GameObject)Instantiate(Resources.Load(ResourcePath))).GetComponent<CommonUIManager>();
                    _instance.CustomAwake();// Call awake manually, because it is not guranteed that it will be called immediately after instantiate (this bug was hooked once)
                }
            }

            if (_instance == null)
            {
                Debug.LogWarning("Instance is null");
            }

            return _instance;

        }
    }

    public static string ResourcePath = "CommonUIManager";

    // Description of UIElemnts
    [Serializable]
    public class CommonUIElement
    {
        /// <summary>
        /// Key into the lookup; among entries with the same Id, only the first is used.
        /// </summary>
        public string Id; 

        public GameObject Prefab;
        
        /// <summary>
        /// Set by CustomSetup the first time the element is shown and null until then.
        /// </summary>
        public GameObject Instance;
        /// <summary>
        /// Refreshed on each CustomSetup from the instance's AbstractDataManager component, which
        /// may be absent.
        /// </summary>
        public AbstractDataManager Manager;
        /// <summary>
        /// Passed to Setup when the caller supplies no data.
        /// </summary>
        public AbstractData DefaultAbstractData; 
    }
    
    public CommonUIElement[] Prefabs;

    private Dictionary<string, CommonUIElement> _prefabsDict;

    private Transform _myTransform;

    /// <summary>
    /// Guards CustomAwake, so OnEnable and the manual call from Instance build the lookup only
    /// once.
    /// </summary>
    private bool _didAwake = false; 
    public void OnEnable()
    {
        CustomAwake();
    }

    private void CustomAwake()
    {
        if (_didAwake == true)
            return;

        _didAwake = true;

        // Keeps the manager and the UI instances parented to it alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
        _myTransform = this.transform;

        _prefabsDict = new Dictionary<string, CommonUIElement>();

        for (int i = 0; i < Prefabs.Length; i++)
        {
            // Duplicate ids are skipped, so the first entry in Prefabs wins.
            if (!_prefabsDict.ContainsKey(Prefabs[i].Id))
            {
                _prefabsDict.Add(Prefabs[i].Id, Prefabs[i]);
            }
        }
    }

    /// <summary>
    /// Returns null for an id that is not configured.
    /// </summary>
    public CommonUIElement GetById(string id)
    {
        CommonUIElement result = null;
        _prefabsDict.TryGetValue(id, out result);
        return result; 
    }

    /// <summary>
    /// Returns the first element, in dictionary order, whose manager is a T; elements never set up
    /// have no manager, so this returns null until the matching element has been shown.
    /// </summary>
    public T Get<T>() where T: AbstractDataManager
    {
        foreach (var item in _prefabsDict)
        {
            T result = item.Value.Manager as T;
            if (result != null)
            {
                return result;
            }
        }

        return null; 
    }

    public AbstractDataManager Setup(CommonUIPartData data)
    {
        return this.CustomSetup(data.Id, data.AbstractDataToSetup);
    }

    /// <summary>
    /// Hides rather than destroys, so the next CustomSetup reuses the same instance; without
    /// animation, unknown ids and never-shown elements are logged as errors.
    /// </summary>
    public void UnSetup(string id, bool animate = false, System.Action onAnimationDoneCallback = null)
    {
        if (animate)
        {
            StartCoroutine(AnimateExit(_prefabsDict[id], onAnimationDoneCallback));
        }
        else
        {
            if (_prefabsDict.ContainsKey(id))
            {
                CommonUIElement element = _prefabsDict[id];
                if (element.Instance != null)
                {
                    _prefabsDict[id].Instance.SetActive(false);
                }
                else
                {
                    Debug.LogError("Prefab instance of ID " + id + " is null!");
                }
            }
            else
            {
                Debug.LogError("Cannot unsetup common ui for nonexisting ID " + id);
            }
        }
    }

    private IEnumerator AnimateExit(CommonUIElement commonUIElement, System.Action onAnimationDoneCallback)
    {
        // Yielding the manager's IEnumerator makes Unity run it as a nested coroutine, so
        // deactivation waits for the whole exit animation; with no manager it waits one frame.
        AbstractDataManager adm = commonUIElement.Manager;
        if (adm != null)
        {
            yield return adm.UnsetupAnimation();
        }
        else
        {
            yield return null;
        }

        // The callback runs before the element is deactivated.
        if (onAnimationDoneCallback != null)
        {
            onAnimationDoneCallback.Invoke();
        }
        commonUIElement.Instance.SetActive(false);
    }

    /// <summary>
    /// Shows every listed element with its data, then hides each active element whose id was not
    /// listed; for example, with Header and Footer configured and only Header listed, an active
    /// Footer is hidden without animation.
    /// </summary>
    public void Setup(List<CommonUIPartDataSerializable> data)
    {
        List<string> activeInSetupProcessElementsIds = new List<string>(data.Count);

        for (int i = 0; i < data.Count; i++)
        {
            activeInSetupProcessElementsIds.Add(data[i].ID);
            this.CustomSetup(data[i].ID, data[i].DataToSetup);
        }

        // Get all entries that should not visible in setup
        foreach (var item in _prefabsDict.Keys)
        {
            if (activeInSetupProcessElementsIds.Contains(item) == false)
            {
                // Unsetup if it exist in the process
                if (_prefabsDict[item].Instance != null)
                {
                    if (_prefabsDict[item].Instance.activeSelf)
                    {
                        this.UnSetup(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same flow as the list overload, reading ids and data from CommonUIPartData components.
    /// </summary>
    public void Setup(CommonUIPartData[] data)
    {
        List<string> activeInSetupProcessElementsIds = new List<string>(data.Length);

        for (int i = 0; i < data.Length; i++)
        {
            activeInSetupProcessElementsIds.Add(data[i].Id);
            this.Setup(data[i]);
        }

        // Get all entries that should not visible in setup
        foreach (var item in _prefabsDict.Keys)
        {
            if (activeInSetupProcessElementsIds.Contains(item) == false)
            {
                // Unsetup if it exist in the process
                if (_prefabsDict[item].Instance != null)
                {
                    if (_prefabsDict[item].Instance.activeSelf)
                    {
                        this.UnSetup(item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// An unknown id creates nothing and returns null.
    /// </summary>
    public AbstractDataManager CustomSetup(string id, AbstractData dataToSetup)
    {
        GameObject uiElement = null;

        if (_prefabsDict.ContainsKey(id))
        {
            if (_prefabsDict[id].Instance != null)
            {
                uiElement = _prefabsDict[id].Instance;
                uiElement.SetActive(true);
            }
            else
            {
                // First use instantiates the prefab under the manager; the scale is reset
                // afterwards because SetParent keeps world scale by default.
                uiElement = GameObject.Instantiate(_prefabsDict[id].Prefab);
                uiElement.transform.SetParent(_myTransform);
                uiElement.transform.localScale = Vector3.one;
                _prefabsDict[id].Instance = uiElement;
            }
        }

        if (uiElement != null)
        {
            var manager = uiElement.GetComponent<AbstractDataManager>();
            // Stored even when null, so Get<T> sees only the latest component.
            _prefabsDict[id].Manager = manager; 
            if (manager)
            {
                // Null data falls back to DefaultAbstractData; an element without an
                // AbstractDataManager is still activated, but the method returns null for it.
                if (dataToSetup != null )
                {
                    manager.Setup(dataToSetup);
                }
                else
                {
                    manager.Setup(_prefabsDict[id].DefaultAbstractData);
                }
                return manager; 
            }
        }

        return null; 
    }
}
