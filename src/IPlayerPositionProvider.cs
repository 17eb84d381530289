/*
 * Gives a player's starting position from its index and the maximum player count.
 */
using UnityEngine;

public interface IPlayerPositionProvider {
	Vector3 GetInitialPositionForPlayer(int playerIndex, int maxPlayers);
}
