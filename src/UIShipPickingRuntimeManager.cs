/*
 * Keeps one scene-wide ship-picking manager. Instance searches the scene when unset and logs an
 * error if none is found, Awake destroys duplicate objects, and OnDestroy clears only its own
 * registration.
 */
using UnityEngine;

public class UIShipPickingRuntimeManager : AbstractPerPlayerUIManager 
{
    private static UIShipPickingRuntimeManager _instance = null;	    

    public static UIShipPickingRuntimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = UnityEngine.Object.FindObjectOfType<UIShipPickingRuntimeManager>();
                if (_instance == null)
                {
                    Debug.LogError("No UIShipPickingRuntimeManager found.");
                }
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else if (_instance != this)
        {
            Debug.LogError("Duplicate UIShipPickingRuntimeManager, deleting");
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Treats every registered panel as a ship panel and refreshes its taken state, so a ship freed
    /// or claimed by one player updates on all panels.
    /// </summary>
    public void NotifySelectionOccured()
    {
        for (int i = 0; i < this.PerPlayerUIs.Count; i++)
        {
            UIShipPickingSingleShipManager agent = this.PerPlayerUIs[i].UI as UIShipPickingSingleShipManager;
            agent.NotifySelected();
        }
    }
}
