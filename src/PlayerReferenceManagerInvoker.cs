using System.Collections.Generic;
using UnityEngine;

public class PlayerReferenceManagerInvoker : AbstractCallbackInvoker {
   

    #region Static File Serialized Fields
    [Header("PlayerReferenceManagerInvoker")]
    
    public bool AutoDetectPlayers = true;
    public string DefaultShipDataID = "Renegade";
    public List<PlayerSetupData> SetupPlayerData = new List<PlayerSetupData>();
    #endregion



    #region Actions
    protected override void ExecuteAction() {
        SetupPlayerReferenceManager();
        End();
    }
    #endregion


    /// <summary>
    /// Acts only outside the lobby and while no players exist, so running again does not add
    /// players twice.
    /// </summary>
    public void SetupPlayerReferenceManager() {
        // If the player's PRM is not set up  and not a lobby
        if (!SceneDataManager.Instance.IsLobbyScene() && PlayerReferenceManager.Instance.ActivePlayerCount == 0) {
            // If there is setup data specified
            if (AutoDetectPlayers || (SetupPlayerData != null && SetupPlayerData.Count > 0)) {
                // If auto detect is true, override the specified setup data with the number of connected controllers
                if (AutoDetectPlayers) {
                    // Auto detect discards the inspector list and rebuilds it from the connected
                    // controllers.
                    SetupPlayerData.Clear();

                    // For each connected gamepad, set up player data.
                    var connectedJoystickIndices = InputManager.GetConnectedControllers().Keys;
                    foreach (var connectedJoystickIndex in connectedJoystickIndices) {
                        // With more than four controllers connected, joystick index 0 is skipped.
                        if (connectedJoystickIndex == 0 && connectedJoystickIndices.Count > 4) {
                            continue;
                        }
                        SetupPlayerData.Add(new PlayerSetupData {
                            JoystickIndex = connectedJoystickIndex,
                            ShipDataID = DefaultShipDataID,
                        });
                    }
                }

                
                // Add players per this data. 
                for (int i = 0; i < SetupPlayerData.Count; i++) {
                    // The player slot is the entry's position in the list. An empty pilot ID is
                    // passed as null.
                    PlayerReferenceManager.Instance.AddPlayer(
                        SetupPlayerData[i].JoystickIndex,
                        SceneDataManager.Instance.IsLobbyScene() ? null : SetupPlayerData[i].ShipDataID,
                        i,
                        string.IsNullOrEmpty(SetupPlayerData[i].PilotDataID) ? null : SetupPlayerData[i].PilotDataID
                    );
                }
            }
        }
    }
}
