/*
 * Computes each player's starting position from a default point, an optional list of marker
 * transforms and a per-index offset. The static accessor finds the scene instance or creates one.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PlayerPositionManager : MonoBehaviour, IPlayerPositionProvider
{
    static PlayerPositionManager _instance;

    public static PlayerPositionManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // When the scene has no instance, a new GameObject is created, so the accessor
                // does not return null.
                _instance = FindObjectOfType<PlayerPositionManager>();
                if (_instance == null)
                {
                    _instance = new GameObject("PlayerPositionManager_Forced").AddComponent<PlayerPositionManager>();
                    Debug.LogWarning("Created PlayerPositionManager_Forced");
                }
            }

            return _instance;
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public Vector3 DefaultPosition = new Vector3(0, 0, 0);

    public bool UseDefaultPositionForOnePlayer = true;

    public List<Transform> PlayerPositionTransformList = new List<Transform>();

    public bool UseFirstPositionAndOffset = true;

    public Vector3 OffsetBetweenPlayers = new Vector3(5, 0, 0);

    public Vector3 GetInitialPositionForPlayer(int playerIndex, int maxPlayers)
    {
        if (playerIndex < 0)
        {
            Debug.LogError("Invalid player index " + playerIndex, gameObject);
            return Vector3.zero;
        }

        // A single player, or an unknown count (negative maxPlayers), gets DefaultPosition
        // whatever the index.
        if (UseDefaultPositionForOnePlayer)
        {
            if (maxPlayers == 1 || maxPlayers < 0)
            {
                return DefaultPosition;
            }
        }

        if (PlayerPositionTransformList.Count == 0)
        {
            // With no markers, players line up from DefaultPosition; index 2 with offset (5,0,0)
            // lands at DefaultPosition + (10,0,0).
            return DefaultPosition + OffsetBetweenPlayers * playerIndex;
        }
        else
        {
            // Indices beyond the marker list are offset from the first marker by the full index.
            // With two markers, index 3 goes to marker 0 plus 3 × offset.
            if (playerIndex >= PlayerPositionTransformList.Count)
            {
                return PlayerPositionTransformList[0].position + playerIndex * OffsetBetweenPlayers;
            }
            else
            {
                return PlayerPositionTransformList[playerIndex].position;
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        GizmoUtilities.DrawX(DefaultPosition, 0.5f, Color.blue);
    }
}
