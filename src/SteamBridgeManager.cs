/*
 * When Steam is initialized, logs a welcome with the player's persona name on Awake.
 */
using UnityEngine;

public class SteamBridgeManager : MonoBehaviour
{
    void Awake()
    {
        if (SteamManager.Initialized)
        {
            var personaName = Steamworks.SteamFriends.GetPersonaName();
            Debug.Log($"Welcome {personaName}, enjoy this Last Encounter build!");
        }
    }
}
