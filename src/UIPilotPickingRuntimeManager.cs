/*
 * Keeps one scene-wide pilot-picking manager. Instance falls back to a scene search when unset,
 * Awake registers the first instance and destroys duplicate objects, and OnDestroy clears the slot
 * only for the registered one.
 */
using UnityEngine;

public class UIPilotPickingRuntimeManager : AbstractPerPlayerUIManager 
{
    private static UIPilotPickingRuntimeManager _instance = null;	    

    public static UIPilotPickingRuntimeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = UnityEngine.Object.FindObjectOfType<UIPilotPickingRuntimeManager>();
                if (_instance == null)
                {
                    Debug.LogWarning("No UIAvatarPickingRuntimeManager found.");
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
            Debug.LogWarning("Duplicate UIAvatarPickingRuntimeManager, deleting");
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
    /// Treats every registered panel as a pilot panel and has it re-check whether its shown pilot
    /// is held by another player.
    /// </summary>
    public void NotifySelectionOccured()
    {
        for (int i = 0; i < this.PerPlayerUIs.Count; i++)
        {
            UIPilotPickingPerPlayer agent = this.PerPlayerUIs[i].UI as UIPilotPickingPerPlayer;
            agent.NotifySelected();
        }
    }
}
