/*
 * Trigger tracker that calls the parent manager when the player whose PlayerID equals RoomIndex
 * enters; exits are ignored.
 */
using UnityEngine;

public class LobbyPlayerDetector : AbstractTriggerColliderTracker<PlayerInterface>
{
	public int RoomIndex;

	public LobbySpaceStationManager ParentManager;

	protected override void OnEnter(PlayerInterface playerInterface)
	{
		if (playerInterface.PlayerID == RoomIndex)
		{
			ParentManager.OnPlayerEnterRoom(RoomIndex);
		}
	}

	protected override void OnExit(PlayerInterface playerInterface)
	{
	}
}
