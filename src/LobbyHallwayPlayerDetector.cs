/*
 * When the tracker reports a player entering, passes that player's ID to the parent station
 * manager as entering the hallway; leaving does nothing.
 */
using UnityEngine;

public class LobbyHallwayPlayerDetector : AbstractTriggerColliderTracker<PlayerInterface> {

   public LobbySpaceStationManager ParentManager;

   #region Inherited Interface

   protected override void OnEnter(PlayerInterface playerInterface) {
      ParentManager.OnPlayerEnterHallway(playerInterface.PlayerID);
   }

   protected override void OnExit(PlayerInterface playerInterface) {

   }
   #endregion
}
