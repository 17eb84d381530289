/*
 * Sends the player to a safe position whenever the discovery tracker reports leaving the valid
 * cells, passing the last valid ID and the missing one.
 */
using UnityEngine;

public class GalaxyHexPlayerSafeLimiter : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        GalaxyHexCellDiscoveryTracker.Instance.OnExitedValidCells.AddListener(OnExitedValidCellsListener);
    }

    private void OnExitedValidCellsListener(Point2Int okID, Point2Int invalidID)
    {
        PortalTransitionManager.Instance.TravelToSafePosition(okID, invalidID);
    }
}
