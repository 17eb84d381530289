using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where players arrive in a situation. A lone player arrives at the group's own position; with
/// more players, player i takes arrival point i, and indexes past the points wrap around.
/// </summary>
public class PlayerArrivalPositionGroup : MonoBehaviour, IPlayerPositionProvider
{
	public List<Transform> ArrivalPoints = new List<Transform>();

	public Vector3 GetInitialPositionForPlayer(int playerIndex, int maxPlayers)
	{
		if (maxPlayers <= 1 || ArrivalPoints.Count == 0)
		{
			return transform.position;
		}

		return ArrivalPoints[playerIndex % ArrivalPoints.Count].position;
	}
}
