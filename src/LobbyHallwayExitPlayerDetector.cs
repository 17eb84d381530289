/*
 * When the tracker reports a player entering, passes that player's ID to the parent station
 * manager as a hallway exit; leaving triggers nothing.
 */
using UnityEngine;

public class LobbyHallwayExitPlayerDetector : AbstractTriggerColliderTracker<PlayerInterface> {

   public LobbySpaceStationManager ParentManager;

   #region Inherited Interface

   protected override void OnEnter(PlayerInterface playerInterface) {
      ParentManager.OnPlayerExitHallway(playerInterface.PlayerID);
   }

   protected override void OnExit(PlayerInterface playerInterface) {

   }
   #endregion
}
