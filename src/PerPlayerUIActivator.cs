/*
 * Opens a player's ship-picking panel only if it is hidden. The panel is initialized with that
 * player's data, then the player's input is blocked and stopped and their other UI is hidden.
 */
using UnityEngine;

public class PerPlayerUIActivator : MonoBehaviour
{
    public int PlayerIndex;
    public AbstractPerPlayerUI ShipPickingManager;

    public void ActivateShipPickingScreen()
    {
        if (!ShipPickingManager.gameObject.activeSelf)
        {
            PlayerData playerData = PlayerReferenceManager.Instance.GetPlayer(PlayerIndex);
            ShipPickingManager.Initialize(playerData);

            PlayerInterface interfaceS = playerData.SessionData.Interface;
            interfaceS.InputController.CanAcceptInput = false;
            interfaceS.InputController.Stop();

            PlayerReferenceManager.Instance.GetPlayer(PlayerIndex).SessionData.UIManager.SetUIActive(false);
        }
    }
}
