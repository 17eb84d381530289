/*
 * Maps player IDs to their per-player UIs and opens them. Opening a UI initializes it with that
 * player's data, blocks and stops the player's input controller, and hides the player's own UI
 * manager. Opening is skipped with a log if the UI object is already active in the hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public abstract class AbstractPerPlayerUIManager : MonoBehaviour
{
    [Serializable]
    public struct PerPlayerUIPair
    {
        public int PlayerID;
        public AbstractPerPlayerUI UI;

        public void Initialize()
        {
            if (!UI.gameObject.activeInHierarchy)
            {
                var player = PlayerReferenceManager.Instance.GetPlayer(PlayerID);
                
                UI.Initialize(PlayerReferenceManager.Instance.GetPlayer(PlayerID));
                var playerInterface = player.SessionData.Interface;
                if (playerInterface)
                {
                    // Input is switched off and the controller stopped so the player's character
                    // does not act while the panel reads the same buttons.
                    playerInterface.InputController.CanAcceptInput = false;
                    playerInterface.InputController.Stop(false);
                }

                if (PlayerReferenceManager.Instance.GetPlayer(PlayerID).SessionData.UIManager)
                {
                    PlayerReferenceManager.Instance.GetPlayer(PlayerID).SessionData.UIManager.SetUIActive(false);
                }
            }
            else
            {
                Debug.LogFormat("Player {0} UI already initialized!", PlayerID);
            }
        }
    }

    public List<PerPlayerUIPair> PerPlayerUIs = new List<PerPlayerUIPair>();

    [ContextMenu("Open all UIs")]
    public void ActivateAllPlayerUIs() {
        PlayerReferenceManager.Instance.ForeachActivePlayer((pd) =>
        {
            ActivatePlayerUI(pd.PlayerID);
        });
    }

    public void ActivatePlayerUI(int playerID)
    {
    	// Find on a list of structs returns a default pair when no entry matches, and its UI is
    	// null, so an unknown player ID is ignored.
    	var pui = PerPlayerUIs.Find((x) => x.PlayerID == playerID);
    	if (pui.UI != null) {
   			pui.Initialize();
   		}

    }

    /// <summary>
    /// i is a list position in PerPlayerUIs, not a player ID.
    /// </summary>
    public bool IsUIActive(int i)
    {
        return PerPlayerUIs[i].UI.gameObject.activeInHierarchy;
    }

    public bool IsAnyUIActive
    {
        get
        {
            for (int i = 0; i < PerPlayerUIs.Count; i++)
            {
                if (IsUIActive(i)) return true;
            }
            return false;
        }
    }
}
